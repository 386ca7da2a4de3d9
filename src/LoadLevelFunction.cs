/*
 * Releasing the left mouse button over this object's collider restores the stored volume, marks
 * the game as not loaded from a save, zeroes the cutscene and objective counters, then loads
 * LevelName.
 */
using UnityEngine;

public class LoadLevelFunction : MonoBehaviour
{
    public string LevelName = "Map02";
	private void OnMouseOver()
	{
		if (Input.GetKeyUp(KeyCode.Mouse0))
		{
			// Falls back to full volume 1 when no Options object exists.
			AudioListener.volume = Options.instance != null ? Options.instance.volume : 1;
			if (PermanentInfo.instance != null)
			{
				PermanentInfo.instance.loadedFromSave = false;
			}
			if (SaveMenu.instance != null)
			{
				SaveMenu.instance.seenCutscenesAmount = 0;
				SaveMenu.instance.seenOtherCutscenesAmount = 0;
				SaveMenu.instance.doneObjAmount = 0;
			}
			Application.LoadLevel(LevelName);
		}
	}
}

/*
 * On click, restarts the current level from its intro scene. It runs the same reset steps as
 * InGamePlayAgain and also sets levelRestarted.
 */
using UnityEngine;

public class InGameRestart : MonoBehaviour
{
	private void OnMouseOver ()
	{
        if (Input.GetKeyUp(KeyCode.Mouse0)) {
            if(SteamManager.Initialized && SteamStatsAndAchievements.instance != null) {
                SteamStatsAndAchievements.instance.StoreStats();
            }
			// Uses the Options volume, or full volume 1 when no Options instance exists.
			AudioListener.volume = Options.instance != null ? Options.instance.volume : 1;
			
			Controls.scrollOff = false;
			if (PermanentInfo.instance != null)
			{
				PermanentInfo.instance.levelRestarted = true;
				PermanentInfo.instance.loadedFromSave = false;
			}

			// Zeroes the seen-cutscene and completed-objective counts so the restarted run counts
			// them again.
			if (SaveMenu.instance != null)
			{
				SaveMenu.instance.seenCutscenesAmount = 0;
				SaveMenu.instance.seenOtherCutscenesAmount = 0;
				SaveMenu.instance.doneObjAmount = 0;
				
			}
			
			string levelname = "Intro" + PermanentInfo.LevelNumStr(Application.loadedLevelName);
			
			Debug.Log("Switching to " + levelname);
			
			Application.LoadLevel(levelname);
        }
	}
}

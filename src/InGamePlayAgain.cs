/*
 * On click, stores Steam stats, sets the audio volume from Options (1 when there is none), and
 * clears the save-load flag and the cutscene and objective counters. It then loads the intro scene
 * for the current level. Unlike InGameRestart, it leaves levelRestarted unchanged.
 */
using UnityEngine;

public class InGamePlayAgain : MonoBehaviour {

	private void OnMouseOver () {
        if (Input.GetKeyUp(KeyCode.Mouse0)) {
            if(SteamManager.Initialized && SteamStatsAndAchievements.instance != null) {
                SteamStatsAndAchievements.instance.StoreStats();
            }
			AudioListener.volume = Options.instance != null ? Options.instance.volume : 1;
			
            Controls.scrollOff = false;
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
			
			// The scene name is "Intro" followed by the level-number string that PermanentInfo
			// derives from the current scene name.
			string levelname = "Intro" + PermanentInfo.LevelNumStr(Application.loadedLevelName);
			
			Debug.Log("Switching to " + levelname);
			
			Application.LoadLevel(levelname);
        }
	}
}

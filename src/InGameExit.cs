/*
 * On click, resets time scale, turns scrolling back on, and stores Steam stats when Steam is
 * initialized. It then marks PermanentInfo as restarted and not loaded from a save, and loads the
 * MainMenu scene.
 */
using UnityEngine;

public class InGameExit : MonoBehaviour {
	
	private void OnMouseOver () {
        if (Input.GetMouseButtonUp (0)) {
            Time.timeScale = 1;
            Controls.scrollOff = false;
            if(SteamManager.Initialized && SteamStatsAndAchievements.instance != null) {
                SteamStatsAndAchievements.instance.StoreStats();
            }
            // In the editor without a PermanentInfo, the scene still loads but the flags are
            // skipped.
            if(PermanentInfo.instance == null && Application.isEditor)
            {
                Application.LoadLevel("MainMenu");
                Debug.LogError("PermanentInfo might be missing");
                return;
            }
            PermanentInfo.instance.levelRestarted = true;
            PermanentInfo.instance.loadedFromSave = false;
            Application.LoadLevel("MainMenu");
        }
    }
}

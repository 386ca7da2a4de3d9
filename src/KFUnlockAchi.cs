/*
 * A cutscene keyframe that unlocks the story achievement Achi through the Steam stats helper; it
 * skips this when Steam is not initialized or the helper is missing.
 */
using System.Collections;
using UnityEngine;

public class KFUnlockAchi : CutsceneKeyframe
{
    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
      this.IsPlaying = true;
      if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
      {
        SteamStatsAndAchievements.instance.StoryAchi(this.Achi);
      }
      this.IsPlaying = false;
      yield break;
    }

    [SerializeField]
    private AchiToUnlock Achi;
}

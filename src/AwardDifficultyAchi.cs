/*
 * On start, and only when Steam and both singletons are available, calls the difficulty method for
 * the current level (0 or below, 1 or 2) and then the Sun story achievement. A difficulty above 2
 * gets only the story call.
 */
using UnityEngine;

public class AwardDifficultyAchi : MonoBehaviour
{
	void Start ()
	{
        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null && PermanentInfo.instance != null)
        {
			if (PermanentInfo.instance.difficulty <= 0)
			{
				SteamStatsAndAchievements.instance.DifficultyNormalDone();
			}
			if (PermanentInfo.instance.difficulty == 1)
			{
				SteamStatsAndAchievements.instance.DifficultyHardDone();
			}
			if (PermanentInfo.instance.difficulty == 2)
			{
				SteamStatsAndAchievements.instance.DifficultyInsaneDone();
			}
            SteamStatsAndAchievements.instance.StoryAchi(AchiToUnlock.Sun);
        }
    }

  
}

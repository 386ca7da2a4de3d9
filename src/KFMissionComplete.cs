/*
 * Stores stats when SteamManager reports itself initialized and the stats instance exists, then
 * reports the mission as completed or failed according to State. ApplyEffects reports the result
 * without storing stats, and any other State value triggers neither call.
 */
using System.Collections;
using UnityEngine;

public class KFMissionComplete : CutsceneKeyframe
{
    [SerializeField]
    private MissionState State;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        if (SteamManager.Initialized)
        {
            if(SteamStatsAndAchievements.instance != null)
                SteamStatsAndAchievements.instance.StoreStats();
        }

        if (State == MissionState.Completed)
        {
            MissionCompleted.Instance.MissionComplete();
        }
        else if (State == MissionState.Failed)
        {
            MissionCompleted.Instance.MissionFail();
        }

        IsPlaying = false;
        yield break;
    }

    public override void ApplyEffects()
    {
        if (State == MissionState.Completed)
        {
            MissionCompleted.Instance.MissionComplete();
        }
        else if (State == MissionState.Failed)
        {
            MissionCompleted.Instance.MissionFail();
        }
    }
}

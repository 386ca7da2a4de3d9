/*
 * Keeps the scene's win/lose screen controller in a static Instance set in Awake, which cheat and
 * trigger code call into. A win and a loss exclude each other: whichever panel is shown first
 * blocks the other, and WonOrLost records that one happened. Losing can also be switched off
 * through the static losePossible flag.
 */
using UnityEngine;

public class MissionCompleted : MonoBehaviour
{

    public static bool losePossible = true;
    [SerializeField]
    private GameObject Complete;
    [SerializeField]
    private GameObject Fail;

    public bool WonOrLost;

    public static MissionCompleted Instance { get; set; }


    public void Awake()
    {
        Instance = this;
    }

    void Update()
    {

    }

    public void MissionComplete()
    {
        if (!Fail.activeSelf)
        {

            // If is not insane difficulty, drop items from all units when mission is complete
            if (PermanentInfo.instance != null && PermanentInfo.instance.difficulty != 3)
            {
                foreach (var unit in GameData.players[0].GetUnitGroups())
                {
                    // Null entries, including destroyed Unity objects, are skipped so DropItems is
                    // only called on live groups.
                    if (unit == null)
                    {
                        continue;
                    }

                    unit.DropItems();
                }
            }
       
            Complete.SetActive(true);
            this.WonOrLost = true;
            // Achievements are reported only when Steam is running, and each is skipped if its
            // fail flag was set during the mission.
            if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
            {
                if(!GameData.Instance.legoAchiFailed)
                SteamStatsAndAchievements.instance.LegionnaireDone();
                if(!GameData.Instance.noFishAchiFailed)
                SteamStatsAndAchievements.instance.NoFishingDone();
            }
            

        }

    }
    public void MissionFail()
    {
        if (!Complete.activeSelf)
        {
            if (losePossible){
            Fail.SetActive(true);
            this.WonOrLost = true;
            }

        }

    }
    /// <summary>
    /// Sets the static flag to false, so MissionFail shows nothing from then on; being static, it
    /// outlives this instance and the scene.
    /// </summary>
    public void CanLose()
    {
        losePossible = false;

    }
}

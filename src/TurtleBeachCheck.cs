/*
 * Counts the turtles in the list that are destroyed or have no life left. When at least ten are
 * lost and Steam is running with a stats instance present, it reports the goal through
 * TurtlesDone. The last Awake to run sets the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Checks turtle count on the beach for turtle and heroic turtle in the 102 level
/// </summary>
public class TurtleBeachCheck : MonoBehaviour
{
    public static TurtleBeachCheck instance;
    private void Awake()
    {
        instance = this;
    }
    public List<Unit> turtles = new List<Unit>();
    
    public void CheckTurtles()
    {
        int lostTurtles = 0;
        foreach (var t in turtles)
        {
            if(t == null)
            {
                lostTurtles++;
                continue;
            }
            if (t.Life <= 0f)
            {
                lostTurtles++;
            }
        }

        if (lostTurtles >= 10)
        {
            if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
            {
                SteamStatsAndAchievements.instance.TurtlesDone();
            }
        }
    }
}

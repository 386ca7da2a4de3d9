/*
 * Restores the running timers of preplaced time-past conditions from a save during Start, pairing
 * entries by index. A saved value of -1 means there is nothing to restore. Such entries, and
 * indices past the saved array, are left untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedTimePastConditionsList : MonoBehaviour
{
    public List<TimePastCondition> placedTimePastConditions = new List<TimePastCondition>();

    public static PreplacedTimePastConditionsList instance;
    [HideInInspector]
    public float[] loadedTimeConditions;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (PermanentInfo.instance != null)
        {
            if (PermanentInfo.instance.loadedFromSave)
            {
                loadedTimeConditions = SaveMenu.instance.preplacedTimePastConditions;
                for (int i = 0; i < placedTimePastConditions.Count; i++)
                {
                    TimePastCondition time = placedTimePastConditions[i];
                    if (time != null)
                    {
                        if (i < loadedTimeConditions.Length && !Mathf.Approximately(loadedTimeConditions[i], -1f))
                        {
                            // Anything up to 1 second after level load becomes 1.5: a Start at 0.2
                            // s stores 1.5, while one at 1.2 s stores 1.2.
                            time.timeWhenStartedTimer = Time.timeSinceLevelLoad > 1f ? Time.timeSinceLevelLoad : 1.5f;
                            time.loadedTime = loadedTimeConditions[i];
                        }
                    }
                }
            }
        }
    }
}

/*
 * Met once more than TimeRequiredToTrigger seconds have passed since the stamped start time, with
 * loadedTime added. A start stamp of one second or less counts as not started.
 */
using UnityEngine;

[System.Serializable]
public class TimePastCondition : EventConditionBase
{
    public float TimeRequiredToTrigger;
    public float timeWhenStartedTimer;
    [HideInInspector] public float timepast;
    [HideInInspector] public float loadedTime;
    


    public override bool IsOk()
    {
        timepast = Time.timeSinceLevelLoad;

        if (timeWhenStartedTimer > 1 && TimeRequiredToTrigger < (timepast - timeWhenStartedTimer +loadedTime)){
            return true;
        }
        return false;
    }
}

/*
 * Restarts the linked timer condition by stamping the current time since level load.
 */
using UnityEngine;

public class SetTimeEvent : EventBase
{


    public TimePastCondition timer;

    public override void FireEvent()
    {
        timer.timeWhenStartedTimer = Time.timeSinceLevelLoad;
    }
}

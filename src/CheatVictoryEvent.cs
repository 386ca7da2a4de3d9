/*
 * Ends the mission as a win through the scene's MissionCompleted instance.
 */
using UnityEngine;

public class CheatVictoryEvent : EventBase
{
    public override void FireEvent()
    {
        MissionCompleted.Instance.MissionComplete();
    }
}

/*
 * Orders every listed unit's group to move to MoveTaskPosition each time FireEvent runs; StartTask
 * does nothing and Status returns the stored value unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AIMoveTask : AITaskBase
{
    [SerializeField]
    public GameObject MoveTaskPosition;
    public List<Unit> UnitsToGiveTask = new List<Unit>();
    public void Init(CampaignAI AI)
    {
        this.AI = AI;
    }

    public override void StartTask()
    {

    }

    public override void FireEvent()
    {
        foreach(Unit u in UnitsToGiveTask)
        {
            u.Group.AddMoveTask(MoveTaskPosition.transform.position, false, false);
        }
    }
    public override AITaskStatusEnum Status()
    {
        return status;
    }
}

/*
 * When moveTask is set, orders each listed unit's group to move to the marker object's position;
 * otherwise firing does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiveTaskEvent : EventBase
{

    public List<Unit> Units = new List<Unit>();
    public bool moveTask;
    public GameObject MoveTaskPosition;

    public override void FireEvent()
    {
        foreach (var unit in Units)
        {
            if (moveTask)
            {
                unit.Group.AddMoveTask(MoveTaskPosition.transform.position, false, false);
            }

        }




    }
}

/*
 * Sets each listed Rotate trap's active flag to this event's active value; firing again reapplies
 * the same value.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleTrapEvent : EventBase {

    [SerializeField]
    private List<Rotate> trapScripts = new List<Rotate>();

    public bool active;

    public override void FireEvent()
    {
        foreach (var trap in trapScripts)
        {
            trap.trapActive = active;
        }
    }
}

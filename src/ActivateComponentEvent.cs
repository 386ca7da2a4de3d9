/*
 * Enables every listed Behaviour when fired, or disables each one when the deactivate flag is set;
 * firing again reapplies the same state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateComponentEvent : EventBase
{
    [SerializeField]
    private List<Behaviour> components;

    [SerializeField]
    private bool deactivate;

    public bool Deactivate
    {
        get { return deactivate; }
    }

    public override void FireEvent()
    {
        foreach (var component in components)
        {
            component.enabled = !deactivate;
        }
    }
}

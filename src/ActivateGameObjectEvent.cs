/*
 * Activates each listed GameObject when fired, or deactivates them all when deactivate is set;
 * firing again reapplies the same state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateGameObjectEvent : EventBase
{
    [SerializeField]
    private List<GameObject> objects;

    [SerializeField]
    private bool deactivate;

    public bool Deactivate
    {
        get { return deactivate; }
    }

    public override void FireEvent()
    {
        foreach (var component in objects)
        {
            component.SetActive(!deactivate);
        }
    }
}

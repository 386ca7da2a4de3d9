/*
 * Event that toggles each listed chest, making it selectable only for the Select call.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestOpen : EventBase
{
    public List<Chest> chest = new List<Chest>();

    public override void FireEvent()
    {
        for (int i = 0; i < chest.Count; i++)
        {
            chest[i].Selectable = true;
            chest[i].Select();
            chest[i].Selectable = false;
        }
    }
}

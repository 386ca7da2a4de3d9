/*
 * Marks every listed torch as lightable; this code never makes one unlightable again.
 */
using System.Collections.Generic;
using UnityEngine;

public class TorchLightableEvent : EventBase
{
    public List <TorchNew> soihdut = new List<TorchNew>();

    public override void FireEvent()
    {
        foreach (var torch in soihdut)
        {
            torch.Lightable = true;
           
        }
    }
}

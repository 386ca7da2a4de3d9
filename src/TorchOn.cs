using System.Collections.Generic;
using UnityEngine;

public class TorchOn : EventBase
{
    // torches that are toggled when the event fires
    public List<Torch> soihtu = new List<Torch>();

    public override void FireEvent()
    {
        for (int i = 0; i < soihtu.Count; i++)
        {
            // Select only toggles when the torch is selectable, so it is enabled just for the call
            // and then locked again.
            soihtu[i].Selectable = true;
            soihtu[i].Select();
            soihtu[i].Selectable = false;
        }
    }
}

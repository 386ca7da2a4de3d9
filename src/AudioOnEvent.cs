/*
 * Restores the global listener volume to the options volume, or 1 without options.
 */
using UnityEngine;

public class AudioOnEvent : EventBase
{
    public override void FireEvent()
    {

        AudioListener.volume = (Options.instance != null? Options.instance.volume : 1.0f );

    }
}

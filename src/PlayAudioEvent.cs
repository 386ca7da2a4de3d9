/*
 * Assigns the clip to this object's AudioSource and plays it; with no clip set, firing does
 * nothing.
 */
using UnityEngine;

public class PlayAudioEvent : EventBase
{
    public AudioClip CliptoPlay;

    public override void FireEvent()
    {
        if (CliptoPlay != null)
        {
            GetComponent<AudioSource>().clip = CliptoPlay;
            GetComponent<AudioSource>().Play();
        }
    }
}

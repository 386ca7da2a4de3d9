/*
 * Switches the given audio source to the event clip and restarts it at music volume times master
 * volume.
 */
using UnityEngine;

public class MusicChangeEvent : EventBase
{

    public AudioClip EventMusic;
    public AudioSource audioSource;


    public override void FireEvent()
    {
        audioSource.Stop();
        audioSource.volume = Options.instance.musicVolume * Options.instance.volume;
        audioSource.clip = EventMusic;
        audioSource.Play();


    }
}

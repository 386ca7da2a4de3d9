/*
 * Mutes all listener audio, then plays the clip once on the object's AudioSource, scaled by the
 * options volume when an Options instance exists, and sets that source to ignore listener volume.
 */
using UnityEngine;

public class AudioChangeEvent : EventBase
{

    public AudioClip EventMusic;
    public float volume = 1.0f;
    public GameObject Audiolistener;


    public override void FireEvent()
    {

        AudioListener.volume = 0.0f;
        Audiolistener.GetComponent<AudioSource>().PlayOneShot(EventMusic, Options.instance != null ? volume * Options.instance.volume : volume);
        Audiolistener.GetComponent<AudioSource>().ignoreListenerVolume = true;

    }
}

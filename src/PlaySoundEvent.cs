/*
 * Plays the sound once: without an audio source it uses a temporary one at this object's position,
 * otherwise it sets the source volume from options (music times master) and plays the clip through
 * that source.
 */
using UnityEngine;

public class PlaySoundEvent : EventBase
{
    [SerializeField]
    private AudioClip sound;

    [SerializeField]
    private AudioSource audioSource;

    public override void FireEvent()
    {
        if (audioSource == null)
        {
            AudioSource.PlayClipAtPoint(sound, transform.position);
        }
        else
        {
            if (Options.instance != null)
                audioSource.volume = Options.instance.musicVolume * Options.instance.volume;
            audioSource.PlayOneShot(sound);
        }
    }
}

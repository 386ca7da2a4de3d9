/*
 * Plays sound through audioSource, or at this object's position when none is assigned. It waits
 * for the clip's length unless isBackgroundJob is set, in which case it finishes without waiting.
 */
using System.Collections;
using UnityEngine;

public class KFPlaySound : CutsceneKeyframe
{
    [SerializeField]
    private AudioClip sound;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private bool isBackgroundJob;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        if (audioSource == null)
        {
            AudioSource.PlayClipAtPoint(sound, transform.position);
        }
        else
        {
            audioSource.PlayOneShot(sound);
        }

        if (!isBackgroundJob)
        {
            yield return new WaitForSeconds(sound.length);
        }

        IsPlaying = false;
    }
}

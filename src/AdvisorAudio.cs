/*
 * Plays randomly chosen advisor voice lines through the AudioSource on a separate player object.
 * All Play methods share one cooldown held in startTime and playDelay, so any line blocks every
 * other line until its clip length plus two seconds has passed. The under-attack line also needs
 * its own thirty-second cooldown and no cut scene playing. Because startTime starts at zero and
 * playDelay at five, nothing plays before Time.time reaches five seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvisorAudio : MonoBehaviour {
    public GameObject AdvisorAudioPlayer;
    public List<AudioClip> NotEnoughFood = new List<AudioClip>();
    public List<AudioClip> NotEnoughMaterials = new List<AudioClip>();
    public List<AudioClip> YourForcesAreUnderAttack = new List<AudioClip>();
    public List<AudioClip> PopulationCapReached = new List<AudioClip>();
    public List<AudioClip> UnableToBuild = new List<AudioClip>();
    private float startTime;
    private float startTime2;
    /// <summary>
    /// Seconds of silence required after startTime; each Play method overwrites it with the chosen
    /// clip's length plus two.
    /// </summary>
    private float playDelay = 5.0f;
    /// <summary>
    /// Extra cooldown checked only for the under-attack line, so that warning repeats at most every
    /// thirty seconds even after shorter lines have finished.
    /// </summary>
    private float playDelay2 = 30.0f;

    public AudioClip GetRandomClip(List<AudioClip> list)
    {
        if (list == null || list.Count == 0)
            return null;
        // Random.Range with integers excludes the upper bound, so any index from zero to Count
        // minus one can be picked.
        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Uses its parameters, not the fields of the same names; for example, startTime 10 and
    /// playDelay 5.2 give true from Time.time 15.2 onward.
    /// </summary>
    public bool IsDelayOver(float startTime, float playDelay)
    {
        if ((Time.time - startTime) >= playDelay)
        {
            return true;
        }
        return false;
    }

    public void PlayUnableToBuild()
    {
        if (AdvisorAudioPlayer != null && UnableToBuild != null && IsDelayOver(startTime, playDelay))
        {
            startTime = Time.time;
            AudioClip clip = GetRandomClip(UnableToBuild);
            playDelay = clip.length;
            // The clip plays at the audio source's own volume.
            AdvisorAudioPlayer.GetComponent<AudioSource>().PlayOneShot(clip);
            playDelay = playDelay + 2.0f;
        }
    }

    public void PlayPopulationCapReached()
    {
        if (AdvisorAudioPlayer != null && PopulationCapReached != null && IsDelayOver(startTime, playDelay))
        {
            startTime = Time.time;
            AudioClip clip = GetRandomClip(PopulationCapReached);
            playDelay = clip.length;
            AdvisorAudioPlayer.GetComponent<AudioSource>().PlayOneShot(clip);
            playDelay = playDelay + 2.0f;
        }
    }

    public void PlayNotEnoughFood()
    {
        if (AdvisorAudioPlayer != null && NotEnoughFood != null && IsDelayOver(startTime, playDelay))
        {
            startTime = Time.time;
            AudioClip clip = GetRandomClip(NotEnoughFood);
            playDelay = clip.length;
            AdvisorAudioPlayer.GetComponent<AudioSource>().PlayOneShot(clip);
            playDelay = playDelay + 2.0f;
        }
    }

    public void PlayNotEnoughMaterials()
    {
        if (AdvisorAudioPlayer != null && NotEnoughMaterials != null && IsDelayOver(startTime, playDelay))
        {
            startTime = Time.time;
            AudioClip clip = GetRandomClip(NotEnoughMaterials);
            playDelay = clip.length;
            AdvisorAudioPlayer.GetComponent<AudioSource>().PlayOneShot(clip);
            playDelay = playDelay + 2.0f;
        }
    }

    public void PlayYourForcesAreUnderAttack()
    {
        if (AdvisorAudioPlayer != null && YourForcesAreUnderAttack != null && IsDelayOver(startTime, playDelay) && IsDelayOver(startTime2, playDelay2) && !GameData.CutSceneIsPlaying())
        {
            startTime = Time.time;
            startTime2 = Time.time;
            AudioClip clip = GetRandomClip(YourForcesAreUnderAttack);
            playDelay = clip.length;
            AdvisorAudioPlayer.GetComponent<AudioSource>().PlayOneShot(clip);
            playDelay = playDelay + 2.0f;
        }
    }
}

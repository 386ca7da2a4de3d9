/*
 * Starts an optional one-shot clip, every listed particle system and a named clip on
 * ObjectToAnimate's Animation component, then finishes in the same frame without waiting for any
 * of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KFPlayAnimation02 : CutsceneKeyframe
{
    [SerializeField]
    private GameObject ObjectToAnimate;
    [SerializeField]
    private string animType;

    [SerializeField]
    private AudioClip audioo;
    [SerializeField]
    private AudioSource audiosource;

    [SerializeField]
    private List<ParticleSystem> particles = new List<ParticleSystem>();

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        if (audioo != null && audiosource != null)
        {
            audiosource.PlayOneShot(audioo);
        }

        if(particles.Count > 0)
        {
            foreach(ParticleSystem ps in particles)
            {
                ps.Play();
            }
        }

        // animType names the clip to play, and ObjectToAnimate must have an Animation component.
        ObjectToAnimate.GetComponent<Animation>().Play(animType);
        IsPlaying = false;

        yield break;
    }
}

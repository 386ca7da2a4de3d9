/*
 * Plays another Cutscene and stays playing until it stops, counting completed plays in
 * playedCount. ApplyEffects instead plays it in applyEffectsOnly mode when neither side is already
 * playing. It then either clears that mode for cutscenes under "_Shared-between-levels" or
 * "_Generic" or sets the cutscene's skip flag otherwise.
 */
using System.Collections;
using UnityEngine;

public class KFPlayCutscene : CutsceneKeyframe
{
    [SerializeField]
    private Cutscene cutscene;

    private int playedCount = 0;

    public Cutscene getCutscene
    {
        get { return cutscene; }
    }

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        cutscene.Play();

        while (cutscene.IsPlaying)
        {
            yield return null;
        }

        playedCount++;
        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        Debug.Log("KFPlayCutscene ApplyEffects called, " + cutscene.name);
        // A repeat call returns early only when the parent is one of the three named groups;
        // anywhere else the cutscene is applied again.
        if(playedCount > 0)
        {
            if(transform.parent.name.Equals("_Shared-between-levels") || transform.parent.name.Equals("_Generic") || transform.parent.name.Equals("Start level"))
            {
                Debug.LogWarning("Keyframe already played earlier, skipping");
                return;
            }
        }

        cutscene.applyEffectsOnly = true;

        if(IsPlaying || cutscene.IsPlaying)
        {
            Debug.Log("KFPlayCutscene: cutscene already playing, skip " + cutscene.transform.name);
        }
        else
        {
            cutscene.Play();
            playedCount++;
        }

        if (transform.parent && (transform.parent.name.Equals("_Shared-between-levels") || transform.parent.name.Equals("_Generic")))
        {
            cutscene.applyEffectsOnly = false;
        }
        else
        {
            cutscene.skip = true;
        }
    }
}

/*
 * A cutscene keyframe that stays playing for time seconds of scaled game time, yielding once per
 * frame until the end time passes.
 */
using System.Collections;
using UnityEngine;

public class KFWait : CutsceneKeyframe
{
    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
      IsPlaying = true;
      float endTime = Time.time + time;
      while (Time.time < endTime)
      {
        yield return null;
      }
      IsPlaying = false;
      yield break;
    }

    [SerializeField]
    private float time = 5f;
}

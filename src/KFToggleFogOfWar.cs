/*
 * A cutscene keyframe that sets the fog of war generator's forceEnabled to the opposite of
 * disable, whether it is played or applied. It does nothing when no generator instance exists.
 */
using System.Collections;
using UnityEngine;

public class KFToggleFogOfWar : CutsceneKeyframe
{
    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
      this.IsPlaying = true;
      if (FogOfWarGenerator.Instance != null)
      {
        FogOfWarGenerator.Instance.forceEnabled = !this.disable;
      }
      this.IsPlaying = false;
      yield return null;
      yield break;
    }

    public override void ApplyEffects()
    {
      if (FogOfWarGenerator.Instance != null)
      {
        FogOfWarGenerator.Instance.forceEnabled = !this.disable;
      }
    }

    [SerializeField]
    private bool disable;
}

/*
 * A cutscene keyframe that makes an obstacle block walkable.
 */
using System.Collections;
using UnityEngine;

public class KFToggleWalkable : CutsceneKeyframe
{
    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
      this.IsPlaying = true;
      // Playing toggles only a block that is not walkable, then marks it walkable, so playing
      // again changes nothing.
      if (!this.block.walkable)
      {
        this.block.ToggleWalkable();
        this.block.walkable = true;
      }
      this.IsPlaying = false;
      yield return null;
      yield break;
    }

    public override void ApplyEffects()
    {
      // Applying toggles without checking the walkable state the first time, then refuses further
      // toggles and logs the name of the block's parent.
      if (this.alreadyDone)
      {
        Debug.LogWarning("KFToggleWalkable not toggling second time " + this.block.transform.parent.name);
        return;
      }
      this.block.ToggleWalkable();
      this.alreadyDone = true;
    }

    [SerializeField]
    private AStarObstacle block;

    private bool alreadyDone;
}

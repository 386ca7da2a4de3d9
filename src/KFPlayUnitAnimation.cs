/*
 * Plays one animation on a unit, taken from unitSpawner when set, after an optional startDelay.
 * The unit is frozen with animation override allowed; normally the keyframe waits for the
 * animation to end, and End then unfreezes the unit and may destroy it. With StayFrozen the
 * keyframe finishes at once, the unit keeps forcedAnimation and becomes unselectable, and the
 * animation's end only triggers DestroyUnit.
 */
using System.Collections;
using UnityEngine;

public class KFPlayUnitAnimation : CutsceneKeyframe
{
    [SerializeField]
	private Unit unit = null;
    [SerializeField]
	private SpawnGO unitSpawner = null;
    [SerializeField]
    private AnimationTypes animation = AnimationTypes.Idle;
    [SerializeField]
    private AnimationTypes forcedAnimation = AnimationTypes.Idle;

    public float startDelay = 0.0f;
    public bool StayFrozen = false;
    public bool DestroyAfterAnimationEnd = false;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        // IsPlaying is not set until this delay has passed.
        if (startDelay > 0.0f)
        {
            yield return new WaitForSeconds(startDelay);
        }

        IsPlaying = true;

        if (unitSpawner != null)
        {
            GameObject gob = unitSpawner.GetOrSpawn();
            unit = gob.GetComponent<Unit>();
        }

        // Nothing can override the unit's animation (death etc.)
        unit.AllowAnimationOverride = true;

        // Freeze the unit in it's current position
        unit.Frozen = true;

        if (!StayFrozen)
        {
            unit.animationHandler.PlayAnimation(animation, AnimationStates.Once, End, null);
        }
        else
        {
            unit.animationHandler.PlayAnimation(animation, AnimationStates.Once, DestroyUnit, null);
            unit.forcedAnimation = forcedAnimation;
            unit.Selectable = false;
            IsPlaying = false;
        }

        while (IsPlaying)
        {
            yield return null;
        }
    }

    public void End()
    {
        unit.AllowAnimationOverride = false;
        unit.Frozen = false;
        IsPlaying = false;

        DestroyUnit();
    }

    public void DestroyUnit()
    {
        // Destruction happens only when DestroyAfterAnimationEnd is set, on both the normal and
        // the StayFrozen paths.
        if (DestroyAfterAnimationEnd)
        {
            Destroy(unit.gameObject);
        }
    }

    public override void ApplyEffects()
    {
        unit.AllowAnimationOverride = false;
        unit.Frozen = false;
    }
}

/*
 * Walks a unit to an obstacle and plays the clearing animation described by the obstacle's
 * AnimationInformer. Start locks the unit (Frozen, unselectable, removed from the selection) and
 * aims a MoveTask at the obstacle. Run drops that MoveTask once the unit is closer than
 * animationDistance, then starts the animation, particle and tween. After duration seconds it
 * unlocks the unit and calls PlayAnimationAndDestroy.Play.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleClearingTask : UnitTask
{
    Unit unit;
    AnimationInformer informer;
    PlayAnimationAndDestroy playAndDestroy;
    ObjectPositionTweener positionTweener;
    MoveTask subTask;

    public Vector3 Target = Vector3.zero;

    public ObstacleClearingTask(Unit unit, Transform objct) : base(unit)
    {
        this.unit = unit;
        // The obstacle must carry an AnimationInformer and a PlayAnimationAndDestroy; the tweener
        // may be absent.
        this.informer = objct.GetComponent<AnimationInformer>();
        this.playAndDestroy = objct.GetComponent<PlayAnimationAndDestroy>();
        this.positionTweener = objct.GetComponent<ObjectPositionTweener>();

        ended = false;
        started = false;
    }
    public override void Start()
    {
        subTask = new MoveTask(unit, informer.transform.position);
        subTask.Target = informer.transform.position;
        Target = informer.transform.position;
        started = true;
        unit.Frozen = true;
        unit.Selectable = false;

        if (unit.Selected)
        {
            unit.Deselect();
            UnitSelection.selectedUnits.Remove(unit);
        }

    }

    float TimeWhenStop;

    public override void Run()
    {

        if (!started)
            Start();

        if (subTask != null)
            subTask.Run();

        float distance = Vector3.Distance(Target, unit.Position);

        // Inside animationDistance + 3.5 the approach is steered directly; with an
        // animationDistance of 2, that band runs from 2 to 5.5.
        if(distance<=informer.animationDistance+3.5f)
        {
            if(distance>=informer.animationDistance && subTask!=null)
            {
                unit.movingToTarget = true;
                subTask.Target = Target;
                return;
            }
            else if (subTask!=null)
            {
                // Dropping subTask marks that clearing has begun, so this start block runs only
                // once.
                subTask = null;
                unit.animationHandler.PlayAnimation(informer.animationType, informer.animationState, false);
                TimeWhenStop = informer.duration+Time.time;
                if(informer.ParticleEffect!=null)
                {
                    informer.ParticleEffect.Play();
                }
                if(positionTweener!=null)
                {
                    positionTweener.StartTween();
                }
            }

            // A duration of 0 never passes this test, so the else branch keeps replaying the
            // animation on each Run.
            if (informer.duration != 0 && TimeWhenStop < Time.time)
            {
                unit.Frozen = false;
                unit.Selectable = true;

                ended = true;
                if (informer.ParticleEffect != null)
                {
                    informer.ParticleEffect.Stop();
                }
                playAndDestroy.Play();
            }
            else
            {
                unit.animationHandler.PlayAnimation(informer.animationType, informer.animationState, false);

            }
            
            


        }
    }

    public override void End()
    {
        // Unlocks the unit like the normal finish, but skips the particle stop and
        // PlayAnimationAndDestroy.
        unit.Frozen = false;
        unit.Selectable = true;
        ended = true;
    }

}

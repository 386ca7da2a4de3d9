/*
 * Moves a unit to a target unit and heals it in timed cycles while in range. Distances are
 * measured edge to edge by subtracting half of each unit's size. A target far beyond heal range
 * gets a fresh MoveTask, at most once per second. Within heal range the move is frozen and a heal
 * animation runs with NextHeal and HealTarget as callbacks. In an intermediate band the move
 * follows the target's current position. When the target is gone or has died, the task ends.
 */
using UnityEngine;

public class HealingTask : UnitTask
{
    public MoveTask subTask;
    public Transform target;
    public Unit targetUnit;
    public Vector3 TargetPos = Vector3.zero;
    Transform healingEffect;
    private float healDistance = 2.25f;
    /// <summary>
    /// Added to the unit's heal distance to get the threshold for requesting a new path.
    /// </summary>
    private float repathDistance = 4.5f; // the distance a target has to be for the unit to path find again
    private bool nearTheTarget;
    private float nextPathFinding;
    private float nextHeal;

    public HealingTask(Unit unit)
    : base(unit)
    {
    }

    public HealingTask(Unit unit, Transform target)
    : base(unit)
    {
        this.target = target;
        // targetUnit is read once here, so Run depends on the target carrying a Unit component.
        targetUnit = target.GetComponent<Unit>();
    }

    public override void Start()
    {
        started = true;
        // Start needs a target; only the two-argument constructor sets one.
        subTask = new MoveTask(unit, target.position);
    }

    public override void Run()
    {
        if (!started)
        {
            Start();
        }

        if (target != null)
        {
            if (subTask != null)
            {
                subTask.Run();
            }

            // Edge-to-edge distance. For example, centres 10 apart with sizes 2 and 4 give 10 − 1
            // − 2 = 7.
            float distanceToDest = Vector3.Distance(target.position, unit.Position) - targetUnit.UnitSize / 2 - unit.UnitSize / 2;
            float healDistance = unit.HealDistance;

            // With a HealDistance of 2.25 the threshold is 6.75, so a distance of 7 triggers a new
            // path. New paths are spaced at least 1 second apart, and nextHeal is cleared so a
            // heal can start on arrival.
            if (distanceToDest > healDistance + repathDistance && nextPathFinding < Time.fixedTime)
            {

                subTask = new MoveTask(unit, target.position);
                nextPathFinding = Time.fixedTime + 1f;
                unit.movingToTarget = false;
                nearTheTarget = false;
                nextHeal = 0;
                return;
            }

            // nearTheTarget is cleared only by the repath branch above, so this block starts a
            // heal once per approach.
            if (!nearTheTarget && distanceToDest <= healDistance)
            {
                subTask.frozen = true;

                nearTheTarget = true;

                if (Time.fixedTime > nextHeal)
                {
                    // A dead target is dropped, and the next Run calls End.
                    if (targetUnit.Life <= 0)
                    {
                        target = null;
                        return;
                    }
                    unit.animationHandler.PlayAnimation(AnimationTypes.Heal, AnimationStates.Once, NextHeal, HealTarget);

                    if (unit.GetComponent<AudioSource>() != null && !unit.GetComponent<AudioSource>().isPlaying)
                    {
                        unit.GetComponent<AudioSource>().PlayOneShot(unit.GetRandomClip(unit.unitHeal), 0.2f);
                    }
                   
                    // Infinity blocks a new heal until the NextHeal callback sets a real time.
                    nextHeal = Mathf.Infinity;
                }
                
                if(target != null)
                {
                    Rotate(target.position);
                }
                
            }
            else if (!nearTheTarget && distanceToDest > healDistance && distanceToDest <= healDistance + healDistance || distanceToDest > healDistance + healDistance && distanceToDest <= healDistance+repathDistance)
            {
                unit.movingToTarget = true;
                TargetPos = target.position;
                subTask.EndTarget = TargetPos;
                subTask.Target = TargetPos;
                subTask.frozen = false;
                // it needs to wait
                if (float.IsInfinity(nextHeal))
                {
                    NextHeal();
                }
            }
        }
        else
        {
            End();
        }
    }

    /// <summary>
    /// Schedules the next heal HealingSpeed seconds after the current fixed time.
    /// </summary>
    public void NextHeal()
    {
        nextHeal = Time.fixedTime + unit.HealingSpeed;
    }

    /// <summary>
    /// Caps life at maxLife. For example, life 90 with HealAmount 15 and maxLife 100 becomes 100.
    /// Life already at or above maxLife is set to maxLife by the first branch.
    /// </summary>
    public void HealTarget()
    {
        if (targetUnit.Life + unit.HealAmount >= targetUnit.maxLife)
        {
            targetUnit.Life = targetUnit.maxLife;
        }
        else if (targetUnit.Life < targetUnit.maxLife)
        {
            targetUnit.Life += unit.HealAmount;
        }
    }

    public override void End()
    {
        ended = true;
    }

    /// <summary>
    /// Turns toward the point by at most MaxAngleSpeed degrees per call, after CorrectRotation
    /// normalises the difference.
    /// </summary>
    private void Rotate(Vector3 rotateTo)
    {
        float xAxis = rotateTo.z - unit.Body.position.z;
        float angle = Mathf.Atan2(rotateTo.x - unit.Body.position.x, xAxis) * Mathf.Rad2Deg - unit.Angle;

        angle = angle.CorrectRotation();

        if (angle > unit.MaxAngleSpeed)
        {
            angle = unit.MaxAngleSpeed;
        }

        if (angle < -unit.MaxAngleSpeed)
        {
            angle = -unit.MaxAngleSpeed;
        }
        unit.Angle += angle;
        unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);
    }
}

/*
 * Sends a unit to a meat source, drops a meat pile behind it, then repeatedly plays a gathering
 * animation whose callback moves food from the source into the pile. The stock is the FoodAmount
 * of the Unit component on meatSpot, not a TargetDetails count. Start reserves a slot on the
 * spot's UnitCountLimiter, and End releases it. Run walks while subTask exists; the first Run
 * within reach stops the walk and creates the pile, and later Runs keep gathering until FoodAmount
 * is neither positive nor -1.
 */
using UnityEngine;

public class GatherMeatTask : UnitTask
{
    private MoveTask subTask;
    public Vector3 Target = Vector3.zero;
    public Vector3 finalTarget = Vector3.zero;
    private Transform pileOfMeatPrefab;
    private Transform pileOfMeat;
    private Transform meatSpot;
    private ResourceStack meatPile;
    private float resourceSize;

    public GatherMeatTask(Unit unit, Transform meatSpot, Transform pileOfMeatPrefab) : base(unit)
    {
        // Unlike the fishing and mineral tasks, the effect spawns at the spot's transform position
        // rather than at its renderer centre. It is destroyed after 5 seconds.
        var meat = GameObject.Instantiate(UnitSelection.Instance.gatherMeatEffect, meatSpot.transform.position, UnitSelection.Instance.gatherMeatEffect.rotation);
        GameObject.Destroy(meat.gameObject, 5);
        this.meatSpot = meatSpot;

        // Get the resource distance definer, if missing fall back to a preset default.
        ResourceDistanceDefiner resourceDistanceDefiner = meatSpot.GetComponent<ResourceDistanceDefiner>();
        if (resourceDistanceDefiner != null)
        {
            resourceSize = resourceDistanceDefiner.distance;
        }
        else
        {
            // The old default value.
            resourceSize = 12;
        }

        this.pileOfMeatPrefab = pileOfMeatPrefab;
    }

    public override void Start()
    {
        started = true;
        UnitCountLimiter limiter = meatSpot.GetComponent<UnitCountLimiter>();
        // A full spot ends the task immediately, without creating a move.
        if (limiter != null && !limiter.AddUnitIfSpace(unit))
        {
            End();
            return;
        }

        subTask = new MoveTask(unit, meatSpot.position);
        subTask.Target = meatSpot.position;
        Debug.Log("Moving task created");
    }

    public override void Run()
    {
        if (!started)
        {
            Start();
        }

        if (subTask != null)
        {
            subTask.Run();
        }
        // Reach is resourceSize, 12 by default, measured from the spot's position to the unit.
        if (Vector3.Distance(meatSpot.position, unit.Position) <= resourceSize)
        {
            if (subTask != null)
            {
                Rotate(meatSpot.position);
                subTask.End();
                Debug.Log("Moving task ended");
                subTask = null;
                pileOfMeat = GameObject.Instantiate(pileOfMeatPrefab);
                meatPile = pileOfMeat.GetComponent<ResourceStack>();
                meatPile.player = unit.Player;
                meatPile.dynamicResource = meatSpot;
                // The pile goes 1.7 unit sizes behind the unit, where a 30-unit downward ray from
                // 10 units above hits the Floor layer.
                Vector3 origin = unit.Position - unit.Body.forward * unit.UnitSize * 1.7f;
                origin.y += 10;
                RaycastHit hit;
                Physics.Raycast(origin, new Vector3(0, -1, 0), out hit, 30, (1 << LayerMask.NameToLayer("Floor")));

                pileOfMeat.transform.position = hit.point;
                Debug.Log("PileOfMeat instantiated");
            }
            else
            {
                if (meatPile != null)
                {
                    // -1 marks an unlimited food supply. Returning here keeps the task running for
                    // another animation cycle.
                    if (meatPile.dynamicResource.GetComponent<Unit>().FoodAmount > 0 || meatPile.dynamicResource.GetComponent<Unit>().FoodAmount == -1)
                    {
                        unit.animationHandler.PlayAnimation(AnimationTypes.GatherMeat, AnimationStates.Once, AddMeat);
                        unit.hasGatheredMeat = true;
                        Debug.Log(unit.name);
                        return;
                    }
                }
                // Reached when no pile exists or the food is exhausted.
                ended = true;
            }
        }
    }

    /// <summary>
    /// Animation callback. It adds to the pile whenever the task has not ended. FoodAmount is
    /// decremented only when positive, so 0 and the unlimited -1 stay unchanged.
    /// </summary>
    void AddMeat()
    {
        if (ended)
        {
            return;
        }
        meatPile.AddResource(false);
        if (meatPile.dynamicResource.GetComponent<Unit>().FoodAmount > 0)
        {
            meatPile.dynamicResource.GetComponent<Unit>().FoodAmount--;
        }
    }

    /// <summary>
    /// Frees the limiter slot reserved in Start. The meat pile stays in the scene.
    /// </summary>
    public override void End()
    {
        UnitCountLimiter limiter = meatSpot.GetComponent<UnitCountLimiter>();
        if (limiter != null)
        {
            limiter.RemoveUnit(unit);
        }
        Debug.Log("Gathering END");
        ended = true;
    }

    /// <summary>
    /// Faces the unit fully toward the point in a single step, with no turn-speed limit.
    /// </summary>
    private void Rotate(Vector3 rotateTo)
    {
        float xAxis = rotateTo.z - unit.Body.position.z;
        float angle = Mathf.Atan2(rotateTo.x - unit.Body.position.x, xAxis) * Mathf.Rad2Deg - unit.Angle;

        angle = angle.CorrectRotation();

        unit.Angle += angle;
        unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);
    }
}

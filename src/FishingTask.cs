/*
 * Sends a unit to a fishing spot, drops a fish pile behind it, then repeatedly plays a fishing
 * animation whose callback moves one fish from the spot's TargetDetails stock into the pile. The
 * constructor spawns a short-lived effect and reads the reach distance. Start reserves a slot on
 * the spot's UnitCountLimiter, and End releases it. Run has two phases: while subTask exists the
 * unit is walking; the first Run within reach stops the walk and creates the pile, and later Runs
 * keep fishing until the stock runs out.
 */
using UnityEngine;

public class FishingTask : UnitTask
{
    private MoveTask subTask;

    public Vector3 Target = Vector3.zero;
    public Vector3 finalTarget = Vector3.zero;
    private Transform pileOfFishPrefab;
    private Transform pileOfFish;
    private Transform fishSpot;
    float resourceSize;
    private ResourceStack fishPile;

    public FishingTask(Unit unit, Transform fishSpot, Transform pileOfFishPrefab) : base(unit)
    {
        // The effect is placed at the centre of the spot's renderer bounds and destroyed after 5
        // seconds.
        var fish = GameObject.Instantiate(UnitSelection.Instance.fishingEffect, fishSpot.GetComponent<Renderer>().bounds.center, UnitSelection.Instance.fishingEffect.rotation);
        GameObject.Destroy(fish.gameObject, 5);
        this.fishSpot = fishSpot;

        // Get the resource distance definer, if missing fall back to a preset default.
        ResourceDistanceDefiner resourceDistanceDefiner = fishSpot.GetComponent<ResourceDistanceDefiner>();
        Debug.Log("Fishing START");
        Debug.Log("rdd " + resourceDistanceDefiner);
        if (resourceDistanceDefiner != null)
        {
            resourceSize = resourceDistanceDefiner.distance;
        }
        else
        {
            // The old default value.
            resourceSize = 12;
        }

        this.pileOfFishPrefab = pileOfFishPrefab;
    }

    public override void Start()
    {
        started = true;
        UnitCountLimiter limiter = fishSpot.GetComponent<UnitCountLimiter>();
        // A full spot ends the task at once, and no MoveTask is created.
        if (limiter != null && !limiter.AddUnitIfSpace(unit))
        {
            End();
            return;
        }

        subTask = new MoveTask(unit, fishSpot.position);
        subTask.Target = fishSpot.position;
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
        // resourceSize is the reach radius, 12 by default, measured between the spot's position
        // and the unit.
        if (Vector3.Distance(fishSpot.position, unit.Position) <= resourceSize)
        {
            if (subTask != null)
            {
                Rotate(fishSpot.position);
                subTask.End();
                Debug.Log("Moving task ended");
                subTask = null;
                // The pile is created once. A non-null fishPile marks the fishing phase for later
                // Runs.
                pileOfFish = GameObject.Instantiate(pileOfFishPrefab);
                fishPile = pileOfFish.GetComponent<ResourceStack>();
                fishPile.player = unit.Player;
                fishPile.dynamicResource = fishSpot;
                // The ray starts 1.7 unit sizes behind the unit (3.4 for a UnitSize of 2) and 10
                // units up, then is cast 30 units straight down onto the Floor layer. The pile is
                // placed at the hit point.
                Vector3 origin = unit.Position - unit.Body.forward * unit.UnitSize * 1.7f;
                origin.y += 10;
                RaycastHit hit;
                Physics.Raycast(origin, new Vector3(0, -1, 0), out hit, 30, (1 << LayerMask.NameToLayer("Floor")));

                pileOfFish.transform.position = hit.point;
                Debug.Log("PileofFish instantiated");
            }
            else
            {
                if (fishPile != null)
                {
                    // A resourceAmount of -1 means the stock is unlimited. The return keeps ended
                    // false, so fishing continues on the next Run.
                    if (fishPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount > 0 || fishPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount == -1)
                    {

                        unit.animationHandler.PlayAnimation(AnimationTypes.Fishing, AnimationStates.Once, AddFish);
                        unit.hasFished = true;
                        return;
                    }
                }
                // Reached when there is no pile or the spot's stock is 0.
                ended = true;
            }
        }
    }

    /// <summary>
    /// Passed to PlayAnimation as the fishing callback. Each call adds one fish to the pile and
    /// takes one from the spot's count.
    /// </summary>
    void AddFish()
    {
        // Callbacks from an animation still playing after the task ended, or after another worker
        // took the last fish, must not add fish.
        if (ended || fishPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount == 0)
        {
            return;
        }
        fishPile.AddResource(false);
        // An unlimited stock of -1 is never decremented.
        if (fishPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount != -1)
        {
            fishPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount--;
        }
    }

    /// <summary>
    /// Releases the limiter slot taken in Start. The fish pile is left in the scene.
    /// </summary>
    public override void End()
    {
        UnitCountLimiter limiter = fishSpot.GetComponent<UnitCountLimiter>();
        if (limiter != null)
        {
            limiter.RemoveUnit(unit);
        }
        Debug.Log("Fishing END");
        ended = true;
    }

    /// <summary>
    /// Turns the unit to face the point in one step. Atan2(dx, dz) gives the yaw toward it, so a
    /// point straight along +x gives 90°. The current angle is subtracted, and CorrectRotation
    /// normalises the difference before it is applied.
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

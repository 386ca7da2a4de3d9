/*
 * Sends a unit to a mineral source, drops a mineral pile behind it, then repeatedly plays a mining
 * animation whose callback drains the source's TargetDetails count and may add minerals to the
 * pile. Start reserves a slot on the spot's UnitCountLimiter, and End releases it. Run walks while
 * subTask exists; the first Run within reach stops the walk and creates the pile. When the stock
 * is gone, Run schedules the pile for destruction and sets ended. Unlike the fish and meat tasks,
 * this Rotate limits how far the unit turns per call.
 */
using UnityEngine;

public class GatherMineralsTask : UnitTask
{
    private MoveTask subTask;
    public Vector3 Target = Vector3.zero;
    public Vector3 finalTarget = Vector3.zero;
    private Transform pileOfMineralsPrefab;
    private Transform pileOfMinerals;
    private Transform mineralsSpot;
    private ResourceStack mineralPile;
    float resourceSize;

    public Transform GatherEffect;

    public GatherMineralsTask(Unit unit, Transform mineralsSpot, Transform pileOfMineralsPrefab) : base(unit)
    {
        // The effect is placed at the source's renderer bounds centre and destroyed after 5
        // seconds.
        var min = GameObject.Instantiate(UnitSelection.Instance.gatherMineralsEffect, mineralsSpot.GetComponent<Renderer>().bounds.center, UnitSelection.Instance.gatherMineralsEffect.rotation);
        GameObject.Destroy(min.gameObject, 5);
        this.mineralsSpot = mineralsSpot;

        ResourceDistanceDefiner resourceDistanceDefiner = mineralsSpot.GetComponent<ResourceDistanceDefiner>();
        if (resourceDistanceDefiner != null)
        {
            resourceSize = resourceDistanceDefiner.distance;
        }
        else
        {
            // The old default value.
            resourceSize = 12;
        }

        this.pileOfMineralsPrefab = pileOfMineralsPrefab;
    }

    public override void Start()
    {
        started = true;
        UnitCountLimiter limiter = mineralsSpot.GetComponent<UnitCountLimiter>();
        // A full spot ends the task immediately, without creating a move.
        if (limiter != null && !limiter.AddUnitIfSpace(unit))
        {
            End();
            return;
        }

        subTask = new MoveTask(unit, mineralsSpot.position);
        subTask.Target = mineralsSpot.position;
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
        // Reach is resourceSize, 12 by default.
        if (Vector3.Distance(mineralsSpot.position, unit.Position) <= resourceSize)
        {
            if (subTask != null)
            {
                Rotate(mineralsSpot.position);
                subTask.End();
                Debug.Log("Moving task ended");
                subTask = null;
                Debug.Log("Tsti1");
                pileOfMinerals = GameObject.Instantiate(pileOfMineralsPrefab);
                mineralPile = pileOfMinerals.GetComponent<ResourceStack>();
                mineralPile.dynamicResource = mineralsSpot;
                mineralPile.player = unit.Player;
                // The pile is placed 1.7 unit sizes behind the unit, at the point where a 30-unit
                // downward ray from 10 units up hits the Floor layer.
                Vector3 origin = unit.Position - unit.Body.forward * unit.UnitSize * 1.7f;
                origin.y += 10;
                RaycastHit hit;
                Physics.Raycast(origin, new Vector3(0, -1, 0), out hit, 30, (1 << LayerMask.NameToLayer("Floor")));

                pileOfMinerals.transform.position = hit.point;
                Debug.Log("PileOfMinerals instantiated");
            }
            else if (mineralPile != null)
            {
                // -1 marks an unlimited source. The animation is requested on every Run while
                // stock remains.
                if (mineralPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount > 0 || mineralPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount == -1)
                {
                    unit.animationHandler.PlayAnimation(AnimationTypes.GatherMinerals, AnimationStates.Once, AddMinerals);
                    unit.hasMined = true;
                }
                else
                {
                    // On exhaustion the pile is removed 5 seconds later, and the task ends without
                    // calling End.
                    GameObject.Destroy(pileOfMinerals.gameObject, 5);
                    ended = true;
                }

            }
        }
    }

    /// <summary>
    /// Animation callback; it does nothing once the task has ended.
    /// </summary>
    void AddMinerals()
    {
        if (ended)
        {
            return;
        }
        // Mining still drains the source even when TargetDetails.AddResource is false and no
        // mineral is added to the pile. A source another worker has emptied gives nothing.
        if (mineralPile.dynamicResource.GetComponent<TargetDetails>().AddResource && mineralPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount != 0)
        {
            mineralPile.AddResource(false);
        }
        // Unlimited sources at -1 and empty ones are left unchanged.
        if (mineralPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount > 0)
        {
            mineralPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount--;
        }

        // When the source reaches 0, the pile moves to layer 1, Unity's built-in TransparentFX
        // layer.
        if (mineralPile.dynamicResource.GetComponent<TargetDetails>().resourceAmount == 0)
        {
            pileOfMinerals.gameObject.layer = 1;
        }
    }

    /// <summary>
    /// Releases the limiter slot reserved in Start.
    /// </summary>
    public override void End()
    {
        UnitCountLimiter limiter = mineralsSpot.GetComponent<UnitCountLimiter>();
        if (limiter != null)
        {
            limiter.RemoveUnit(unit);
        }
        Debug.Log("Gathering END");
        ended = true;
    }

    /// <summary>
    /// Turns toward the point by at most MaxAngleSpeed degrees per call. For example, a needed turn
    /// of 120° with a MaxAngleSpeed of 30 turns only 30°. Rotate is called once on arrival, so the
    /// unit may not end up fully facing the source.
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

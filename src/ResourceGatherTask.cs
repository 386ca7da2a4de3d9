/*
 * Sends a unit to a resource source (a meat, mineral or chest source, or a unit carrying food),
 * spawns a resource pile beside it and gathers into that pile in repeated cycles. The constructor
 * fixes the approach point. Start claims a slot and picks an attack or move sub-task. Run is
 * called every tick to drive that sub-task, decide when the unit is close enough and start
 * gathering animations. Each cycle ends in AddResource, which moves one unit of resource from the
 * source into the pile and opens or destroys an emptied source, and End releases the slot.
 */
using UnityEngine;

//Gather resources from the crystall (or meat)
public class ResourceGatherTask : UnitTask
{
    public Vector3 Target = Vector3.zero;
    public Vector3 finalTarget = Vector3.zero;
    /// <summary>
    /// Approach point chosen when the source has spots. Vector3.zero means there is none, and every
    /// distance check then falls back to the source's own position and resourceSize.
    /// </summary>
    private Vector3 resourceSpotPosition = Vector3.zero;

    public UnitTask subTask;

    private Transform resourcePilePrefab;
    private Transform resourcePile;
    public Transform resourceSpot;
    ResourceStack resourceStack;

    /// <summary>
    /// Arrival radius, used only when there is no approach point: the definer's distance, or 12
    /// when the source has no definer.
    /// </summary>
    float resourceSize;
    /// <summary>
    /// True when the source is a Unit whose FoodAmount is drawn down, instead of a TargetDetails
    /// resourceAmount.
    /// </summary>
    bool fromUnit;
    bool disappearing;
    Unit meatBag;

    public UnitCountLimiter countLimiter;

    /// <summary>
    /// Time.fixedTime after which the next resource is added in the timer-driven mode.
    /// </summary>
    public float timer;
    /// <summary>
    /// Set after a gather animation starts when unit.fogOfWardisabled is true. While it is set, Run
    /// starts no animations and calls AddResource once timer has passed; AddResource clears it, and
    /// the next cycle begins.
    /// </summary>
    public bool fogOfWarResourceGather;

    public ResourceGatherTask(Unit unit, Transform resourceSpot, Transform resourcePilePrefab, bool fromUnit = false) : base(unit)
    {
        this.resourceSpot = resourceSpot;
        this.resourcePilePrefab = resourcePilePrefab;
        this.fromUnit = fromUnit;

        var resourceDistanceDefiner = resourceSpot.GetComponent<ResourceDistanceDefiner>();
        if (resourceDistanceDefiner != null && resourceDistanceDefiner.spots.Count > 0)
        {
            // Picks the spot nearest the unit's body, so closestId is set on the first pass. For
            // example, spots at distances 5, 2 and 7 leave closestId at 1.
            int closestId = -1;
            float closestDistance = Mathf.Infinity;
            for (int i = 0; i < resourceDistanceDefiner.spots.Count; i++)
            {
                float distance = (Vector3.Distance(unit.Body.position, resourceDistanceDefiner.spots[i].transform.position));
                if (distance < closestDistance)
                {
                    closestId = i;
                    closestDistance = distance;
                }
            }
            resourceSpotPosition = resourceDistanceDefiner.spots[closestId].transform.position;
        }
        else if (resourceDistanceDefiner != null)
        {
            resourceSize = resourceDistanceDefiner.distance;
        }
        else
        {
            resourceSize = 12;
        }
    }

    public override void Start()
    {
        // A second Start only logs, so the slot claim below is not repeated.
        if (started)
        {
            Debug.Log("STARTED == true");
            return;
        }

        this.started = true;

        countLimiter = resourceSpot.GetComponent<UnitCountLimiter>();

        // If the source's limiter has no free slot, the task ends at once.
        if (countLimiter != null && !countLimiter.AddUnitIfSpace(unit))
        {
            End();
            return;
        }

        // While the limiter's guarding unit is alive, the worker first attacks it. Run replaces
        // the attack with a move once the attack has ended.
        if (countLimiter != null && countLimiter.details.unit != null && countLimiter.details.unit.Life > 0)
        {
            subTask = new MeleeAttackTask(unit, countLimiter.transform);
        }
        else
        {
            subTask = new MoveTask(unit, resourceSpotPosition != Vector3.zero ? resourceSpotPosition : resourceSpot.position);
            (subTask as MoveTask).Target = resourceSpotPosition != Vector3.zero ? resourceSpotPosition : resourceSpot.position;
        }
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

            // While an attack is running, nothing else is evaluated this tick, so gathering never
            // starts next to a live guard.
            if (subTask is MeleeAttackTask && !subTask.ended)
            {
                return;
            }
            else if (subTask is MeleeAttackTask && subTask.ended)
            {
                subTask = new MoveTask(unit, resourceSpot.position);
                (subTask as MoveTask).Target = resourceSpotPosition != Vector3.zero ? resourceSpotPosition : resourceSpot.position;
            }
        }

        // Distances use the approach point when there is one. The unit then starts gathering
        // within 3.5 and is kept moving until within 0.5. Without an approach point, resourceSize
        // is the radius.
        float distance = Vector3.Distance(resourceSpotPosition != Vector3.zero ? resourceSpotPosition : resourceSpot.position, unit.Position);
        if (distance <= (resourceSpotPosition != Vector3.zero ? 3.5f : resourceSize))
        {
            if (distance >= (resourceSpotPosition != Vector3.zero ? 0.5f : resourceSize) && subTask != null)
            {
                unit.movingToTarget = true;
                (subTask as MoveTask).Target = resourceSpotPosition != Vector3.zero ? resourceSpotPosition : resourceSpot.position;
            }
            else if (subTask != null)
            {
                // On arrival the unit faces the source, the move ends, and one pile is created,
                // linked to the source and owned by the unit's player. Because subTask is now
                // null, later ticks in range take the gathering branches below.
                unit.movingToTarget = false;
                Rotate(resourceSpot.position);
                subTask.End();
                subTask = null;
                resourcePile = MonoBehaviour.Instantiate(resourcePilePrefab);
                resourceStack = resourcePile.GetComponent<ResourceStack>();
                resourceStack.dynamicResource = resourceSpot;
                resourceStack.player = unit.Player;


                // The pile is placed 1.7 body sizes behind the unit. A ray cast from 10 units
                // above that point, reaching down at most 30 units and hitting only the Floor
                // layer, puts the pile on the ground.
                var pos = unit.Position - unit.Body.forward * unit.UnitSize * 1.7f;
                pos.y += 10;
                Physics.Raycast(pos, new Vector3(0, -1, 0), out RaycastHit hit, 30, 1 << LayerMask.NameToLayer("Floor"));
                resourcePile.transform.position = hit.point;
                Debug.Log("resourcePile instantiated");
            }
            else if (fogOfWarResourceGather)
            {
                if (timer < Time.fixedTime)
                {
                    AddResource();
                }
            }
            else
            {
                // A unit source is gathered while its FoodAmount is positive or -1. AddResource
                // never decrements -1, so such a source does not run out. Any other value, or a
                // missing pile, ends the task.
                if (fromUnit)
                {
                    if (resourceStack != null)
                    {
                        if (resourceStack.dynamicResource.GetComponent<Unit>().FoodAmount > 0 || resourceStack.dynamicResource.GetComponent<Unit>().FoodAmount == -1)
                        {
                            if (unit.fogOfWardisabled)
                            {
                                var animClass = unit.animationHandler.Animations.Find(m => m.type == AnimationTypes.GatherMeat);
                                if (animClass != null)
                                {
                                    var clip = animClass.animations[UnityEngine.Random.Range(0, animClass.animations.Count)];

                                    // The deadline is the current time plus the length of a
                                    // randomly chosen gathering clip, scaled by its animationTime;
                                    // a non-positive animationTime is replaced by 100. With no
                                    // matching animation set, the deadline is three seconds away.
                                    // Only the timer-driven mode reads it.
                                    timer = Time.fixedTime + clip.clip.length * ((clip.animationTime <= 0 ? 100 : clip.animationTime) / 100);
                                }
                                else
                                {
                                    timer = Time.fixedTime + 3;
                                }
                            }
                            // AddResource is the callback for the one-shot animation, so each
                            // finished animation adds one resource.
                            unit.animationHandler.PlayAnimation(AnimationTypes.GatherMeat, AnimationStates.Once, AddResource);
                            unit.hasGatheredMeat = true;
                        }
                        else
                        {
                            ended = true;
                        }
                    }
                    else
                    {
                        ended = true;
                    }
                }
                else
                {
                    // Chests play the dig animation unless the pile holds food.
                    if (resourceSpot.GetComponent<Targetable>().TargetableType == TargetableTypes.Chest)
                    {
                        if (resourceStack != null)
                        {
                            // The same rule applies to resourceAmount: -1 is never decremented, so
                            // such a source never empties.
                            if (resourceStack.dynamicResource.GetComponent<TargetDetails>().resourceAmount > 0 || resourceStack.dynamicResource.GetComponent<TargetDetails>().resourceAmount == -1)
                            {
                                if (unit.fogOfWardisabled)
                                {
                                    var animClass = unit.animationHandler.Animations.Find(m => m.type == (resourceStack.type == ResourceTypes.Food ? AnimationTypes.GatherMeat : AnimationTypes.DigChest));

                                    if (animClass != null)
                                    {
                                        var clip = animClass.animations[UnityEngine.Random.Range(0, animClass.animations.Count)];

                                        timer = Time.fixedTime + clip.clip.length * ((clip.animationTime <= 0 ? 100 : clip.animationTime) / 100);
                                    }
                                    else
                                    {
                                        timer = Time.fixedTime + 3;
                                    }
                                }
                                unit.animationHandler.PlayAnimation(resourceStack.type == ResourceTypes.Food ? AnimationTypes.GatherMeat : AnimationTypes.DigChest, AnimationStates.Once, AddResource, null, false);
                            }
                            else
                            {
                                ended = true;
                            }
                        }
                        else
                        {
                            ended = true;
                        }
                    }
                    else
                    {
                        if (resourceStack != null)
                        {
                            if (resourceStack.dynamicResource.GetComponent<TargetDetails>().resourceAmount > 0 || resourceStack.dynamicResource.GetComponent<TargetDetails>().resourceAmount == -1)
                            {
                                if (unit.fogOfWardisabled)
                                {
                                    var animClass = unit.animationHandler.Animations.Find(m => m.type == (resourceStack.type == ResourceTypes.Food ? AnimationTypes.GatherMeat : AnimationTypes.GatherMinerals));

                                    if (animClass != null)
                                    {
                                        var clip = animClass.animations[UnityEngine.Random.Range(0, animClass.animations.Count)];

                                        timer = Time.fixedTime + clip.clip.length * ((clip.animationTime <= 0 ? 100 : clip.animationTime) / 100);
                                    }
                                    else
                                    {
                                        timer = Time.fixedTime + 3;
                                    }
                                }
                                unit.animationHandler.PlayAnimation(resourceStack.type == ResourceTypes.Food ? AnimationTypes.GatherMeat : AnimationTypes.GatherMinerals, AnimationStates.Once, AddResource, null, false);
                                // Non-chest food sources record fishing and, for player 0, set the
                                // achievement flag; other sources record mining.
                                if (resourceStack.type == ResourceTypes.Food)
                                {
                                    unit.hasFished = true;
                                    if (unit.Player == 0)
                                    {
                                        GameData.Instance.noFishAchiFailed = true;
                                    }
                                }
                                else
                                {
                                    unit.hasMined = true;
                                }
                            }
                            else
                            {
                                ended = true;
                            }

                        }
                        else
                        {
                            ended = true;
                        }
                    }
                }

                // Switches to the timer-driven mode, so the following ticks wait for timer instead
                // of starting another animation.
                if(unit.fogOfWardisabled)
                fogOfWarResourceGather = true;
            }
        }
        else if(subTask == null)
        {
            // If the unit is out of range with no sub-task, for example after being pushed away, a
            // new move back to the approach point starts.
            unit.movingToTarget = true;
            subTask = new MoveTask(unit, resourceSpotPosition != Vector3.zero ? resourceSpotPosition : resourceSpot.position);
            (subTask as MoveTask).Target = resourceSpotPosition != Vector3.zero ? resourceSpotPosition : resourceSpot.position;
        }
    }

    void AddResource()
    {
        // Animation callbacks that arrive after End add nothing.
        if (ended)
            return;

        if(resourceSpot != null)
        resourceSpot.GetComponent<GatherSound>()?.Play();

        fogOfWarResourceGather = false;

        // A source another worker has emptied gives nothing.
        if (!fromUnit && resourceStack.dynamicResource.GetComponent<TargetDetails>().resourceAmount == 0)
            return;

        // The source's TargetDetails.AddResource flag decides whether the pile gains a unit. The
        // source's own count is reduced either way.
        if (resourceStack.dynamicResource.GetComponent<TargetDetails>().AddResource)
        {
            resourceStack.AddResource(unit.fogOfWardisabled);
        }

        if (fromUnit)
        {
            if (resourceStack.dynamicResource.GetComponent<Unit>().FoodAmount > 0)
            {
                resourceStack.dynamicResource.GetComponent<Unit>().FoodAmount--;
            }
        }
        else
        {
            if (resourceStack.dynamicResource.GetComponent<TargetDetails>().resourceAmount != -1)
                resourceStack.dynamicResource.GetComponent<TargetDetails>().resourceAmount--;

            // Inside this branch fromUnit is false, so the test covers Gold and Food sources.
            if (resourceStack.type == ResourceTypes.Gold || (resourceStack.type == ResourceTypes.Food && !fromUnit))
            {
                if (resourceStack.dynamicResource.GetComponent<TargetDetails>().resourceAmount == 0)
                {
                    // An emptied source moves the pile to layer 1. A chest is opened and kept,
                    // while any other source is destroyed two seconds later.
                    resourceStack.gameObject.layer = 1;

                    if (resourceSpot.GetComponent<Targetable>().TargetableType == TargetableTypes.Chest)
                    {
                        resourceSpot.GetComponent<ItemChest>().OpenChest();
                        unit.hasOpenedChest = true;
                        return;
                    }

                    MonoBehaviour.Destroy(resourceSpot.gameObject, 2);
                }

            }
        }     
    }

    public override void End()
    {
        // Releases this unit's slot in the source's limiter so another worker can take it.
        countLimiter = resourceSpot.GetComponent<UnitCountLimiter>();

        if (countLimiter != null)
        {
            countLimiter.RemoveUnit(unit);
        }

        Debug.Log("Gathering END");
        this.ended = true;
        if (resourceSpot != null)
        resourceSpot.GetComponent<GatherSound>()?.Play();
    }

    private void Rotate(Vector3 rotateTo)
    {
        // Turns the body to face rotateTo in a single step, with no turn-speed limit. Atan2 of the
        // x and z offsets gives the yaw: a target straight along +x gives 90 degrees, and with
        // unit.Angle at 30 the correction of 60 brings it to 90.
        float z = rotateTo.z - unit.Body.position.z;
        float angle = Mathf.Atan2(rotateTo.x - unit.Body.position.x, z) * Mathf.Rad2Deg - unit.Angle;
        angle = angle.CorrectRotation();

        unit.Angle += angle;

        unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);
    }
}

/*
 * Carries resources from an existing pile to the owner's nearest hive or worker den, one item per
 * trip, through a state machine that Run drives each tick. The unit walks to the pile, takes one
 * resource, and carries a visible item to a walkable cell of the building. There it adds the
 * resource to that building's food or mineral stack, and it repeats while the pile has any left.
 * When the pile is empty, the unit walks to the building's spawning point and its game object is
 * destroyed. The field closest carries the chosen building between the states.
 */
using UnityEngine;

//Gather the resource (not from ResourceGatherTask)
public class ResourcePickUpTask : UnitTask
{
    public Vector3 Target = Vector3.zero;
    public Vector3 finalTarget = Vector3.zero;

    /// <summary>
    /// The current move. Each state that moves creates its own when it is entered.
    /// </summary>
    MoveTask subTask;
    Transform resource;
    ResourceStack resourceStack;

    /// <summary>
    /// The state starts at MoveToResource while lastState starts at the default None, so the first
    /// Run sees a change and creates the first move.
    /// </summary>
    ResourcePickUpStates state = ResourcePickUpStates.MoveToResource;
    ResourcePickUpStates lastState;
    bool stateChanged = false;

    /// <summary>
    /// Shown at the unit's holding position while carrying; hidden when created and destroyed in
    /// End.
    /// </summary>
    GameObject resourceItem;

    float resourceSize;
    /// <summary>
    /// Chosen in MoveToHive and used in AddResourceToHive. GoInsideHive keeps it when neither
    /// building is found.
    /// </summary>
    Building closest;

    public ResourcePickUpTask(Unit unit, Transform resource) : base(unit)
    {
        this.resource = resource;



        resourceStack = resource.GetComponent<ResourceStack>();

        if (resourceItem == null)
        {
            // The carried item is created once per task and stays hidden until a resource is
            // taken.
            resourceItem = MonoBehaviour.Instantiate(resourceStack.resourceItem, unit.ResourceHoldingPosition.position, resourceStack.resourceItem.transform.rotation);
            resourceItem.SetActive(false);
        }
    }

    public override void Start()
    {
        this.started = true;
    }

    public override void Run()
    {
        if (!started)
        {
            Start();
        }

        // stateChanged is true only on the first Run after a switch, which lets each state run its
        // setup once.
        if(state != lastState)
        {
            stateChanged = true;
        }
        else
        {
            stateChanged = false;
        }

        lastState = state;

        switch (state)
        {
            case ResourcePickUpStates.MoveToResource:

                if (stateChanged)
                {
                    subTask = new MoveTask(unit, resource.position);
                    subTask.Target = resource.position;
                }

                if (subTask != null)
                {
                    subTask.Run();
                }

                // The unit reaches the pile within 1.5 body sizes. The switch needs the live move
                // created when the state was entered.
                if (Vector3.Distance(resource.position, unit.Position) <= unit.UnitSize * 1.5f)
                {
                    if (subTask != null)
                    {
                        subTask.End();
                        subTask = null;
                        state = ResourcePickUpStates.GetResourceFromStack;
                    }
                }

                break;

            case ResourcePickUpStates.GetResourceFromStack:

                // If the pile yields nothing, the unit idles and retries every tick.
                if (resourceStack.GetResource())
                {
                    resourceItem.transform.position = unit.ResourceHoldingPosition.position;
                    resourceItem.transform.rotation = unit.Body.rotation;
                    resourceItem.SetActive(true);
                    state = ResourcePickUpStates.MoveToHive;
                }
                else
                {
                    unit.animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.LoopRandom);
                }

                break;

            case ResourcePickUpStates.MoveToHive:

                //Find Closest Hive to go to
                if (stateChanged)
                {
                    // Equal distances go to the hive. If neither building exists, closest keeps
                    // its earlier value, which is null on the first trip, and the unit is then
                    // destroyed below.
                    Building hive = GameData.players[unit.Player].GetClosestBuilding(BuildingTypes.Hive, unit.Position, BuildingLocationMarker.Center);
                    Building workerDen = GameData.players[unit.Player].GetClosestBuilding(BuildingTypes.Worker_Den, unit.Position, BuildingLocationMarker.Center);

                    if (workerDen != null && hive != null)
                    {
                        if (Vector3.Distance(workerDen.transform.position, unit.Position) < Vector3.Distance(hive.transform.position, unit.Position))
                        {
                            closest = workerDen;
                        }
                        else
                        {
                            closest = hive;
                        }
                    }
                    else if (workerDen != null && hive == null)
                    {
                        closest = workerDen;
                    }
                    else if (hive != null && workerDen == null)
                    {
                        closest = hive;
                    }

                    if (closest != null)
                    {
                        // Picks the WALKABLEIMPORTANT cell of the building grid nearest the unit
                        // by squared distance. Target left at Vector3.zero means no cell was
                        // found, and the task ends.
                        float minDist = Mathf.Infinity;
                        Target = Vector3.zero;

                        for (int i = 0; i < closest.buildingGrid.walkable.Count; i++)
                        {
                            if (closest.buildingGrid.walkable[i] == BuildingGridTypes.WALKABLEIMPORTANT)
                            {
                                Vector3 pos = closest.buildingGrid.GetWalkablePosition(i);
                                float dist = (pos - unit.Position).sqrMagnitude;

                                if (dist < minDist)
                                {
                                    Target = pos;
                                    minDist = dist;
                                }
                            }
                        }

                        if (Target == Vector3.zero)
                        {
                            End();
                        }
                        else
                        {
                            // The chosen cell is snapped to its A* node's landPosition.
                            Target = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(Target)].landPosition;

                            subTask = new MoveTask(unit, Target);
                            subTask.Target = Target;
                        }
                    }
                    else
                    {
                        End();
                    }
                }

                // With no building, the task ends and the unit's game object is destroyed.
                if (closest == null)
                {
                    End();
                    MonoBehaviour.Destroy(unit.gameObject);
                    return;
                }

                if (subTask != null)
                {
                    subTask.Run();
                }

                // Keeps the carried item at the holding position and body rotation while walking.
                resourceItem.transform.position = unit.ResourceHoldingPosition.position;
                resourceItem.transform.rotation = unit.Body.rotation;

                float distance = Vector3.Distance(Target, unit.Position);
                // Within two body sizes the unit is flagged as moving to its target. Within one it
                // stops and delivers.
                if (distance <= unit.UnitSize * 2f)
                {
                    unit.movingToTarget = true;
                }

                if (distance <= unit.UnitSize * 1f)
                {
                    if (subTask != null)
                    {
                        subTask.End();
                        subTask = null;
                        unit.movingToTarget = false;
                        state = ResourcePickUpStates.AddResourceToHive;
                    }
                }

                break;

            case ResourcePickUpStates.AddResourceToHive:

                resourceItem.SetActive(false);

                if (closest == null)
                {
                    End();
                    MonoBehaviour.Destroy(unit.gameObject);
                    return;
                }

                // The item's tag picks the building stack: Meat goes to food and Mineral to
                // minerals. Any other tag adds nothing.
                if (resourceItem.tag == "Meat")
                {
                    closest.GetComponent<WorkerBuildingStacks>().resourceStackFood.AddResourceCount();
                }
                else if (resourceItem.tag == "Mineral")
                {
                    closest.GetComponent<WorkerBuildingStacks>().resourceStackMinerals.AddResourceCount();
                }

                // An empty pile sends the unit inside; otherwise it goes back for another item.
                if (resourceStack.ResourceCount == 0)
                {
                    state = ResourcePickUpStates.GoInsideHive;
                    Debug.Log("Going inside hive");
                }
                else
                {
                    state = ResourcePickUpStates.MoveToResource;
                }

                break;

            case ResourcePickUpStates.GoInsideHive:

                if(stateChanged)
                {
                    // Uses the same selection as MoveToHive, but with spawning-point markers.
                    Building hive = GameData.players[unit.Player].GetClosestBuilding(BuildingTypes.Hive, unit.Position, BuildingLocationMarker.SpawningPoint);
                    Building workerDen = GameData.players[unit.Player].GetClosestBuilding(BuildingTypes.Worker_Den, unit.Position, BuildingLocationMarker.SpawningPoint);

                    if (workerDen != null && hive != null)
                    {
                        if (Vector3.Distance(workerDen.transform.position, unit.Position) < Vector3.Distance(hive.transform.position, unit.Position))
                        {
                            closest = workerDen;
                        }
                        else
                        {
                            closest = hive;
                        }
                    }
                    else if (workerDen != null && hive == null)
                    {
                        closest = workerDen;
                    }
                    else if (hive != null && workerDen == null)
                    {
                        closest = hive;
                    }

                    var spawningPoint = closest.GetSpawningPoint();

                    subTask = new MoveTask(unit, spawningPoint);
                    subTask.Target = spawningPoint;
                }

                // If the pile gains resources before the unit gets inside, the unit goes back to
                // carrying.
                if(resourceStack.ResourceCount > 0)
                {
                    Debug.Log("Cancelling going inside hive");
                    state = ResourcePickUpStates.MoveToResource;
                    break;
                }

                if (subTask != null)
                {
                    subTask.Run();

                    float subTargetDistance = Vector3.Distance(subTask.Target, unit.Position);

                    // Within 1.5 body sizes the unit is flagged as moving to its target. Within
                    // 0.5 the task ends and the unit's game object is destroyed.
                    if (subTargetDistance <= unit.UnitSize * 1.5f)
                    {
                        unit.movingToTarget = true;
                    }

                    if (subTargetDistance <= unit.UnitSize * 0.5f)
                    {
                        subTask.End();
                        subTask = null;
                        unit.movingToTarget = false;
                        End();
                        MonoBehaviour.Destroy(unit.gameObject);
                    }
                }

                break;
        }
    }

    public override void End()
    {
        // Removes the carried item from the scene together with the task.
        if (resourceItem != null)
        {
            MonoBehaviour.Destroy(resourceItem);
        }

        this.ended = true;
        Debug.Log("Resource Pick Up END");
    }

    private void Rotate(Vector3 rotateTo)
    {
        // Turns toward rotateTo by at most MaxAngleSpeed degrees per call. For example, a
        // 50-degree correction with MaxAngleSpeed 10 turns 10 degrees now and leaves 40 for later
        // calls.
        float z = rotateTo.z - unit.Body.position.z;
        float angle = Mathf.Atan2(rotateTo.x - unit.Body.position.x, z) * Mathf.Rad2Deg - unit.Angle;
        angle = angle.CorrectRotation();

        if (angle > unit.MaxAngleSpeed)
            angle = unit.MaxAngleSpeed;
        if (angle < -unit.MaxAngleSpeed)
            angle = -unit.MaxAngleSpeed;

        unit.Angle += angle;

        unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);
    }

    private enum ResourcePickUpStates
    {
        /// <summary>
        /// None is the default value, so a lastState of None differs from every real state.
        /// </summary>
        None,
        MoveToResource,
        GetResourceFromStack,
        MoveToHive,
        AddResourceToHive,
        GoInsideHive
    }
}

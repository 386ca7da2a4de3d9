/*
 * Drives a worker unit through constructing a building as a state machine that advances once per
 * Run call: walk to the building, dig down, wait while the building constructs, dig up, then end.
 * Start picks the nearest important walkable cell of the building's grid, snaps it to the
 * pathfinding map and creates a MoveTask toward it. Run calls Start lazily and compares state with
 * lastState, so each state's setup block runs only on the first call after a transition.
 * DigDownEnd and DigUpEnd advance the machine when animation timers expire. End restores the unit,
 * destroys every spawned effect and removes the building if it is not fully constructed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildTask : UnitTask
{
    private MoveTask subTask;
    private Vector3 startPosition;
    private float nextPathFinding;
    public Vector3 Target = Vector3.zero;
    public Vector3 finalTarget = Vector3.zero;

    /// <summary>
    /// The stages run in declaration order. None is the default for both state and lastState, so
    /// when Start sets MovingToBuilding the next Run sees a change and runs that stage's setup.
    /// </summary>
    private enum BuildingState
    {
        None,
        MovingToBuilding,
        DiggingDown,
        Constructing,
        DiggingUp,
    }


    private MineWall wall;
    private BuildingState state;
    /// <summary>
    /// Holds the state seen by the previous Run; a difference from state is what triggers each
    /// stage's one-time setup.
    /// </summary>
    private BuildingState lastState;
    private bool removeWallBlock;
    private GameObject particle;
    private Building building;
    private float timer;
    private bool digging;
    private float noPathTimer;
    /// <summary>
    /// Starts at infinity so the delayed effects that test it cannot fire until a stage sets a real
    /// time.
    /// </summary>
    private float eventEndTime = float.PositiveInfinity;
    private GameObject buildingParticle;
    private GameObject workerDigDownParticle;
    private GameObject workerDigUpParticle;
    private GameObject buildingDigHole;
    private Vector3 unitDigDownPosition;

    public BuildTask(Unit unit, Vector3 position2, Building building) : base(unit)
    {
        this.building = building;
    }

    public override void Start()
    {
        started = true;

        Vector3 dir = finalTarget - unit.Position;
        dir.Normalize();

        Vector3 targetPos = Vector3.zero;
        Vector3 target = Vector3.zero;
        float distance = 0;
        // Keeps the WALKABLEIMPORTANT cell closest to the unit. Vector3.zero acts as "nothing
        // chosen yet", so the first matching cell is always taken. For example, cells at distances
        // 8 and then 5 end with the second one chosen. If no cell matches, target stays
        // Vector3.zero and that point is looked up below.
        for (int i = 0; i < building.buildingGrid.walkable.Count; i++)
        {
            if (building.buildingGrid.walkable[i] == BuildingGridTypes.WALKABLEIMPORTANT)
            {
                Vector3 pos = building.buildingGrid.GetWalkablePosition(i);
                float dis = Vector3.Distance(unit.transform.position, pos);
                
                if (target == Vector3.zero || dis < distance)
                {
                    target = pos;
                    distance = Vector3.Distance(unit.transform.position, target);
                }
            }
        }

        // The chosen point is replaced by its A* node's landPosition, then lowered by half the
        // map's node height.
        targetPos = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(target)].landPosition;
        targetPos.y -= AStarMapGenerator.Instance.Size.y / 2;

        finalTarget = targetPos;
        subTask = new MoveTask(unit, finalTarget);
        state = BuildingState.MovingToBuilding;
        Debug.Log("Building task created");

    }

    public override void Run()
    {
        if (!started)
        {
            Start();
        }

        bool stateChanged = state != lastState;
        if(stateChanged)
        {
            Debug.Log("State changed from " + lastState + " to " + state);
        }
        lastState = state;

        switch (state)
        {
            case BuildingState.MovingToBuilding:

                if (stateChanged)
                {
                    // The green placement highlight appears 0.1 seconds after the walk begins.
                    eventEndTime = Time.time + 0.1f;

                    // Sets the stuck timeout from the starting distance: under 150 gives 1.5 s,
                    // over 500 gives 5 s, and anything between gives 0.01 s per unit, so 300 gives
                    // 3 s. The middle range runs from 1.5 to 5 s, so the three cases join without
                    // jumps.
                    if (Vector3.Distance(finalTarget, unit.Position) < 150)
                    {
                        noPathTimer = Time.time + 1.5f;
                    }
                    else if (Vector3.Distance(finalTarget, unit.Position) > 500)
                    {
                        noPathTimer = Time.time + 5f;
                    }
                    else
                    {
                        noPathTimer = Time.time + 0.01f * Vector3.Distance(finalTarget, unit.Position);
                    }

                    // Recorded so the stuck check below can tell whether the unit has moved at
                    // all.
                    startPosition = unit.Position;
                }

                // The highlight is shown only to player 0, or when neither the unit nor the
                // building has its fog flag set.
                if (unit.Player == 0 || (!unit.fogOfWardisabled && !building.fogOfWardisabled))
                {
                    if (eventEndTime <= Time.time)
                    {
                        building.buildingHighlightGreen.gameObject.SetActive(true);
                    }
                }

                if (subTask != null)
                {
                    subTask.Run();
                }

                float distanceToDest = Vector3.Distance(finalTarget, unit.Position);

                // If the timeout has passed and the unit sits exactly where it started, the build
                // is abandoned; End also destroys the unfinished building.
                if (noPathTimer < Time.time && unit.Position == startPosition)
                {
                    state = BuildingState.None;
                    End();
                }

                // Arrival is within 1 unit. The move is stopped before digging so it no longer
                // drives the unit.
                if (distanceToDest <= 1 && subTask != null)
                {
                    subTask.End();
                    subTask = null;
                    state = BuildingState.DiggingDown;
                }
                break;
            case BuildingState.DiggingDown:
                if (stateChanged)
                {
                    // The unit stays frozen and unselectable until End, and it is taken out of the
                    // global selection list.
                    unit.Frozen = true;
                    unit.Selectable = false;
                    if (unit.Selected)
                    {
                        unit.Deselect();
                        UnitSelection.selectedUnits.Remove(unit);
                    }

                    // unitDigDownPosition is recorded only in this branch; the dig hole spawned
                    // below is positioned from it.
                    if (BuildingPlacement.Instance.workerDigDownParticle != null && !unit.fogOfWardisabled)
                    {
                        workerDigDownParticle = GameObject.Instantiate(BuildingPlacement.Instance.workerDigDownParticle);
                        workerDigDownParticle.transform.position = unit.transform.position;
                        unitDigDownPosition = unit.transform.position;
                    }

                    if (building.GetComponent<AudioSource>())
                    {
                        building.GetComponent<AudioSource>().Play();
                    }

                    // The wait equals the length of a randomly picked DigDown clip. This pick only
                    // sets the timer and is not passed to PlayAnimation. With no clip the timer is
                    // the current time, so the stage ends on the next call that sees a later fixed
                    // time.
                    AnimationClass animation = unit.animationHandler.Animations.Find(m => m.type == AnimationTypes.DigDown);
                    if (animation != null && animation.animations.Count > 0)
                    {
                        HAnimationClip a = animation.animations[UnityEngine.Random.Range(0, animation.animations.Count)];
                        timer = Time.fixedTime + (a.clip.length);
                    }
                    else
                    {
                        timer = Time.fixedTime;
                    }

                    digging = true;
                    unit.animationHandler.PlayAnimation(AnimationTypes.DigDown, AnimationStates.Once);

                    eventEndTime = Time.time + 0.5f;
                }

                // digging ensures DigDownEnd runs once, even though the timer comparison stays
                // true afterwards.
                if (digging && timer < Time.fixedTime)
                {
                    DigDownEnd();
                    digging = false;
                }
                // The dig hole appears once, 0.5 seconds into digging, 0.2 units above the
                // dig-down position.
                if (eventEndTime <= Time.time && buildingDigHole == null && BuildingPlacement.Instance.buildingDigHole != null)
                {
                    buildingDigHole = GameObject.Instantiate(BuildingPlacement.Instance.buildingDigHole);
                    buildingDigHole.transform.position = unitDigDownPosition + Vector3.up * 0.2f;

                }

                break;
            case BuildingState.Constructing:
                // The looping build animation is requested again on every Run while constructing.
                unit.animationHandler.PlayAnimation(AnimationTypes.Build, AnimationStates.Loop);
                if (stateChanged)
                {

                    building.buildingHighlightGreen.gameObject.SetActive(false);

                    if (BuildingPlacement.Instance.buildingParticle != null)
                    {
                        buildingParticle = GameObject.Instantiate(BuildingPlacement.Instance.buildingParticle);
                        buildingParticle.transform.position = building.transform.position;
                    }

                    // Construction is started once, on entry; after that, this stage only waits
                    // for FullyConstructed.
                    building.StartConstruction();
                }

                // A building that has been destroyed also moves the worker on to digging up,
                // instead of waiting forever.
                if (building == null || building.FullyConstructed)
                {
                    if (buildingParticle != null)
                    {
                        GameObject.Destroy(buildingParticle);
                    }

                    state = BuildingState.DiggingUp;
                }
                break;
            case BuildingState.DiggingUp:
                if (stateChanged)
                {
                    if (BuildingPlacement.Instance.workerDigUpParticle != null && !unit.fogOfWardisabled)
                    {
                        workerDigUpParticle = GameObject.Instantiate(BuildingPlacement.Instance.workerDigUpParticle);
                        // The particle is raised by the height of the unit's collider bounds.
                        workerDigUpParticle.transform.position = unit.transform.position + Vector3.up * unit.GetComponent<Collider>().bounds.size.y;
                    }

                    AnimationClass animation = unit.animationHandler.Animations.Find(m => m.type == AnimationTypes.DigUp);
                    if (animation != null && animation.animations.Count > 0)
                    {
                        HAnimationClip a = animation.animations[UnityEngine.Random.Range(0, animation.animations.Count)];
                        timer = Time.fixedTime + (a.clip.length);
                    }
                    else
                    {
                        timer = Time.fixedTime;
                    }

                    digging = true;
                    unit.animationHandler.PlayAnimation(AnimationTypes.DigUp, AnimationStates.Once);
                }

                if (digging && timer < Time.fixedTime)
                {
                    DigUpEnd();
                    digging = false;
                }
                break;
            default:
                Debug.LogError("Incorrect state: " + state);
                break;
        }

        // Each Run shows or hides the construction particle according to the unit's fog flag.
        if (buildingParticle != null)
        {
            if (unit.fogOfWardisabled)
            {
                buildingParticle.SetActive(false);
            }
            else
            {
                buildingParticle.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Called from Run when the dig-down timer expires. The Constructing setup then runs on the
    /// next Run, because lastState still differs from state.
    /// </summary>
    public void DigDownEnd()
    {
        if (workerDigDownParticle != null)
        {
            GameObject.Destroy(workerDigDownParticle);
        }
        state = BuildingState.Constructing;
    }

    /// <summary>
    /// Completes a successful build: clears the dig effects, marks the unit as having built, and
    /// increments the global turret count for turrets before ending the task.
    /// </summary>
    public void DigUpEnd()
    {
        if (workerDigUpParticle != null)
        {
            GameObject.Destroy(workerDigUpParticle);
        }

        if (buildingDigHole != null)
        {
            GameObject.Destroy(buildingDigHole);
        }
        unit.hasBuilt = true;
        if (building.BuildingType == BuildingTypes.Turret)
        {
            GameData.Instance.turretCount++;
        }
        End();
    }

    public override void End()
    {
        Debug.Log("Building END");
        unit.Frozen = false;
        unit.Selectable = true;

        // A player-0 unit selects itself again only if nothing else is selected and no cutscene is
        // playing.
        if (UnitSelection.selectedUnits.Count == 0 && unit.Player == 0 && !GameData.CutSceneIsPlaying())
        {
            unit.Select();
        }

        if (workerDigDownParticle != null)
        {
            GameObject.Destroy(workerDigDownParticle);
        }
        if (workerDigUpParticle != null)
        {
            GameObject.Destroy(workerDigUpParticle);
        }
        if (buildingParticle != null)
        {
            GameObject.Destroy(buildingParticle);
        }
        if (buildingDigHole != null)
        {
            GameObject.Destroy(buildingDigHole);
        }

        if (building != null)
        {
            building.buildingHighlightGreen.gameObject.SetActive(false);
        }

        // Ending before construction finishes, for example through the stuck timeout, removes the
        // placed building.
        if (building != null && !building.FullyConstructed)
        {
            GameObject.Destroy(building.gameObject);
            GameObject.Destroy(building);
        }
        ended = true;
    }
}

/*
 * Makes a unit patrol waypoints. It walks to the current waypoint's ground position, turns to the
 * waypoint's facing if asked, plays its animation and waits. It then asks that waypoint for the
 * next one, given the previous one. Run is called every tick and drives a state machine whose
 * setup runs on the first tick after each state change.
 */
using UnityEngine;

public class WaypointTask : UnitTask
{
    private MoveTask subTask;
    private Waypoint targetWaypoint;
    private Waypoint lastWaypoint;

    private WaypointState state;
    private WaypointState lastState;
    private bool rotating;
    private float waitEnd;

    Vector3 Target = Vector3.zero;

    public WaypointTask(Unit unit) : base(unit)
    {
    }

    public override void Start()
    {
        rotating = false;
        started = true;
        targetWaypoint = unit.waypoints.GetClosestWaypoint(unit.transform.position);
        Target = GetNewPositionOnTerrain();
        lastWaypoint = targetWaypoint;
        state = WaypointState.MovingToWaypoint;
    }

    public override void Run()
    {
        if (!started)
        {
            Start();
        }

        // Distance ignores height, so terrain level does not hold up arrival.
        Vector3 waypointXZPosition = Target;
        waypointXZPosition.y = 0;
        Vector3 unitXZPosition = unit.Position;
        unitXZPosition.y = 0;

        float distance = Vector3.Distance(waypointXZPosition, unitXZPosition);

        bool stateChanged = false;
        // lastState starts at None while Start sets MovingToWaypoint, so the first tick creates
        // the first move.
        if (state != lastState)
        {
            stateChanged = true;
            lastState = state;
        }

        switch (state)
        {
            case WaypointState.MovingToWaypoint:

                if (stateChanged)
                {
                    unit.movingToTarget = false;
                    subTask = new MoveTask(unit, Target);
                    subTask.Target = Target;
                    waitEnd = 0;
                }

                subTask.Run();

                // The unit is flagged as moving to its target within max(howCloseToGo + 2, 3): 3
                // for a howCloseToGo of 0.5, and 6 for 4. Arrival needs howCloseToGo itself.
                if (distance <= Mathf.Max(targetWaypoint.howCloseToGo + 2, 3))
                {
                    unit.movingToTarget = true;
                }

                if (distance <= targetWaypoint.howCloseToGo)
                {
                    unit.movingToTarget = false;
                    subTask.End();
                    subTask = null;

                    if (!targetWaypoint.TurnToDirection)
                    {
                        state = WaypointState.PlayingAnimation;
                    }
                    else
                    {
                        state = WaypointState.TurningToLookDirection;
                    }
                }

                break;

            case WaypointState.TurningToLookDirection:

                if (Rotate(targetWaypoint.transform.position + targetWaypoint.transform.forward * 10))
                {
                    state = WaypointState.PlayingAnimation;
                }

                break;

            case WaypointState.PlayingAnimation:

                if (stateChanged)
                {
                    // Without wait, waitEnd is the current time, so the state moves on as soon as
                    // time has advanced.
                    waitEnd = Time.time;
                    if (targetWaypoint.wait)
                    {
                        waitEnd += targetWaypoint.waitTimeMax;
                    }
                }

                unit.animationHandler.PlayAnimation(targetWaypoint.animation, AnimationStates.Once);

                if (Time.time > waitEnd)
                {
                    state = WaypointState.ChangingWaypoint;
                }

                break;

            case WaypointState.ChangingWaypoint:
                //calculate next waypoint and reset to moving to waypoint state
                Waypoint temp = targetWaypoint;
                targetWaypoint = targetWaypoint.CalculateNextWaypoint(lastWaypoint);
                lastWaypoint = temp;

                Target = GetNewPositionOnTerrain();

                state = WaypointState.MovingToWaypoint;

                break;
        }
    }
    
    private Vector3 GetNewPositionOnTerrain()
    {
        Vector3 pos = Vector3.zero;
        // With a terrain, the position keeps the waypoint's x and z and takes y from the sampled
        // terrain height plus the terrain's origin. Without a terrain, it is the landPosition of
        // the waypoint's A* node.
        if (Terrain.activeTerrain != null)
        {
            pos = new Vector3(targetWaypoint.transform.position.x, (Terrain.activeTerrain.GetPosition().y + Terrain.activeTerrain.SampleHeight(targetWaypoint.transform.position)), targetWaypoint.transform.position.z);
            var vec = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(pos)].landPosition;
            vec.y -= AStarMapGenerator.Instance.Size.y / 2;
        }
        else
        {
            pos = (AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(targetWaypoint.transform.position)].landPosition);
        }
        return pos;
    }

    public override void End()
    {
        ended = true;
    }

    /// <summary>
    /// Rotate and return true if unit is rotated already
    /// </summary>
    /// <param name="rotateTo"></param>
    /// <returns></returns>
    private bool Rotate(Vector3 rotateTo)
    {
        // The turn is clamped to MaxAngleSpeed per call, so it spans several ticks. For example,
        // 45 degrees with MaxAngleSpeed 10 turns 10, 10, 10, 10 and 5, and only the sixth call,
        // with nothing left to turn, returns true.
        float z = rotateTo.z - unit.Body.position.z;
        float angle = Mathf.Atan2(rotateTo.x - unit.Body.position.x, z) * Mathf.Rad2Deg - unit.Angle;
        angle = angle.CorrectRotation();

        if (angle > unit.MaxAngleSpeed)
            angle = unit.MaxAngleSpeed;
        if (angle < -unit.MaxAngleSpeed)
            angle = -unit.MaxAngleSpeed;

        unit.Angle += angle;

        unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);

        return Mathf.Abs(angle) < 0.01f;
    }

    private enum WaypointState
    {
        None,
        MovingToWaypoint,
        TurningToLookDirection,
        PlayingAnimation,
        ChangingWaypoint
    }
}

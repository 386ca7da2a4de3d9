/*
 * Moves a unit along a path of PathPoints that its pathfindingAgent fills after Start calls
 * SetPath. Each Run steps the unit unit.Speed toward the current Target. Units that share a
 * TaskPathfindingDetails form a group. The first living one to start leads and publishes its
 * finished path. The others wait for that path, route only to a cut point on it that matches their
 * own distance from the leader's start, then append the rest (tempPath). A follower whose leader
 * dies or idles, or whose cut fails, falls back to pathing alone to Position. Other tasks steer it
 * through frozen, Target, EndTarget and unit.movingToTarget.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MoveTask : UnitTask
    {
        public Vector3 Target = Vector3.zero;
        public Vector3 EndTarget = Vector3.zero;
        /// <summary>
        /// Filled by the pathfinding agent. path[0] is the next point and is popped as the unit
        /// reaches it.
        /// </summary>
        public List<PathPoint> path = new List<PathPoint>();
        /// <summary>
        /// While true, Run does nothing; HealTask sets it during healing.
        /// </summary>
        public bool frozen;

        public bool checkForTargets;

        public Vector3 Position;

        /// <summary>
        /// followLeader: this unit waits on the leader's path. addLeaderPath: tempPath still has to
        /// be appended once the agent finishes the path to the cut point.
        /// </summary>
        public bool followLeader;
        public bool addLeaderPath;

        public TaskPathfindingDetails taskPathfindingDetails;

        Vector3 rayOffset = new Vector3[] { new Vector3(0, 1, 0) }[0];

        public bool isLeader;

        /// <summary>
        /// The leader's final land position, copied into EndTarget when the leader's tail is
        /// appended.
        /// </summary>
        public Vector3 leaderEndTarget = Vector3.zero;

        public List<PathPoint> tempPath = new List<PathPoint>();

        /// <summary>
        /// Looked up once in Start; Run pauses while either one reports a skill in use.
        /// </summary>
        BossSkills cachedBossSkills;
        UnitSkills cachedUnitSkills;
        public MoveTask(Unit unit) : base(unit)
        {
        }
        
        public MoveTask(Unit unit,Vector3 position) : base(unit)
        {
            this.Position = position;
            // Each constructor that takes a position also records it on the unit as movePos.
            unit.movePos = position;
        }

        public MoveTask(Unit unit, Vector3 position, bool checkForTargets) : base(unit)
        {
            this.Position = position;
            this.checkForTargets = checkForTargets;
            unit.movePos = position;
        }

        public MoveTask(Unit unit, Vector3 position, bool checkForTargets, TaskPathfindingDetails taskDetails) : base(unit)
        {
            this.Position = position;
            this.checkForTargets = checkForTargets;
            this.taskPathfindingDetails = taskDetails;
            unit.movePos = position;
        }

        public override void Start()
        {
            cachedBossSkills = unit.GetComponent<BossSkills>();
            cachedUnitSkills = unit.GetComponent<UnitSkills>();
            // Group role. The first living unit to start becomes leader and records where it
            // stood. A later Start by the same unit keeps it leader. Any other unit follows.
            if (taskPathfindingDetails != null && !taskPathfindingDetails.stop)
            {
                if (taskPathfindingDetails.leader == null && unit.Life > 0)
                {
                    taskPathfindingDetails.leader = unit;
                    isLeader = true;
                    taskPathfindingDetails.leaderStartPosition = unit.Body.position;
                }
                else if (taskPathfindingDetails.leader == unit)
                {
                    isLeader = true;
                }
                else if (taskPathfindingDetails.leader != null)
                {
                    followLeader = true;
                }
            }

            if (followLeader)
            {
                Unit leader = taskPathfindingDetails.leader;
                // A dead leader is replaced by this unit, which then paths on its own to Position.
                if (leader.Life <= 0)
                {
                    taskPathfindingDetails.leaderStartPosition = unit.Body.position;
                    isLeader = true;
                    followLeader = false;
                    taskPathfindingDetails.leader = unit;
                    started = true;
                    unit.pathfindingAgent.task = this;
                    unit.pathfindingAgent.SetPath(Position);
                    // Player 0 units get PerceptionDistance reset to PerceptionCopy whenever they
                    // begin a path; the same step repeats at each exit from Start.
                    if(unit.Player==0 && unit.PerceptionDistance != unit.PerceptionCopy)
                    {
                        unit.PerceptionDistance = unit.PerceptionCopy;
                    }
                    return;
                }
                // A leader that has run out of tasks before publishing its path cannot supply one,
                // so this unit takes over the lead.
                if (leader.HasTasks() == false && !taskPathfindingDetails.finishedFindingPath)
                {
                    taskPathfindingDetails.leaderStartPosition = unit.Body.position;
                    isLeader = true;
                    followLeader = false;
                    taskPathfindingDetails.leader = unit;
                    started = true;
                    unit.pathfindingAgent.task = this;
                    unit.pathfindingAgent.SetPath(Position);
                    if (unit.Player == 0 && unit.PerceptionDistance != unit.PerceptionCopy)
                    {
                        unit.PerceptionDistance = unit.PerceptionCopy;
                    }
                    return;
                }

                if (taskPathfindingDetails.finishedFindingPath && taskPathfindingDetails.path.Count > 0)
                {
                    leaderEndTarget = taskPathfindingDetails.endtarget;

                    Vector3 unitPosition, leaderStartPosition;

                    unitPosition = unit.Body.position;
                    leaderStartPosition = taskPathfindingDetails.leaderStartPosition;

                    // Heights are flattened to the leader's start height, so only horizontal
                    // distance counts.
                    unitPosition.y = leaderStartPosition.y;

                    // The follower's straight-line gap to the leader's start sets how far along
                    // the leader's path its cut point lies.
                    float distance = Vector3.Distance(unitPosition, leaderStartPosition);
                    tempPath = taskPathfindingDetails.GetClonedPath();

                    // A clone with one point or fewer cannot be joined, so the unit drops the
                    // group and paths alone.
                    if(tempPath.Count<=1)
                    {
                        taskPathfindingDetails = null;
                        followLeader = false;
                        started = true;
                        unit.pathfindingAgent.task = this;
                        unit.pathfindingAgent.SetPath(Position);
                        if (unit.Player == 0 && unit.PerceptionDistance != unit.PerceptionCopy)
                        {
                            unit.PerceptionDistance = unit.PerceptionCopy;
                        }
                        return;
                    }
                        
                    Vector3 cutPosition = Vector3.zero;

                    float currentDistance = 0;
                    int currentIndex = 0;

                    float newDistance = 0;

                    // Walks the path, summing segment lengths from the leader's start. At the
                    // first segment that pushes the sum past distance, cutPosition is placed
                    // distance minus the earlier sum along that segment. Example: distance 5 with
                    // segments 3 then 4 reaches a sum of 7 at i = 1. The cut lands 5 - 7 + 4 = 2
                    // past point 0 toward point 1, and currentIndex is 1.
                    for (int i = 0; i < tempPath.Count; i++)
                    {
                        Vector3 tempPosition = tempPath[i].position;
                        tempPosition.y = leaderStartPosition.y;

                        if (i == 0)
                        {
                            newDistance = Vector3.Distance(tempPosition, leaderStartPosition);
                        }
                        else
                        {
                            Vector3 tempPosition2 = tempPath[i - 1].position;
                            tempPosition2.y = leaderStartPosition.y;
                            newDistance = Vector3.Distance(tempPosition2, tempPosition);
                        }

                        currentDistance += newDistance;
                        if (currentDistance > distance)
                        {
                            currentIndex = i;

                            Vector3 offset = Vector3.zero;
                            Vector3 direction = Vector3.zero;

                            if (i == 0)
                            {
                                direction = tempPosition - leaderStartPosition;

                                offset = direction.normalized;

                                cutPosition = leaderStartPosition + offset * (distance - currentDistance + newDistance);
                            }
                            else
                            {
                                Vector3 tempPosition2 = tempPath[i - 1].position;
                                tempPosition2.y = leaderStartPosition.y;

                                direction = tempPosition - tempPosition2;

                                offset = direction.normalized;

                                cutPosition = tempPosition2 + offset * (distance - currentDistance + newDistance);
                            }

                           
                            break;
                        }
                    }

                    // Still zero when the whole path is shorter than the follower's gap, so the
                    // unit paths alone.
                    if (cutPosition == Vector3.zero)
                    {
                        tempPath.Clear();
                        addLeaderPath = false;
                        taskPathfindingDetails = null;
                        followLeader = false;
                        started = true;
                        unit.pathfindingAgent.task = this;
                        unit.pathfindingAgent.SetPath(Position);
                        if (unit.Player == 0 && unit.PerceptionDistance != unit.PerceptionCopy)
                        {
                            unit.PerceptionDistance = unit.PerceptionCopy;
                        }
                        return;
                    }

                    if(currentIndex > 0)
                    {
                        // Points before the cut are dropped, and the rest are appended once the
                        // agent reaches the cut. If one point or none remains, the unit paths
                        // alone.
                        tempPath.RemoveRange(0, currentIndex);
                        addLeaderPath = true;
                        if(tempPath.Count <= 1)
                        {
                            tempPath.Clear();
                            addLeaderPath = false;
                            taskPathfindingDetails = null;
                            followLeader = false;
                            started = true;
                            unit.pathfindingAgent.task = this;
                            unit.pathfindingAgent.SetPath(Position);
                            if (unit.Player == 0 && unit.PerceptionDistance != unit.PerceptionCopy)
                            {
                                unit.PerceptionDistance = unit.PerceptionCopy;
                            }
                            return;
                        }

                    }
                    else
                    {
                        addLeaderPath = true;
                    }
                    
                    started = true;
                    unit.pathfindingAgent.task = this;
                    // Paths to the land position of the node under the cut point, not to the raw
                    // cut position.
                    unit.pathfindingAgent.SetPath(AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(cutPosition)].landPosition);
                    if (unit.Player == 0 && unit.PerceptionDistance != unit.PerceptionCopy)
                    {
                        unit.PerceptionDistance = unit.PerceptionCopy;
                    }
                }
                // Also reached while the leader's path is unpublished. started stays false, so Run
                // retries Start on its next call.
                return;
            }
            else
            {
                started = true;
                unit.pathfindingAgent.task = this;
                unit.pathfindingAgent.SetPath(Position);
                if (unit.Player == 0 && unit.PerceptionDistance != unit.PerceptionCopy)
                {
                    unit.PerceptionDistance = unit.PerceptionCopy;
                }
            }
        }

        public override void Run()
        {
            // While the unit's boss or unit skills report usingSkill, the task neither starts nor
            // moves.
            if((cachedBossSkills != null && cachedBossSkills.usingSkill) || (cachedUnitSkills != null && cachedUnitSkills.usingSkill ))
            {
                return;
            }

            if (!started)
            {
                Start();
            }
            // Start can leave started false for a follower still waiting on its leader.
            if (!started)
            {
                return;
            }
            if (frozen)
            {
                return;
            }
            // With no path and no direct target chase, movement is flagged as offset with a random
            // 0.1–0.3 s timer, and the task may end or wait here.
            if (path.Count == 0 && !unit.movingToTarget)
            {
                unit.offsetMovement = true;

                unit.offsetMovementTime = Time.fixedTime + UnityEngine.Random.Range(0.1f, 0.3f);

                if (EndTarget != Vector3.zero)
                {
                    // Squared check: within about 1.05 units of EndTarget, the move is done.
                    if ((EndTarget - unit.Body.position).sqrMagnitude < 1.1f)
                    {
                        End();
                        return;
                    }
                }
                // With no Target yet, the path is re-requested with the second flag. This happens
                // only after the agent has started and completed a search, is not smoothing, and
                // has not had a second try.
                if (Target == Vector3.zero && !addLeaderPath)
                {
                    if (unit.pathfindingAgent.completed && unit.pathfindingAgent.started && !unit.pathfindingAgent.startedSmoothing && !unit.pathfindingAgent.secondTime)
                        unit.pathfindingAgent.SetPath(Position, true);
                    return;
                }
                // A follower still waiting for its path to the cut point; if the group is missing
                // or stopped, the task ends.
                if(addLeaderPath && unit.pathfindingAgent.findingPath)
                {
                    if (taskPathfindingDetails == null || taskPathfindingDetails.stop)
                    {
                        End();
                    }
                        
                    return;
                    
                }
                // A player 0 unit whose current task is gathering resources ends this move once it
                // has no path.
                if ((unit.CurrentTask is ResourceGatherTask) && unit.Player == 0)
                {
                    End();
                    return;
                }
            }
            else if(unit.movingToTarget)
            {
                unit.animationHandler.PlayAnimation(AnimationTypes.Move, AnimationStates.Once, false);
            }

            if (path.Count > 0)
            {
                // Once the agent finishes the path to the cut point, the leader's tail is appended
                // a single time and EndTarget becomes the leader's end.
                if(addLeaderPath && !unit.pathfindingAgent.findingPath && taskPathfindingDetails!=null && !taskPathfindingDetails.stop)
                {
                    addLeaderPath = false;

                    path.AddRange(tempPath);
                    EndTarget = leaderEndTarget;
                    tempPath.Clear();
                }
                else if(isLeader && taskPathfindingDetails!=null && !taskPathfindingDetails.stop && !taskPathfindingDetails.finishedFindingPath && !unit.pathfindingAgent.findingPath && unit.pathfindingAgent && unit.pathfindingAgent.completed)
                {
                    // The leader publishes a clone of its completed path and its last node's land
                    // position once. It then sets finishedFindingPath so followers in Start can
                    // use the path.
                    taskPathfindingDetails.endtarget = path[path.Count - 1].node.landPosition;
                    taskPathfindingDetails.AddClonedPath(ref path);
                    taskPathfindingDetails.finishedFindingPath = true;
                }
                else if(followLeader || isLeader)
                {
                    // A group member whose shared details are gone or stopped ends instead of
                    // moving on.
                    if (taskPathfindingDetails == null || taskPathfindingDetails.stop)
                    {
                        End();
                        return;
                    }
                }
                // A real path takes over from direct target chasing.
                unit.movingToTarget = false;
            }

            
            // If point 0 lies behind the unit relative to point 1 (the two horizontal offsets
            // point opposite ways), it is skipped. Example: offsets (-1,0) and (2,0) give a dot of
            // -2, so point 1 becomes Target.
            if(path.Count>2)
            {
                Vector3 vectorA = path[0].position - unit.Position;
                Vector3 vectorB = path[1].position - unit.Position;

                vectorA.y = 0;
                vectorB.y = 0;

                if (Vector3.Dot(vectorB, vectorA) < 0)
                {
                    Target = path[1].position;
                    path.RemoveAt(0);
                }
            }


            Vector3 offset = Target - unit.Body.position;


            offset.y = 0;
            


            if (path.Count > 0)
            {
                // Within 1 unit of Target (squared < 1), the reached point is popped and the next
                // one becomes Target, lowered by half the map cell height Size.y. A zero Target
                // just loads path[0] without popping.
                if (Target == Vector3.zero || offset.sqrMagnitude < 1f)
                {
                    if (Target != Vector3.zero)
                        path.RemoveAt(0);

                    if (path.Count > 0)
                    {
                        Target = path[0].position - new Vector3(0, AStarMapGenerator.Instance.Size.y / 2, 0);
                    }
                }
            }

            float moveX = 0, moveZ = 0;
            // Rotate turns the body by at most MaxAngleSpeed but returns the full heading to
            // Target, so the step goes straight at Target even while the body is still turning. A
            // heading of 90 gives moveX = Speed and moveZ = 0.
            float angle = Rotate(Target, unit);
            moveX = unit.Speed * Mathf.Sin(angle * Mathf.Deg2Rad);
            moveZ = unit.Speed * Mathf.Cos(angle * Mathf.Deg2Rad);

            // Each Run moves exactly unit.Speed horizontally and leaves the y of Position
            // unchanged.
            unit.Position += new Vector3(moveX, 0, moveZ);
            unit.Body.position = unit.Position;

            // offsetMovement is consumed by this one animation call and then cleared.
            unit.animationHandler.PlayAnimation(AnimationTypes.Move, AnimationStates.Once, unit.offsetMovement);
            unit.offsetMovement = false;

        }

        public override void End()
        {
            ended = true;
        }

        /// <summary>
        /// Returns the corrected desired heading rotY, not the clamped turn applied to the body.
        /// </summary>
        private float Rotate(Vector3 rotateTo, Unit unit)
        {
            float offsetZ = rotateTo.z - unit.Body.position.z;
            float rotY = Mathf.Atan2(rotateTo.x - unit.Body.position.x, offsetZ) * Mathf.Rad2Deg;
            float angle = rotY - unit.Angle;

            angle = ExtensionMethods.CorrectRotation(angle);

            if (angle > unit.MaxAngleSpeed) angle = unit.MaxAngleSpeed;
            if (angle < -unit.MaxAngleSpeed) angle = -unit.MaxAngleSpeed;

            unit.Angle += angle;
            unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);

            return ExtensionMethods.CorrectRotation(rotY);
        }
    }

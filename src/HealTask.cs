/*
 * Each Run measures the gap between the two bodies and picks one of three bands. If the healer is
 * far away, it repaths the inner MoveTask. If it is close, it freezes that MoveTask and heals. In
 * between, it steers the MoveTask straight at the ally. Heals are paced through nextAttack:
 * starting a heal parks it at infinity until the animation calls NextAttack, and HealFriend
 * applies the heal. Run calls Start itself when needed, which fills the distances and the return
 * point. Once the ally is dropped or returnBack is set, the next Run queues a MoveTask to
 * returnPosition and ends the task.
 */
using UnityEngine;
/// <summary>
/// Drives a healer toward a wounded ally through a MoveTask, heals it on animation callbacks, and
/// walks back to the spot where it last healed (or where it started, before any heal) once the
/// ally is out of reach.
/// </summary>
public class HealTask : UnitTask
    {
        public MoveTask subTask;
        public Transform friend;
        public Unit friendUnit;
        public float HealingDistance;
        /// <summary>
        /// When true, Run gives up once the gap exceeds the larger of the two units' perception
        /// distances. The return trip is then queued even when the ally was simply dropped.
        /// </summary>
        bool checkForTarget;
        public Vector3 Target = Vector3.zero;
        public Vector3 lastTargetLocation = Vector3.zero;

        /// <summary>
        /// Start overwrites this with HealingDistance + 2. In the repath branch it is compared
        /// against the path's point count, not a distance.
        /// </summary>
        public float healingCircle = 8;
        public float healAmount = 1f;

        private float healDistance = 2.25f;
        /// <summary>
        /// These are bands added to the healer's HealDistance. Up to +2.25 the healer steers
        /// straight at the ally; beyond +4.5 it repaths.
        /// </summary>
        private float repathDistance = 4.5f;

        /// <summary>
        /// Gives the heal band hysteresis: healing starts at half the heal range and continues out
        /// to the full range. It is reset on every repath.
        /// </summary>
        bool nearTheTarget;
        float nextPathFinding;
        float nextAttack;

        public Vector3 returnPosition = Vector3.zero;

        bool returnBack;
        /// <summary>
        /// The Time.time after which a repath gives up following. Each heal sets it 5 seconds
        /// (escapeTime) ahead; it is 0 before any heal.
        /// </summary>
        float timeAway;
        float escapeTime = 5;

        public HealTask(Unit unit, Transform friend, bool CheckForTarget) : base(unit)
        {
            this.friend = friend;
            // The Unit component is read right away, so friend must be non-null when the task is
            // built.
            this.friendUnit = friend.GetComponent<Unit>();
            this.checkForTarget = CheckForTarget;
        }

        public override void Start()
        {
            started = true;
            if(friend!=null)
            {
                subTask = new MoveTask(unit, friend.position);
                lastTargetLocation = friend.position;
            }
            returnPosition = unit.Position;
            healAmount = unit.HealAmount;
            // Example: a HealDistance of 3 gives HealingDistance 5.25 and healingCircle 7.25.
            HealingDistance = unit.HealDistance+healDistance;
            healingCircle = HealingDistance + 2;
        }

        public override void Run()
        {
            if (!started)
                Start();

            if (friend != null && !returnBack)
            {
                if (subTask != null)
                    subTask.Run();


                float targetRadius, unitRadius, distance, attackRange;
                targetRadius = friendUnit.UnitSize / 2.0f;
                unitRadius = unit.UnitSize / 2.0f;
                // Measures the gap between the bodies, not their centers. Centers 10 apart with
                // sizes 2 and 4 give 10 - 2 - 1 = 7.
                distance = Vector3.Distance(friend.position, unit.Position) - targetRadius - unitRadius;
                attackRange = unit.HealDistance;

                if (checkForTarget)
                {
                    if (distance>(unit.PerceptionDistance>friendUnit.PerceptionDistance? unit.PerceptionDistance : friendUnit.PerceptionDistance))
                    {
                        returnBack = true;
                        return;
                    }
                }

                // The repath check runs at most once per second of fixed time and only beyond
                // range + 4.5.
                if ((distance > attackRange + repathDistance && nextPathFinding < Time.fixedTime))
                {
                    // From here on, distance holds the current path's point count. It is -1 while
                    // the agent is still finding a path, which turns off the drift test below.
                    if (subTask != null && !unit.pathfindingAgent.findingPath)
                        distance = subTask.path.Count;
                    else if (subTask != null)
                        distance = -1;

                    // The MoveTask is rebuilt when it was frozen by healing, when its path is
                    // empty, or when the ally drifted too far. Example for drift: with 4 path
                    // points and a 2 by 2 cell size, the squared drift must exceed 4*2*4*2/3 ≈
                    // 21.3.
                    if (subTask.frozen || distance==0 ||(Vector3.SqrMagnitude(friend.position - lastTargetLocation) > (distance * AStarMapGenerator.Instance.Size.x * distance*AStarMapGenerator.Instance.Size.z) / 3 && distance>0))
                    {
                        subTask = new MoveTask(unit, friend.position);
                        lastTargetLocation = friend.position;
                        // timeAway stays 0 until the first heal, so the time limit only applies
                        // once healing has begun.
                        if(distance>=healingCircle || (timeAway > 0 && Time.time > timeAway))
                        {
                            Debug.Log("Oh screw this, stopping following, unit healed too far");
                            friend = null;
                            subTask = null;
                            returnBack = true;
                            return;
                        }
                    }
                    // Resetting nextAttack to 0 lets the first heal fire without delay once the
                    // healer is back in the heal band.
                    nextPathFinding = Time.fixedTime + 1;
                    unit.movingToTarget = false;
                    nearTheTarget = false;
                    nextAttack = 0;                    
                }
                else if (!nearTheTarget && distance<=attackRange/2 || (nearTheTarget&&distance<=attackRange))
                {
                    // Precedence groups this as (not near and within half range) or (near and
                    // within full range). With HealDistance 4, healing starts at a gap of 2 and
                    // stops past 4. Freezing the MoveTask holds the healer still while it heals.
                    subTask.frozen = true;
                    nearTheTarget = true;

                    if ((Time.fixedTime > nextAttack))
                    {
                        // A full-health ally ends the job: friend becomes null, so the next Run
                        // takes the return-or-end branch.
                        if (friendUnit.Life >= friendUnit.maxLife)
                        {
                            friend = null;
                            Debug.Log("Healing of "+friendUnit.UnitType+" complete");
                            return;
                        }
                            
                        // Infinity blocks further heals until the animation invokes NextAttack,
                        // which schedules the next heal HealingSpeed later. HealFriend is passed
                        // as the other callback.
                        nextAttack = Mathf.Infinity;
                        unit.animationHandler.PlayAnimation(AnimationTypes.Attack, AnimationStates.Once, NextAttack, HealFriend);
                        // Each heal refreshes the give-up deadline and moves the return point to
                        // where the healer now stands.
                        timeAway = Time.time + escapeTime;
                        returnPosition = unit.Position;
                        if (unit.GetComponent<AudioSource>() != null && !unit.GetComponent<AudioSource>().isPlaying)
                        {
                            // Workers and Turtles voice each heal they start while the source is
                            // silent; other types do so only when GetRandomChance(50) passes.
                            if (unit.GetRandomChance(50)||unit.UnitType==UnitTypes.Worker || unit.UnitType==UnitTypes.Turtle)
                            {
                                AudioClip before = unit.GetComponent<AudioSource>().clip;
                                unit.GetComponent<AudioSource>().clip = unit.GetRandomClip(unit.unitHeal, before);
                                unit.GetComponent<AudioSource>().volume = 0.5f;
                                unit.GetComponent<AudioSource>().Play();
                            }
                        }
                    }
                    
                    if (friend != null)
                        Rotate(friend.position);
                }
                else if ((!nearTheTarget && distance > attackRange && distance <= attackRange + healDistance)||(distance > attackRange + healDistance && distance <= attackRange + repathDistance))
                {
                    // Approach band. The inner part (range to range + 2.25) applies only before
                    // healing starts; the outer part (up to range + 4.5) applies either way. The
                    // MoveTask is pointed straight at the ally and unfrozen, and the next heal
                    // waits AttackSpeed.
                    unit.movingToTarget = true;
                    Target = friend.position;
                    subTask.EndTarget = Target;
                    subTask.Target = Target;
                    subTask.frozen = false;
                    nextAttack = Time.fixedTime + unit.AttackSpeed;
                }
            }
            else
            {
                // Only a unit that can still move gets the return MoveTask; the heal task ends
                // either way.
                if(unit.CanDoTask(UnitTasks.Move) && (returnBack || (friend == null && checkForTarget)))
                {
                    unit.AddTask(new MoveTask(unit, returnPosition, true),true);
                }
                End();
            }
        }

        public void NextAttack()
        {
            // Called back by the heal animation; it schedules the next heal from the current fixed
            // time.
            nextAttack = Time.fixedTime + unit.HealingSpeed;
        }

        public void HealFriend()
        {
            // Ignores callbacks that arrive after the task ended or when there is no ally unit.
            if(friendUnit==null || ended)
            {
                return;
            }    
            friendUnit.UnitHealer(healAmount, HealingDistance, unit);
            unit.particle1.Play();
            unit.particle2.Play();
        }

        public override void End()
        {
            if (!ended)
            {
                ended = true;
            }
        }

        /// <summary>
        /// Turns the body toward a point by at most MaxAngleSpeed degrees per call. Atan2(dx, dz)
        /// measures yaw from +Z toward +X, so a target along +X needs 90 degrees, reached over 9
        /// calls at a cap of 10.
        /// </summary>
        private void Rotate(Vector3 rotateTo)
        {
            float offsetZ = rotateTo.z - unit.Body.position.z;
            float rotY = Mathf.Atan2(rotateTo.x - unit.Body.position.x, offsetZ) * Mathf.Rad2Deg;
            float angle = rotY - unit.Angle;

            angle = ExtensionMethods.CorrectRotation(angle);
            if (angle > unit.MaxAngleSpeed) angle = unit.MaxAngleSpeed;
            if (angle < -unit.MaxAngleSpeed) angle = -unit.MaxAngleSpeed;
            unit.Angle += angle;
            unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);
        }
    }

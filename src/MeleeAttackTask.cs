/*
 * Makes a unit chase and strike an enemy unit in melee. Run is called repeatedly to measure
 * edge-to-edge distance and chooses between repathing, attacking in place, or letting the MoveTask
 * sub-task close in. Each swing sets nextAttack to infinity; NextAttack then restores a cooldown
 * and DamageEnemy applies the hit, as animation callbacks or, for units with fogOfWardisabled,
 * through the timer checks in Run. Units with checkForTarget may switch targets after an anti-kite
 * countdown, or head back to returnPosition when the fight drifts out of perception. On End, a
 * dead edible enemy may become a meat-gathering task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using UnityEngine;

public class MeleeAttackTask : AttackTask
{
    public int distance;
    public MoveTask subTask;
    public Transform enemy;
    public Unit enemyUnit;
    public Vector3 Target = Vector3.zero;
    public Vector3 lastTargetLocation = Vector3.zero;
    bool checkForTarget;
    /// <summary>
    /// Slack for the distance bands: once nearTheTarget is set, attacking continues up to
    /// AttackDistance + 2.25, and beyond AttackDistance + 4.5 the repath branch takes over.
    /// </summary>
    private float hackDistance = 2.25f;
    private float hackDistanceD = 4.5f;
    private bool nearTheTarget;
    public Vector3 returnPosition = Vector3.zero;
    float nextPathFinding;
    float nextAttack;
    bool returnBack;

    //antikite
    float antiKiteTimer = 2f;
    /// <summary>
    /// Set when the anti-kite countdown begins and cleared whenever the timer is reset to 2.
    /// </summary>
    bool antiKiteTimerRunning;
    Unit newEnemy;

    /// <summary>
    /// While isAttacking is set, target switching, repathing and closing in are all skipped.
    /// </summary>
    bool isAttacking;
    bool animationPlaying;

    public Vector3 leaderEndTarget = Vector3.zero;
    public bool followLeader;
    public bool addLeaderPath;
    /// <summary>
    /// Shared by tasks created with the same details object, so one unit can act as leader for the
    /// rest.
    /// </summary>
    public TaskPathfindingDetails taskPathfindingDetails;
    public bool isLeader;
    public List<PathPoint> tempPath = new List<PathPoint>();

    public MeleeAttackTask(Unit unit) : base(unit)
    {
    }

    public MeleeAttackTask(Unit unit, Transform enemy) : base(unit)
    {
        this.enemy = enemy;
        this.enemyUnit = enemy.GetComponent<Unit>();
    }

    public MeleeAttackTask(Unit unit, Transform enemy, bool CheckForTarget) : base(unit)
    {
        this.enemy = enemy;
        this.enemyUnit = enemy.GetComponent<Unit>();
        this.checkForTarget = CheckForTarget;

        // Return point for target-checking tasks: the attack-move destination when attack-move is
        // on, otherwise where the unit stands now.
        if (unit.attackMoveOn)
            returnPosition = unit.attackMovePos;
        else
            returnPosition = unit.Position;
    }

    public MeleeAttackTask(Unit unit, Transform enemy, bool CheckForTarget, TaskPathfindingDetails taskDetails) : base(unit)
    {
        this.enemy = enemy;
        this.enemyUnit = enemy.GetComponent<Unit>();
        this.checkForTarget = CheckForTarget;

        this.returnPosition = unit.attackMoveOn ? unit.attackMovePos : unit.Position;
        this.taskPathfindingDetails = taskDetails;
    }

    public override void Start()
    {
        if (taskPathfindingDetails != null)
        {
            // The first living unit to start with these details claims leadership and records its
            // body position; any later task sharing them, or one whose unit is dead, becomes a
            // follower.
            if (taskPathfindingDetails.leader == null && unit.Life > 0)
            {
                taskPathfindingDetails.leader = unit;
                isLeader = true;
                taskPathfindingDetails.leaderStartPosition = unit.Body.position;
            }
            else
            {
                followLeader = true;
            }
        }

        started = true;
        if (enemy != null)
        {
            subTask = new MoveTask(unit, enemy.position, checkForTarget, taskPathfindingDetails);
            lastTargetLocation = enemy.position;
            // Records the enemy's group as the one this unit is fighting.
            unit.InBattleWith = enemyUnit.Group;
        }
        else
        {
            End();
        }
    }

    public override void Run()
    {
        //if unitSkills and the beamcaster is being fired, skip the rest of the MeleeAttackTask
        if (unit.GetComponent<BossSkills>() != null && unit.GetComponent<BossSkills>().usingSkill || unit.GetComponent<UnitSkills>() != null && unit.GetComponent<UnitSkills>().usingSkill)
            return;

        if (!started) Start();

        if (enemy != null && !returnBack)
        {
            if (subTask != null) subTask.Run();

            float enemySize = enemyUnit.UnitSize / 2f;
            float unitSize = unit.UnitSize / 2f;

            // Edge-to-edge distance: centre distance minus both half sizes, so larger units engage
            // from farther away.
            float distance = Vector3.Distance(enemy.position, unit.Position) - enemySize - unitSize;
            float attackDistance = unit.AttackDistance;

            // Releases the swing lock only after the enemy is beyond AttackDistance + 2.25 and
            // NextAttack has cleared animationPlaying.
            if (isAttacking && distance > attackDistance + hackDistance && !animationPlaying)
            {
                isAttacking = false;
            }

            if (enemyUnit.killable == false)
            {
                returnBack = true;
            }

            // Only units other than player 0 that check for targets, are not taunted and are not
            // mid-swing run the anti-kite and disengage checks.
            if (checkForTarget && unit.Player != 0 && !unit.taunted && !isAttacking)
            {
                if (GetTargetsInRange(unit.PerceptionDistance).Count > 1)
                {
                    if (antiKiteTimer >= 2f && !antiKiteTimerRunning)
                    {
                        antiKiteTimerRunning = true;
                    }

                    // Decreases by Time.deltaTime on each Run, so the switch comes about 2 seconds
                    // after a second target enters perception.
                    if (antiKiteTimerRunning) antiKiteTimer -= 1f * Time.deltaTime;

                    if (antiKiteTimer <= 0f && antiKiteTimerRunning)
                    {
                        // Among valid targets, units that are themselves running an AttackTask are
                        // preferred, with the nearest one winning.
                        float distanceOfNewTarget = float.MaxValue;
                        foreach (Unit u in GetTargetsInRange(unit.PerceptionDistance))
                        {
                            if (u == null) continue;
                            float d = Vector3.Distance(u.transform.position, unit.Position);
                            if (u.Life > 0 && u.neutral == false && u.killable == true && d < unit.PerceptionDistance && d < distanceOfNewTarget)
                            {
                                if (u.CurrentTask is AttackTask)
                                {
                                    newEnemy = u;
                                    distanceOfNewTarget = d;
                                }
                                else if (u.CurrentTask is AttackTask == false && newEnemy == null || newEnemy.CurrentTask is AttackTask == false)
                                {
                                    newEnemy = u;
                                }
                            }
                        }

                        antiKiteTimer = 2f;
                        antiKiteTimerRunning = false;

                        if (newEnemy != null && unit.CanDoTask(UnitTasks.Attack))
                        {
                            // Queues a fresh task on the new enemy and asks the group to attack
                            // that enemy's group as well.
                            unit.AddTask(new MeleeAttackTask(unit, newEnemy.transform, true), true);
                            unit.Group.AddAttackTaskIfPossible(newEnemy.Group);
                        }
                    }
                }
                else
                {
                    antiKiteTimer = 2f;
                    antiKiteTimerRunning = false;
                }

                // Gives up and heads back once the enemy is farther than the larger of the two
                // perception distances.
                if (distance > ((unit.PerceptionDistance > enemyUnit.PerceptionDistance) ? unit.PerceptionDistance : enemyUnit.PerceptionDistance))
                {
                    returnBack = true;
                    return;
                }
            }

            if (distance > attackDistance + hackDistanceD && nextPathFinding < Time.fixedTime && !isAttacking)
            {
                // From here on, distance holds the path's node count, or -1 while a path is being
                // computed, for the repath test below.
                if (subTask != null && !unit.pathfindingAgent.findingPath) distance = subTask.path.Count;
                else if (subTask != null) distance = -1;
                // Repaths when the sub-task is frozen, the path is empty, or the enemy has moved
                // from lastTargetLocation by more than the squared threshold n * Size.x * (n *
                // Size.z / 3) for n path nodes. Example: n = 4 with node sizes of 1 gives 5.33, so
                // a move of about 2.3 units triggers a new MoveTask.
                if (subTask.frozen || distance == 0 || (Vector3.SqrMagnitude(enemy.position - lastTargetLocation) > (distance * AStarMapGenerator.Instance.Size.x * ((distance * AStarMapGenerator.Instance.Size.z) / 3f)) && distance > 0))
                {
                    subTask = new MoveTask(unit, enemy.position);
                    lastTargetLocation = enemy.position;
                }

                // Limits this branch to once per second.
                nextPathFinding = Time.fixedTime + 1f;
                unit.movingToTarget = false;
                nearTheTarget = false;
                nextAttack = 0f;
            }
            else if ((!nearTheTarget && distance <= attackDistance) || (nearTheTarget && distance <= attackDistance + hackDistance))
            {
                subTask.frozen = true;
                nearTheTarget = true;

                // For units with fogOfWardisabled, these timers drive the damage and the end of
                // the swing; DamageEnemy and NextAttack clear the flags, so each fires once per
                // swing.
                if (fogOfWarDamage && Time.fixedTime > timer)
                {
                    DamageEnemy();
                }
                else if (fogOfWarEnd && Time.fixedTime > endTimer)
                {
                    NextAttack();
                }

                if (Time.fixedTime > nextAttack)
                {
                    if (enemyUnit.Life <= 0)
                    {
                        enemy = null;
                        return;
                    }
                    // Infinity blocks new swings until NextAttack sets the real cooldown.
                    nextAttack = float.PositiveInfinity;

                    if (unit.fogOfWardisabled)
                    {
                        AnimationClass att = unit.animationHandler.Animations.Find(m => m.type == AnimationTypes.Attack);
                        if (att != null)
                        {

                            HAnimationClip hAnimClip = att.animations[UnityEngine.Random.Range(0, att.animations.Count)];
                            // Damage lands at animationTime percent of the clip, with 0 or less
                            // counting as 100, and the swing ends at the clip's full length.
                            // Example: a 1.2 s clip with animationTime 50 hits at 0.6 s and ends
                            // at 1.2 s.
                            timer = Time.fixedTime + hAnimClip.clip.length * (((hAnimClip.animationTime <= 0) ? 100 : hAnimClip.animationTime) / 100f);
                            endTimer = Time.fixedTime + hAnimClip.clip.length;
                        }
                        else
                        {
                            // Without an Attack animation, fixed delays of 1 and 2 seconds are
                            // used.
                            timer = Time.fixedTime + 1f;
                            endTimer = Time.fixedTime + 2f;
                        }

                        fogOfWarDamage = true;
                        fogOfWarEnd = true;
                    }

                    unit.animationHandler.PlayAnimation(AnimationTypes.Attack, AnimationStates.Once, NextAttack, DamageEnemy, false);
                    animationPlaying = true;

                    isAttacking = true;
                    // Each swing restarts the anti-kite countdown.
                    antiKiteTimer = 2f;

                    // Sound plays unless a cutscene is running with unit muting on, and never for
                    // fogOfWardisabled units or while the AudioSource is busy.
                    if (GameData.CutSceneIsPlaying() == false || AudioDatabase.Instance.muteUnitsOnCutscenes == false)
                    {
                        if (unit.GetComponent<AudioSource>() != null && unit.GetComponent<AudioSource>().isPlaying == false && unit.fogOfWardisabled == false)
                        {
                            AudioSource auS = unit.GetComponent<AudioSource>();

                            // Legionnaires, Hunters and units other than player 0 are gated by
                            // their own shared timer in AudioDatabase and bump a matching counter;
                            // other player 0 units play with no timer check.
                            if (unit.UnitType == UnitTypes.Legionnaire && AudioDatabase.Instance.legoTimer < Time.time)
                            {
                                AudioDatabase.Instance.PlayAudio(ref auS, ADBaseListType.Unit, (int)ADUnitTaskType.Attack, (int)unit.UnitType);
                                AudioDatabase.Instance.legoAttackCount++;
                            }
                            else if (unit.UnitType == UnitTypes.Hunter && AudioDatabase.Instance.hunterTimer < Time.time)
                            {
                                AudioDatabase.Instance.PlayAudio(ref auS, ADBaseListType.Unit, (int)ADUnitTaskType.Attack, (int)unit.UnitType);
                                AudioDatabase.Instance.hunterAttackCount++;
                            }
                            else if (unit.Player != 0 && AudioDatabase.Instance.enemyTimer < Time.time)
                            {
                                AudioDatabase.Instance.PlayAudio(ref auS, ADBaseListType.Unit, (int)ADUnitTaskType.Attack, (int)unit.UnitType);
                                AudioDatabase.Instance.enemyAttackCount++;
                            }
                            else if (unit.UnitType != UnitTypes.Legionnaire && unit.UnitType != UnitTypes.Hunter && unit.Player == 0)
                                AudioDatabase.Instance.PlayAudio(ref auS, ADBaseListType.Unit, (int)ADUnitTaskType.Attack, (int)unit.UnitType);
                        }
                    }
                }

                if (enemy != null)
                {
                    Rotate(enemy.position);
                }
            }
            else if ((!nearTheTarget && distance > attackDistance && distance <= attackDistance + hackDistance) || (distance > attackDistance + hackDistance && distance <= attackDistance + hackDistanceD))
            {
                if (!isAttacking)
                {
                    unit.movingToTarget = true;
                    Target = enemy.position;
                    subTask.EndTarget = Target;
                    subTask.Target = Target;
                    subTask.frozen = false;
                    // The first swing after closing in waits AttackSpeed.
                    nextAttack = Time.fixedTime + unit.AttackSpeed;
                }
            }
        }
        else
        {
            // Queues a move back to returnPosition when disengaging, or when the enemy is gone and
            // target checking finds nothing else in range.
            if (unit.CanDoTask(UnitTasks.Move))
            {
                if ((returnBack || (enemy == null && checkForTarget && GetTargetsInRange(unit.PerceptionDistance).Count == 0)))
                {
                    unit.AddTask(new MoveTask(unit, returnPosition, true), true);
                }
            }

            // Also queues a return move whenever checkForTarget is set and no targets remain in
            // range.
            if (unit.CanDoTask(UnitTasks.Move) && GetTargetsInRange(unit.PerceptionDistance).Count == 0 && checkForTarget == true)
                unit.AddTask(new MoveTask(unit, returnPosition, true), true);

            End();
        }
    }

    /// <summary>
    /// Pending flags for the timer-driven swing used when fogOfWardisabled is set; timer is when
    /// damage lands and endTimer is when the swing ends.
    /// </summary>
    public bool fogOfWarDamage = false;
    public bool fogOfWarEnd = false;
    public float timer = 0;
    public float endTimer = 0;

    public void NextAttack()
    {
        fogOfWarEnd = false;
        unit.animationHandler.PlayAnimation(AnimationTypes.BattleIdle, AnimationStates.LoopRandom);
        // The cooldown runs from the swing's end; clearing animationPlaying lets isAttacking drop
        // once the enemy moves out of range.
        nextAttack = Time.fixedTime + unit.AttackSpeed;
        animationPlaying = false;
    }

    public void DamageEnemy()
    {
        if (enemyUnit == null || ended)
            return;

        fogOfWarDamage = false;

        // Hitting a non-neutral enemy keeps the unit in battle for 6 more seconds.
        if (enemyUnit.neutral == false)
            unit.InBattleEndTime = Time.fixedTime + 6f;

        //crit
        float damage;
        // Example with Damage 10: a roll below critChance gives 20, and being maimed then cuts it
        // to 14.
        if (UnityEngine.Random.Range(0f, 100f) < unit.critChance)
            damage = 2 * unit.Damage;
        else
            damage = unit.Damage;
        if (unit.maimed) damage *= .7f;

        // A Crab_Boss or Scorpion on its second attack animation, with a Cleave child, cleaves
        // instead of hitting the target directly; MeleeCleave uses half of unit.Damage and ignores
        // crit and maim.
        if (unit.UnitType == UnitTypes.Crab_Boss && unit.transform.GetComponentInChildren<Cleave>() != null && unit.animationHandler.currAnim == "cb_attack02")
        {
            unit.transform.GetComponentInChildren<Cleave>().InitiateCleave();
            MeleeCleave();
        }
        else if (unit.UnitType == UnitTypes.Scorpion && unit.transform.GetComponentInChildren<Cleave>() != null && unit.animationHandler.currAnim == "attack02")
        {
            unit.transform.GetComponentInChildren<Cleave>().InitiateCleave();
            MeleeCleave();
        }
        else if (unit.UnitType == UnitTypes.Avatar && unit.animationHandler.currAnim == "attack01")
        {
            // Avatar's first attack animation hits for 2.5 times the rolled damage.
            enemyUnit.TakeDamage(damage * 2.5f, unit, true);
        }
        else if (unit.UnitType == UnitTypes.Wasp)
        {
            enemyUnit.TakeDamage(damage, unit, true);
            bool pEffect = false;
            // Wasps refresh the duration of an effect they already placed on the target and add a
            // stack, up to 5; if none is found, a new poison effect is created from the UnitEffect
            // prefab.
            foreach (UnitEffects e in enemyUnit.effects)
            {
                if (e.sourceUnit == unit)
                {
                    e.durationRemaining = e.durationMax;
                    if (e.stacks < 5)
                    {
                        e.stacks++;
                    }
                    pEffect = true;
                    break;
                }
            }
            if (!pEffect)
            {
                (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UnitEffect")) as GameObject).GetComponent<UnitEffects>().Initialize(EffectType.poison, 10f, 2f, unit, enemyUnit);
            }
        }
        else
        {
            // Other units deal damage only when their base Damage is positive.
            if (unit.Damage > 0)
            {
                enemyUnit.TakeDamage(damage, unit, true);
            }
        }
    }

    public override void End()
    {
        if (!ended)
        {
            ended = true;
            // Runs only on the first End call.
            TryToGatherMeat();
        }
    }

    public void TryToGatherMeat()
    {
        // Turns a dead, edible enemy on the Targetable or Unit layer into a meat-gathering task,
        // unless the unit is already gathering or cannot gather meat.
        if (!(unit.CurrentTask is ResourceGatherTask) && enemyUnit.Edible && enemyUnit.Life <= 0)
        {
            if (enemyUnit.gameObject.layer == LayerMask.NameToLayer("Targetable") || enemyUnit.gameObject.layer == LayerMask.NameToLayer("Unit"))
            {
                if (unit.CanDoTask(UnitTasks.GatherMeat))
                    unit.AddTask(new ResourceGatherTask(unit, enemyUnit.transform, UnitSelection.Instance.pileOfMeat, true), true);
            }
        }
    }

    void Rotate(Vector3 rotateTo)
    {
        float offsetZ = rotateTo.z - unit.Body.position.z;
        // The heading comes from Atan2 of the x and z offsets, converted to degrees at 57.29578
        // per radian and made relative to Angle, then clamped to plus or minus MaxAngleSpeed per
        // call.
        float angle = Mathf.Atan2(rotateTo.x - unit.Body.position.x, offsetZ) * 57.29578f - unit.Angle;

        angle = angle.CorrectRotation();

        if (angle > unit.MaxAngleSpeed)
            angle = unit.MaxAngleSpeed;
        if (angle < -unit.MaxAngleSpeed)
            angle = -unit.MaxAngleSpeed;

        unit.Angle += angle;
        unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);
    }

    List<Unit> GetTargetsInRange(float maxDistance)
    {
        // Returns an empty list when the unit already has an enemy; otherwise it gathers living,
        // non-neutral, killable units of other factions strictly within maxDistance.
        List<Unit> units = new List<Unit>();

        foreach (var item in GameData.players)
        {
            if (unit.enemy != null)
                break;

            if (item.faction != unit.faction)
            {
                foreach (var e in GameData.players[item.index].GetUnits())
                {
                    if (e == null || e == unit || e.faction == unit.faction)
                        continue;

                    float distance = Vector3.Distance(e.transform.position, unit.Position);

                    if (e.Life > 0 && e.neutral == false && e.killable == true && distance < maxDistance)
                        units.Add(e);
                }
            }
        }

        return units;
    }

    List<Building> GetTurretsInRange(float maxDistance)
    {
        // Collects living buildings of other factions that can do RangedAttack within maxDistance,
        // and likewise returns an empty list when the unit already has an enemy.
        List<Building> units = new List<Building>();

        foreach (var item in GameData.players)
        {
            if (unit.enemy != null)
                break;

            if (item.faction != unit.faction)
            {
                foreach (var e in GameData.players[item.index].GetBuildings())
                {
                    if (e == null || e.faction == unit.faction)
                        continue;

                    float distance = Vector3.Distance(e.transform.position, unit.Position);

                    if (e.Life > 0 && e.CanDoTask(BuildingTasks.RangedAttack) && distance < maxDistance)
                        units.Add(e);
                }
            }
        }

        return units;
    }

    public void MeleeCleave()
    {
        // Hits every player 0 unit within 12 of the attacker and within 9 of the current enemy for
        // half of unit.Damage.
        foreach (Unit u in GameData.players[0].GetUnits())
        {
            if (Vector3.Distance(u.Position, unit.Position) <= 12f && Vector3.Distance(u.Position, enemyUnit.Position) <= 9f)
            {
                u.TakeDamage(unit.Damage / 2f, unit, true);
            }
        }
    }
}

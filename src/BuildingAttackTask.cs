/*
 * Drives a unit to attack an enemy building. Start picks the WALKABLEIMPORTANT cell of the
 * building's grid that is nearest the unit and turns it into a ground-level target point. Run,
 * called repeatedly, compares the unit's distance to that point with its attack ranges, then lets
 * the MoveTask sub-task steer, freezes it and starts an attack animation, or resets the path
 * timer. The animation handler receives NextAttack plus DamageEnemy or FireAProjectile as
 * callbacks, and nextAttack is held at infinity so no second swing starts before NextAttack sets a
 * cooldown. The task ends once the enemy reference is null or the building's life reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingAttackTask : AttackTask
{
    public int distance;
    public MoveTask subTask;
    public Transform enemy;
    public Building enemyBuilding;
    public Vector3 Target = Vector3.zero;
    public Vector3 lastTargetLocation = Vector3.zero;
    bool checkForTarget;
    /// <summary>
    /// Slack for the melee distance bands: once nearTheTarget is set the unit keeps attacking up to
    /// AttackDistance + 2.25, and beyond AttackDistance + 4.5 the path-timer branch takes over.
    /// </summary>
    private float hackDistance = 2.25f;
    private float hackDistanceD = 4.5f;
    private bool nearTheTarget;
    public Vector3 enemyPosition = Vector3.zero;
    public Vector3 returnPosition = Vector3.zero;
    float nextPathFinding;
    float nextAttack;
    bool returnBack;
    bool melee = true;

    public BuildingAttackTask(Unit unit) : base(unit)
    {
    }

    public BuildingAttackTask(Unit unit, Transform enemy) : base(unit)
    {
        this.enemy = enemy;
        this.enemyBuilding = enemy.GetComponent<Building>();
    }

    public override void Start()
    {
        started = true;
        // Any unit able to do RangedAttack fights from range; the rest fight in melee.
        melee = !unit.CanDoTask(UnitTasks.RangedAttack);

        if (enemy != null)
        {
            Vector3 pos = Vector3.zero;
            float dist = 0;
            // Finds the nearest WALKABLEIMPORTANT cell by squared distance, with Vector3.zero
            // standing for "none chosen yet"; if no such cell exists, pos stays at zero and the
            // node lookup below uses the origin.
            for (int i = 0; i < enemyBuilding.buildingGrid.walkable.Count; i++)
            {
                if (enemyBuilding.buildingGrid.walkable[i] == BuildingGridTypes.WALKABLEIMPORTANT)
                {
                    Vector3 temp = enemyBuilding.buildingGrid.GetWalkablePosition(i);
                    float distPos = Vector3.SqrMagnitude(unit.transform.position - temp);

                    if (pos == Vector3.zero || distPos < dist)
                    {
                        pos = temp;
                        dist = Vector3.SqrMagnitude(unit.transform.position - pos);
                    }
                }
            }

            // Snaps the chosen cell to its A* node's land position and lowers it by half the node
            // height, giving the point the MoveTask heads for and Run measures from.
            enemyPosition = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(pos)].landPosition;
            enemyPosition.y -= AStarMapGenerator.Instance.Size.y / 2f;

            subTask = new MoveTask(unit, enemyPosition);
            lastTargetLocation = enemyPosition;
        }
        else
        {
            End();
        }
    }

    public override void Run()
    {
        if (!started) Start();

        if (enemy != null && !returnBack && enemyBuilding.Life > 0)
        {
            if (subTask != null) subTask.Run();

            // Distance is measured to the chosen cell, not the building centre, less half the
            // unit's size.
            float unitHalfSize = unit.UnitSize / 2f;
            float distance = Vector3.Distance(enemyPosition, unit.Position) - unitHalfSize;
            float attackDistance = unit.AttackDistance;

            // Units other than player 0 turn on nearby enemy units unless the building is running
            // a BuildingsAttackTask; the first unit found gets a ranged or melee task with target
            // checking.
            if (!(enemyBuilding.CurrentTask is BuildingsAttackTask) && unit.Player != 0 && GetTargetsInRange(unit.PerceptionDistance).Count > 0)
            {
                List<Unit> enemies = GetTargetsInRange(unit.PerceptionDistance);

                if (unit.CanDoTask(UnitTasks.RangedAttack))
                    unit.AddTask(new RangedAttackTask(unit, enemies[0].transform, true), true);
                else if (unit.CanDoTask(UnitTasks.Attack))
                    unit.AddTask(new MeleeAttackTask(unit, enemies[0].transform, true), true);
            }

            // Melee example with AttackDistance 3: beyond 7.5 this branch runs at most once per
            // second and clears nearTheTarget. At 3 or less the attack branch starts and then
            // holds up to 5.25, and between those distances the unit closes in.
            if ((melee && distance > attackDistance + hackDistanceD && nextPathFinding < Time.fixedTime) || (!melee && distance > unit.RangedAttackDistance && nextPathFinding < Time.fixedTime))
            {
                if (subTask != null && !unit.pathfindingAgent.findingPath) distance = subTask.path.Count;
                else if (subTask != null) distance = -1;

                nextPathFinding = Time.fixedTime + 1f;
                unit.movingToTarget = false;
                nearTheTarget = false;
                nextAttack = 0f;
            }
            else if ((melee && ((!nearTheTarget && distance <= attackDistance) || (nearTheTarget && distance <= attackDistance + hackDistance))) || (!melee && distance <= unit.RangedAttackDistance))
            {
                // Freezes the move sub-task so the unit holds its position while attacking.
                subTask.frozen = true;
                nearTheTarget = true;

                if (Time.fixedTime > nextAttack)
                {
                    if (enemyBuilding.Life <= 0)
                    {
                        enemy = null;
                        return;
                    }
                    // Infinity blocks new swings until NextAttack, passed to the animation handler
                    // below, sets the real cooldown.
                    nextAttack = float.PositiveInfinity;

                    if (melee) unit.animationHandler.PlayAnimation(AnimationTypes.Attack, AnimationStates.Once, NextAttack, DamageEnemy, false);
                    else unit.animationHandler.PlayAnimation(AnimationTypes.Attack, AnimationStates.Once, NextAttack, FireAProjectile, false);

                    if (unit.GetComponent<AudioSource>() != null && unit.GetComponent<AudioSource>().isPlaying == false)
                    {
                        // Workers and Turtles always voice the attack; other units do so on a
                        // GetRandomChance(50) roll, and only while their AudioSource is idle.
                        if (unit.GetRandomChance(50) || unit.UnitType == UnitTypes.Worker || unit.UnitType == UnitTypes.Turtle)
                        {
                            unit.GetComponent<AudioSource>().clip = unit.GetRandomClip(unit.unitAttack, unit.GetComponent<AudioSource>().clip);
                            unit.GetComponent<AudioSource>().volume = .5f;
                            unit.GetComponent<AudioSource>().Play();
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
                unit.movingToTarget = true;
                Target = enemyPosition;
                subTask.EndTarget = Target;
                subTask.Target = Target;
                subTask.frozen = false;
                // The first swing after closing in waits AttackSpeed.
                nextAttack = Time.fixedTime + unit.AttackSpeed;
            }
        }
        else
        {
            if (unit.CanDoTask(UnitTasks.Move) && returnBack)
                unit.AddTask(new MoveTask(unit, returnPosition, true), true);
            End();
        }
    }

    public void NextAttack()
    {
        unit.animationHandler.PlayAnimation(AnimationTypes.BattleIdle, AnimationStates.LoopRandom);

        // The cooldown counts from the animation's end, using AttackSpeed or RangedAttackSpeed to
        // match the attack type.
        if (melee) nextAttack = Time.fixedTime + unit.AttackSpeed;
        else nextAttack = Time.fixedTime + unit.RangedAttackSpeed;
    }

    void FireAProjectile()
    {
        if (enemy == null || unit == null || unit.goProjectile == null)
            return;

        Vector3 spawnPos = unit.ProjectileDefaultPosition.position;

        // The projectile is created inactive, so all its fields, including the adjusted speed, are
        // set before it becomes active.
        GameObject g = Object.Instantiate(unit.goProjectile, spawnPos, unit.ProjectileDefaultPosition.rotation);
        ProjectileScript p = g.GetComponent<ProjectileScript>();
        g.SetActive(false);

        p.unit = unit;
        p.building = true;
        p.enemy = enemy;
        p.targetHit = false;
        p.angle = unit.Angle;
        p.position = unit.ProjectileDefaultPosition.position;
        p.transform.position = p.position;
        p.damage = unit.Damage;

        //distance of projectile
        float length = unit.animationHandler.CurrentAnimationLength + unit.RangedAttackSpeed;
        // d compares travel time at base speed with the attack cycle length, and speed is scaled
        // by d only when d exceeds 1. Example: distance 20, speed 2, fixedDeltaTime 0.02 and
        // length 0.1 give d = 10 * 0.02 / 0.1 = 2, so speed becomes 4.
        float d = (Vector3.Distance(enemy.position, unit.Position) / p.speed) * Time.fixedDeltaTime / length;

        p.speed = d > 1 ? p.speed * d : p.speed;
        p.gameObject.SetActive(true);
    }

    public void DamageEnemy()
    {
        if (enemyBuilding == null || ended) return;

        //boss damage ~ 150
        if (unit.boss)
        {
            // Bosses deal this fixed amount and skip unit.Damage entirely.
            enemyBuilding.TakeDamage(150f, unit, true);
            return;
        }

        enemyBuilding.TakeDamage(unit.Damage, unit, true);
    }

    public override void End()
    {
        // Only sets the flag; DamageEnemy checks it, so callbacks that arrive later do nothing.
        if (!ended)
        {
            ended = true;
        }
    }

    void Rotate(Vector3 rotateTo)
    {
        float dz = rotateTo.z - unit.Body.position.z;
        // Atan2 of the x and z offsets gives the heading in radians, which is converted to degrees
        // and made relative to Angle, then clamped to MaxAngleSpeed per call. Example: Angle 0 and
        // equal x and z offsets give 45, cut to 10 if MaxAngleSpeed is 10.
        float angle = Mathf.Atan2(rotateTo.x - unit.Body.position.x, dz) * 57.29578f - unit.Angle;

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
}

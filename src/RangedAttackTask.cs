/*
 * Drives a unit's ranged attack on one enemy and is advanced once per tick through Run. Run starts
 * itself lazily and walks the unit toward the enemy with a MoveTask subtask until the edge-to-edge
 * gap is within RangedAttackDistance. It then plays an attack animation whose callbacks fire a
 * projectile and schedule the next attack through NextAttack. For non-zero players with
 * checkForTarget set, an anti-kite countdown retargets to a nearby enemy, and the task walks back
 * to returnPosition when its enemy is lost or unkillable. With fogOfWardisabled set, timers
 * checked in Run also trigger the damage and end steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class RangedAttackTask : AttackTask
{
	public Vector3 Target = Vector3.zero;
	public MoveTask subTask;
	public Vector3 lastTargetLocation = Vector3.zero;
	public Transform enemy;
	public Unit enemyUnit;
	/// <summary>
	/// fixedTime before which the path to the enemy is not re-evaluated; Run pushes it one second
	/// ahead after each check.
	/// </summary>
	float nextPathFinding = 0;
	/// <summary>
	/// Zero means an attack may start. It holds PositiveInfinity while an attack is in progress,
	/// until NextAttack sets the real cooldown.
	/// </summary>
	float nextAttackTime;
	bool returnBack = false;
	private bool canAttack = true;
	/// <summary>
	/// Seconds left on the anti-kite countdown. Starting at 10, the first retarget check comes
	/// about 10 seconds in; later resets set it to 2.
	/// </summary>
	float antiKiteTimer = 10;
	bool checkForTarget;
	public Vector3 returnPosition = Vector3.zero;
	bool startingToAttack = false;
	bool isAttacking = false;
	bool animationPlaying;
	bool antiKiteTimerRunning = false;
	private Unit newEnemy = null;
	/// <summary>
	/// fixedTime at which the fog-mode damage step fires; endTimer below is when the fog-mode
	/// attack ends and NextAttack runs.
	/// </summary>
	public float timer = 0f;
	public float endTimer = 0f;
	public bool fogOfWarDamage;
	public bool fogOfWarEnd;

	public RangedAttackTask(Unit unit) : base(unit)
	{
    }
	public RangedAttackTask(Unit unit, Transform enemy) : base(unit)
	{
		this.enemy = enemy;
		this.enemyUnit = enemy.GetComponent<Unit>();
    }
	public RangedAttackTask(Unit unit, Transform enemy, bool CheckForTarget) : base(unit)
	{
		this.enemy = enemy;
		this.enemyUnit = enemy.GetComponent<Unit>();
		this.checkForTarget = CheckForTarget;
		// Return point is the attack-move destination while attack-move is on, otherwise where the
		// unit stands now.
		returnPosition = unit.attackMoveOn ? unit.attackMovePos : unit.Position;
    }

	public override void Start()
	{
		started = true;
		// Uses the enemy and enemyUnit set by the constructor; the first path targets the enemy's
		// position at start.
		subTask = new MoveTask(unit, enemy.position);
		lastTargetLocation = enemy.position;
		unit.InBattleWith = enemyUnit.Group;
	}
	
	public override void Run()
	{
		if(!started) Start();

		if(ended) return;
		// Run stays in this branch only while the enemy exists and no retreat was ordered.
		// Otherwise the else branch queues any return move and ends the task.
		if (enemy != null && !returnBack)
		{
			if (subTask != null)
			{
				subTask.Run();
			}

            // The gap is measured edge to edge: centres 10 apart with sizes 2 and 4 give 10 - 1 -
            // 2 = 7.
            float enemySize = enemyUnit.UnitSize / 2;
            float unitSize = unit.UnitSize / 2;
            float currentDistance = Vector3.Distance(enemy.position, unit.Position) 
                                    - enemySize - unitSize;

            // isAttacking drops only once the enemy is out of range and the animation has
            // finished, so the unit does not chase mid-attack.
            if (isAttacking && currentDistance > unit.RangedAttackDistance && !animationPlaying)
            {
                isAttacking = false;
            }

            if (!enemyUnit.killable)
            {
                returnBack = true;
            }
			if (checkForTarget && unit.Player != 0 && !unit.taunted)
			{
				// The countdown only runs while not attacking. It starts when the timer is at
				// least 2 and re-arms at 2 after each check.
				if (antiKiteTimer >= 2 && !antiKiteTimerRunning && !isAttacking)
				{
					antiKiteTimerRunning = true;
                }
                if (antiKiteTimerRunning && !isAttacking)
                {
					antiKiteTimer -= 1*Time.deltaTime;
                }
                if (antiKiteTimer <= 0 && antiKiteTimerRunning && !isAttacking)
                {
                    // Retargeting is considered only when more than one enemy is within perception
                    // range.
                    if (GetTargetsInRange(unit.PerceptionDistance).Count > 1)
					{
						float closestDistance = float.MaxValue;
						foreach (var target in GetTargetsInRange(unit.PerceptionDistance))
						{
							if(target == null) continue;
							var distance = Vector3.Distance(target.transform.position, unit.Position);
                            if (target.Life > 0 && !target.neutral && target.killable &&
                                distance < unit.PerceptionDistance && distance < closestDistance)
                            {
                                // A target running an AttackTask wins if it is the closest such so
                                // far. Other targets replace the pick only if none is chosen or
                                // the current pick is not attacking, and they leave
                                // closestDistance unchanged.
                                if (target.CurrentTask is AttackTask)
                                {
                                    newEnemy = target;
                                    closestDistance = distance;
                                }
                                else if (target.CurrentTask is MoveTask || newEnemy == null ||
                                         newEnemy.CurrentTask is AttackTask == false)
                                {
                                    newEnemy = target;
                                }
                            }
						}
						antiKiteTimer = 2;
						antiKiteTimerRunning = false;
						if (newEnemy != null && unit.CanDoTask(UnitTasks.Attack))
						{
							// Queues a new attack on the chosen target, has the group attack that
							// target's group, and stops this tick.
							unit.AddTask(new RangedAttackTask(unit, newEnemy.transform, true));
							unit.Group.AddAttackTaskIfPossible(newEnemy.Group);
						}
						return;
                    }
					else
					{
						antiKiteTimer = 2;
						antiKiteTimerRunning = false;
                    }
                }
                
				// Gives up when the gap exceeds the larger of the two perception distances and no
				// enemy is within this unit's perception range.
				if (currentDistance > (unit.PerceptionDistance > enemyUnit.PerceptionDistance ? 
					    unit.PerceptionDistance : enemyUnit.PerceptionDistance) 
				    && GetTargetsInRange(unit.PerceptionDistance).Count == 0)
				{
					returnBack = true;
                    return;
                }
			}
			if (currentDistance > unit.RangedAttackDistance && nextPathFinding < UnityEngine.Time.fixedTime && 
			    !isAttacking)
			{
				// currentDistance is reused from here on. It holds the number of path nodes left,
				// or -1 while the pathfinding agent is still searching.
				if (subTask != null && !unit.pathfindingAgent.findingPath)
				{
					currentDistance = subTask.path.Count;
				}else if (subTask != null)
				{
					currentDistance = -1;
				}
				// A new path is made when there is no subtask, the path is empty, or the enemy
				// moved past a threshold. With 3 nodes left and map Size x and z of 1, the
				// threshold is 3*1*3*1/3 = 3 squared units. While searching (-1), only a missing
				// subtask triggers a new path.
				if (subTask == null || currentDistance == 0
				||  Vector3.SqrMagnitude(enemy.position - lastTargetLocation) > 
				      ((currentDistance) * AStarMapGenerator.Instance.Size.x *
				       (currentDistance * AStarMapGenerator.Instance.Size.z)/3) && currentDistance > 0)
				{
					subTask = new MoveTask(unit, enemy.position);
					lastTargetLocation = enemy.position;
				}
				nextPathFinding = UnityEngine.Time.fixedTime + 1;

				// Resetting the cooldown lets an attack start as soon as range is reached.
				nextAttackTime = 0;
			}
			else if (currentDistance <= unit.RangedAttackDistance)
			{
				subTask = null;
				if (unit.UnitType == UnitTypes.Medic)
				{
					unit.ClearTasks();
                }
                // Fog-mode fallback: damage is dealt once timer passes, and the attack is closed
                // once endTimer passes.
                if (fogOfWarDamage && UnityEngine.Time.fixedTime > timer)
                {
                    fogOfWarDamage = false;
                    if (unit.UnitType != UnitTypes.Behemoth)
                        FireAProjectile();
                    else
                        DoBehemothAttack();
                }
                else if (fogOfWarEnd && UnityEngine.Time.fixedTime > endTimer)
                {
                    NextAttack();
                }
                if (nextAttackTime < UnityEngine.Time.fixedTime)
                {
                    // A dead enemy is dropped; on the next tick Run takes the else branch and ends
                    // the task.
                    if (enemy.GetComponent<Unit>().Life <= 0)
                    {
                        enemy = null;
                        return;
                    }
					// Blocks new attacks until NextAttack sets the cooldown from the animation's
					// end.
					nextAttackTime = float.PositiveInfinity;
					if (unit.fogOfWardisabled)
					{
						AnimationClass animation = unit.animationHandler.Animations.Find(m => m.type == AnimationTypes.Attack);
                        if (animation != null)
                        {
                            HAnimationClip _clip = animation.animations[Random.Range(0, animation.animations.Count)];
                            // The damage point is a percentage of the clip, with 0 or less treated
                            // as 100. A 2 s clip with animationTime 40 deals damage at 0.8 s and
                            // ends at 2 s.
                            timer = Time.fixedTime + _clip.clip.length * ((_clip.animationTime <= 0 ? 100 : _clip.animationTime) / 100);
                            endTimer = Time.fixedTime + _clip.clip.length;
                        }
						else
						{
							timer = Time.fixedTime + 1;
							endTimer = Time.fixedTime + 2;
						}
						fogOfWarDamage = true;
						fogOfWarEnd = true;
					}
					if (unit.UnitType != UnitTypes.Behemoth)
					{
						if (unit.UnitType == UnitTypes.Nestling)
						{
							// Nestlings attack using their BattleIdle animation; both branches
							// call FireAProjectile mid-animation and NextAttack at the end.
							unit.animationHandler.PlayAnimation(
								AnimationTypes.BattleIdle, AnimationStates.Once, NextAttack, FireAProjectile, false);
						}
						else
						{
							unit.animationHandler.PlayAnimation(
								AnimationTypes.Attack, AnimationStates.Once, NextAttack, FireAProjectile, false);

						}
					}
					else
					{
                        DoBehemothAttack();
                    }
					isAttacking = true;
					animationPlaying = true;
					antiKiteTimer = 2;
					AudioSource audioS = unit.GetComponent<AudioSource>();
					// Attack sounds play unless a cutscene is running with unit muting on, and
					// only when the source is idle. Legionnaires and hunters have their own shared
					// timers, and every branch is skipped when fogOfWardisabled is set.
					if (!GameData.CutSceneIsPlaying() || !AudioDatabase.Instance.muteUnitsOnCutscenes)
					{
						if (audioS != null && !audioS.isPlaying)
						{
							if (unit.UnitType == UnitTypes.Legionnaire && AudioDatabase.Instance.legoTimer < Time.time && !unit.fogOfWardisabled)
							{
								AudioDatabase.Instance.PlayAudio(ref audioS, ADBaseListType.Unit, (int)ADUnitTaskType.Attack, (int)unit.UnitType);
								AudioDatabase.Instance.legoAttackCount++;
							}
							else if (unit.UnitType == UnitTypes.Hunter && AudioDatabase.Instance.hunterTimer < Time.time && !unit.fogOfWardisabled)
							{
								AudioDatabase.Instance.PlayAudio(ref audioS, ADBaseListType.Unit, (int)ADUnitTaskType.Attack, (int)unit.UnitType);
								AudioDatabase.Instance.hunterAttackCount++;
							}
							else if (unit.Player != 0 && AudioDatabase.Instance.enemyTimer < Time.time && !unit.fogOfWardisabled)
							{
								AudioDatabase.Instance.PlayAudio(ref audioS, ADBaseListType.Unit, (int)ADUnitTaskType.Attack, (int)unit.UnitType);
								AudioDatabase.Instance.enemyAttackCount++;
							}
							else if (unit.UnitType == UnitTypes.Infestor && unit.Player == 0 && !unit.fogOfWardisabled)
							{
								AudioDatabase.Instance.PlayAudio(ref audioS, ADBaseListType.Unit, (int)ADUnitTaskType.Attack, 39);
							}
							else if (unit.UnitType != UnitTypes.Legionnaire && unit.UnitType != UnitTypes.Hunter && unit.Player == 0 && !unit.fogOfWardisabled)
							{
								AudioDatabase.Instance.PlayAudio(ref audioS, ADBaseListType.Unit, (int)ADUnitTaskType.Attack, (int)unit.UnitType);
							}
						}
					}
					canAttack = false;
				}
				if (enemy != null)
				{
					// Turns the unit toward the enemy every tick it is in range, limited per call
					// by Rotate.
					Rotate(enemy.position);
				}
			}
		}
		else
		{
			if (unit.CanDoTask(UnitTasks.Move))
			{
				if (returnBack || (enemy == null &&
				                   checkForTarget && GetTargetsInRange(unit.PerceptionDistance).Count == 0))
				{
					unit.AddTask(new MoveTask(unit, returnPosition, true));
				}
			}
			if (unit.CanDoTask(UnitTasks.Move) &&
			    GetTargetsInRange(unit.PerceptionDistance).Count == 0 && checkForTarget)
			{
				unit.AddTask(new MoveTask(unit, returnPosition, true));
			}
			// The task ends on this path whether or not a return move was queued.
			End();
		}
	}
	
	/// <summary>
	/// Starts the cooldown at once through NextAttack and switches to idle instead of an attack
	/// animation. It then empties up to two filled spawn points, each spawning specialProj with its
	/// own RangedAttackTask on the same enemy.
	/// </summary>
	private void DoBehemothAttack()
	{
		NextAttack();
		unit.animationHandler.PlayAnimation(
			AnimationTypes.Idle, AnimationStates.LoopRandom, false);
            foreach ( var spawn in unit.BehemothStatus.SpawnPoints.Where(t => t.Filled).Take(2).ToArray())
			{
					if (spawn.Filled)
					{
						spawn.Filled = false;
						var _s = UnityEngine.Object.Instantiate(unit.specialProj, spawn.transform.position, spawn.transform.rotation);
						var _u = _s.GetComponent<Unit>();
						_s.GetComponent<NestlingStatus>().OriginBehemoth = unit;
						_u.AddTask(new RangedAttackTask(_u, enemy, true));
					}
			}
    }
	/// <summary>
	/// End-of-animation callback: returns to battle idle, starts the RangedAttackSpeed cooldown,
	/// and clears animationPlaying and fogOfWarEnd so the fog-mode end timer does not call this
	/// again.
	/// </summary>
	public void NextAttack()
    {
		unit.animationHandler.PlayAnimation(
			AnimationTypes.BattleIdle, AnimationStates.LoopRandom, false);
			nextAttackTime = UnityEngine.Time.fixedTime + unit.RangedAttackSpeed;
        animationPlaying = false;
        fogOfWarEnd = false;
    }

	void FireAProjectile()
	{
		if(enemy == null || unit == null || unit.goProjectile == null) return;

		if (unit.UnitType == UnitTypes.Nestling)
		{
			unit.GetComponent<NestlingStatus>().FiredProjectile();
		}
		fogOfWarDamage = false;
		if (!enemyUnit.neutral)
		{
			// Keeps the unit marked in battle for 6 seconds after each shot at a non-neutral
			// enemy.
			unit.InBattleEndTime = Time.fixedTime + 6;
		}
		if(unit.UnitType == UnitTypes.Necromancer2)
		{
			// When the counter is found at 3, this call spawns specialProj instead of a normal
			// projectile and resets the counter. Otherwise the count goes up and a normal shot
			// follows.
			if (unit.necroCount == 3)
			{
				UnityEngine.Object.Instantiate(unit.specialProj, unit.secondProjPosition.position, Quaternion.identity);
				unit.necroCount = 0;
				return;
			}
			else
			{
				unit.necroCount++;
			}
		}
		if (unit.UnitType == UnitTypes.Necromancer || unit.UnitType == UnitTypes.Necromancer2)
		{

			if (unit.unitRangedAttack.Count > 0)
			{
				unit.GetComponent<AudioSource>().PlayOneShot(unit.unitRangedAttack[Random.Range(0,unit.unitRangedAttack.Count)]);
			}
		}

		Vector3 newPos = unit.ProjectileDefaultPosition.position;
		GameObject go = UnityEngine.Object.Instantiate(unit.goProjectile, newPos, unit.ProjectileDefaultPosition.rotation);
		ProjectileScript projScript = go.GetComponent<ProjectileScript> ();
		// The projectile stays inactive while its fields are set and is activated at the end.
		go.SetActive(false);
		projScript.unit = unit;
		projScript.enemy = enemy;
		projScript.targetHit = false;
		projScript.angle = unit.Angle;
		projScript.position = unit.ProjectileDefaultPosition.position;
		projScript.transform.position = projScript.position;
		float _dmg;
		// critChance is a percentage in 0–100. Damage 10 becomes 20 on a crit, and 14 if the unit
		// is also maimed (×0.7).
		if (UnityEngine.Random.Range(0f,100f) < unit.critChance)
		{
			_dmg = 2*unit.Damage;
		}
		else
		{
			_dmg = unit.Damage;
		}
		if (unit.maimed)
		{
			_dmg *= 0.7f;
		}
		projScript.damage = _dmg;
		float attackCycleTime = unit.animationHandler.CurrentAnimationLength + unit.RangedAttackSpeed;
		// Speeds the projectile up so it lands within one attack cycle. Distance 20, speed 1,
		// fixedDeltaTime 0.02 and a 0.2 s cycle give a ratio of 2, so speed doubles; ratios of 1
		// or below leave it unchanged.
		float calcMoveSpeed = Vector3.Distance(enemy.position, unit.Position) / projScript.speed * Time.fixedDeltaTime /
		                      attackCycleTime;
		projScript.speed = calcMoveSpeed > 1 ? 
			projScript.speed * calcMoveSpeed : 
			projScript.speed;

        projScript.gameObject.SetActive(true);
    }

	public override void End()
	{
		ended = true;
	}
		
	void Rotate(Vector3 rotateTo)
	{	
		float dz = (rotateTo.z - unit.Body.position.z);
	
		float newAngle;
		float angle = unit.Angle;
		float dx = (rotateTo.x - unit.Body.position.x);

		// The constant converts radians to degrees. Atan2(dx, dz) measures from +z, which matches
		// Unity's yaw.
		float targetAngle = Mathf.Atan2(dx, dz) * 57.295780181884766f;

		newAngle = targetAngle - angle;

		// Turns by at most MaxAngleSpeed degrees per call toward the target after CorrectRotation,
		// keeping the body's Rotation.x.
		newAngle = ExtensionMethods.CorrectRotation(newAngle);

		var maxAngleSpeed = unit.MaxAngleSpeed;
		if (newAngle > maxAngleSpeed)
		{
			newAngle = maxAngleSpeed;
		}

		if (newAngle < -maxAngleSpeed)
		{
			newAngle = -maxAngleSpeed;
		}
		unit.Angle = unit.Angle + newAngle;
		unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);
	}
	
	/// <summary>
	/// Rebuilds the list on every call from all units of players in other factions. It keeps
	/// living, non-neutral, killable units strictly closer than maxDistance, and returns an empty
	/// list when unit.enemy is set.
	/// </summary>
	List<Unit> GetTargetsInRange(float maxDistance)
	{
		List<Unit> targetsInRange = new List<Unit>();
        foreach (var playerCheck in GameData.players)
        {
            if (unit.enemy != null) break;
            if (playerCheck.faction != unit.faction)
            {
                foreach (var target in GameData.players[playerCheck.index].GetUnits())
                {
                    if (target == null) continue;
                    if(target == unit) continue;
                    if (target.faction != unit.faction)
                    {
                        var _currentDistance = Vector3.Distance(target.gameObject.transform.position, unit.Position);
                        if (target.Life > 0 && !target.neutral && target.killable && _currentDistance < maxDistance)
                        {
                            targetsInRange.Add(target);
                        }
                    }
                }
            }
        }

		return targetsInRange;
	}
}

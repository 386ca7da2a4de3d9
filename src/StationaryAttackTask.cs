/*
 * Makes a unit attack a single enemy from where it stands, without moving. It fights in melee if
 * the unit cannot do ranged attacks and at range otherwise. Each tick Run checks that the enemy is
 * alive and within AttackDistance or RangedAttackDistance, and ends the task the moment it is not.
 * When the cooldown has passed, it plays the attack animation, whose callbacks deal damage or fire
 * a projectile and then call NextAttack to schedule the following attack.
 */
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class StationaryAttackTask : UnitTask
{
	public Transform enemy;
	public Unit enemyUnit;
	public bool melee;
	/// <summary>
	/// Zero lets the first attack start at once; it holds PositiveInfinity while an attack
	/// animation runs.
	/// </summary>
	private float nextAttack = 0;

	/// <summary>
	/// hackDistance and hackDistanceD are not read.
	/// </summary>
	float hackDistance = 2.25f;
	float hackDistanceD = 4.5f;
	
	
	
	public StationaryAttackTask (Unit unit, Transform enemy) : base(unit) { 
		Debug.Log("DO SOMETHING");
		this.enemy = enemy;
		enemyUnit = enemy.GetComponent<Unit>();
	}
	
	public override void Start()
	{
		// Melee versus ranged is fixed once, at start, from the unit's capabilities.
		melee = !unit.CanDoTask(UnitTasks.RangedAttack);
		started = true;
	}
	
	public override void Run()
	{
		
		
		if(!started) Start();

		if (enemy != null && enemyUnit.Life > 0)
		{
			float unitSize = unit.UnitSize / 2;

			// Measured from the enemy's centre to the attacker's edge; only the attacker's
			// half-size is subtracted.
			float currentDistance = Vector3.Distance(enemy.position, unit.Position) - unitSize;

			float attackDistance = unit.AttackDistance;
			
			if ((melee && currentDistance <= attackDistance) || (!melee && currentDistance <= unit.RangedAttackDistance))
			{
				if (Time.fixedTime > nextAttack)
				{
					if (enemyUnit.Life <= 0)
					{
						enemy = null;
						return;
					}
					// Blocks new attacks until the animation's end callback sets the cooldown.
					nextAttack = float.PositiveInfinity;
					if (melee)
					{
						unit.animationHandler.PlayAnimation(
							AnimationTypes.Attack, AnimationStates.Once, NextAttack, DamageEnemy, false);
					}
					else
					{
						unit.animationHandler.PlayAnimation(
							AnimationTypes.Attack, AnimationStates.Once, NextAttack, FireAProjectile, false);
					}
					
					AudioSource audioS = unit.GetComponent<AudioSource>();
					if (audioS != null && !audioS.isPlaying)
					{
						// Tentacles play a random clip from unitAttack directly; enemy players go
						// through the shared audio database and its timer.
						if (unit.UnitType == UnitTypes.Tentacle)
						{
							audioS.PlayOneShot(unit.unitAttack[Random.Range(0, unit.unitAttack.Count)]);
						}
						else if (unit.Player != 0 && AudioDatabase.Instance.enemyTimer < Time.time )
						{
							AudioDatabase.Instance.PlayAudio(ref audioS, ADBaseListType.Unit, 2, (int)unit.UnitType);
							AudioDatabase.Instance.enemyAttackCount++;
						}
					}
				}
				if (enemy != null)
				{
					Rotate(enemy.position);
				}
				//LookAt
			}
			else
			{
				End();
				return;
			}
		}
		else
		{
			End();
		}
	}
	
	public void NextAttack()
    {
		unit.animationHandler.PlayAnimation(
			AnimationTypes.BattleIdle, AnimationStates.LoopRandom, true);
		// The cooldown starts when the animation ends, using AttackSpeed for melee or
		// RangedAttackSpeed for ranged.
		if (melee)
		{
		    nextAttack = Time.fixedTime + unit.AttackSpeed;
		}
		else
		{
			nextAttack = Time.fixedTime + unit.RangedAttackSpeed;
		}
	}

	void FireAProjectile()
	{
		if(enemy == null || enemyUnit == null || unit.goProjectile == null) return;
		
		Vector3 newPos = unit.ProjectileDefaultPosition.position;
		GameObject go = UnityEngine.Object.Instantiate(unit.goProjectile, newPos, unit.ProjectileDefaultPosition.rotation);
		ProjectileScript projScript = go.GetComponent<ProjectileScript> ();
		go.SetActive(false);
		projScript.unit = unit;
		projScript.enemy = enemy;
		projScript.targetHit = false;
		projScript.angle = unit.Angle;
		projScript.position = unit.ProjectileDefaultPosition.position;
		projScript.transform.position = projScript.position;

		float animationTime = unit.animationHandler.CurrentAnimationLength + unit.RangedAttackSpeed;
		// Raises projectile speed when distance / speed × fixedDeltaTime / cycle time exceeds 1. A
		// ratio of 2 doubles the speed, measured here from the body's position.
		float speedCoefficient =
			Vector3.Distance(enemy.position, unit.Body.position) / 
				projScript.speed * Time.fixedDeltaTime / animationTime;
		projScript.speed = speedCoefficient > 1 ? projScript.speed * speedCoefficient : projScript.speed;

		projScript.gameObject.SetActive(true);
		
		if (unit.GetComponent<AudioSource>() != null && !unit.GetComponent<AudioSource>().isPlaying)
		{
			AudioSource _aud = unit.GetComponent<AudioSource>();
			if (unit.Player != 0 && AudioDatabase.Instance.enemyTimer < Time.time )
			{
				AudioDatabase.Instance.PlayAudio(ref _aud, ADBaseListType.Unit, 2, (int)unit.UnitType);
				AudioDatabase.Instance.enemyAttackCount++;
			}
		}
	}

	public void DamageEnemy()
	{
		// Does nothing once the task has ended, so a late animation callback deals no damage.
		if (enemyUnit == null || ended)
		{
			return;
		}
		enemyUnit.TakeDamage(unit.Damage, unit);
	}
	
	public override void End()
	{
		// Clearing the enemy and returning to battle idle leaves the unit at rest once the task
		// stops.
		enemy = null;
		unit.animationHandler.PlayAnimation(
			AnimationTypes.BattleIdle, AnimationStates.LoopRandom, true);
		Debug.Log("TentaEND");
		ended = true;
	}
	
	void Rotate(Vector3 rotateTo)
	{	
		float dy = (rotateTo.z - unit.Body.position.z);
	
		float newAngle;
		float angle = unit.Angle;
		float dx = (rotateTo.x - unit.Body.position.x);

		float targetAngle = Mathf.Atan2(dx, dy) * 57.295780181884766f;

		newAngle = targetAngle - angle;

		// Turns at most MaxAngleSpeed degrees per call, keeping the body's current x euler angle.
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
		unit.Body.eulerAngles = new Vector3(unit.Body.eulerAngles.x, unit.Angle, 0);
	}
}

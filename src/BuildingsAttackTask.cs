/*
 * Drives a building's attack on one enemy unit. Each Run starts the task if needed, ends it when
 * the enemy is gone, dead or out of range, and otherwise turns toward the enemy and starts an
 * attack animation once the cooldown has passed. The animation calls DamageEnemy for melee or
 * FireAProjectile for ranged at its hit point, and NextAttack when it ends to set the cooldown.
 */
using UnityEngine;

public class BuildingsAttackTask : BuildingTask
{
    public Transform enemy;
    public Unit enemyUnit;
    public bool melee;
    /// <summary>
    /// Fixed time after which the next attack may start; PositiveInfinity while an attack animation
    /// runs.
    /// </summary>
    float nextAttack = 0;
    float hackDistance = 2.25f;
    float hackDistanceD = 4.5f;

    public BuildingsAttackTask(Building building, Transform enemy) : base(building)  {
        Debug.Log("DO SOMETHING");
        this.enemy = enemy;
        enemyUnit = enemy.GetComponent<Unit>();
    }

    public override void Start()
    {
        melee = !building.CanDoTask(BuildingTasks.RangedAttack); // jos ei ole rangedtåski niin se on melee taski

        started = true;
    }
    public override void Run()
    {
        if (!started)
        {
            Start();
        }
        if (enemy != null && enemyUnit.Life > 0)
        {
            float buildingSize = building.BuidlingSize / 2;
            // Measured from the building's edge: with BuidlingSize 4 and an enemy 5 units from the
            // body, dist is 3, inside a melee AttackDistance of 1 plus hackDistance 2.25.
            float dist = Vector3.Distance(enemy.position, building.buildingBody.position)- buildingSize;
            if ((melee && dist <= (building.AttackDistance + hackDistance)) || (!melee && dist <= (building.RangedAttackDistance)))
            {
                if (Time.fixedTime > nextAttack)
                {
                    if (enemyUnit.Life <= 0)
                    {
                        enemy = null;
                        return;
                    }

                    // Blocks new attacks until NextAttack sets a real cooldown.
                    nextAttack = float.PositiveInfinity;

                    if (melee)
                    {
                        building.animationHandler.PlayAnimation(AnimationTypes.Attack, AnimationStates.Once, new AnimationClipClass.End(NextAttack), new AnimationClipClass.Call(DamageEnemy));
                    }
                    else
                    {
                        building.animationHandler.PlayAnimation(AnimationTypes.Attack, AnimationStates.Once, new AnimationClipClass.End(NextAttack), new AnimationClipClass.Call(FireAProjectile));
                    }
                }

                if (enemy != null)
                {
                    Rotate(enemy.position);
                }
            }
            else
            {
                End();
            }
        }
        else
        {
            End();
        }
    }

    /// <summary>
    /// The cooldown counts from the end of the attack animation.
    /// </summary>
    public new void NextAttack()
    {
        building.animationHandler.PlayAnimation(AnimationTypes.BattleIdle, AnimationStates.LoopRandom);
        if (melee)
        {
            nextAttack = Time.fixedTime + building.AttackSpeed;
        }
        else
        {
            nextAttack = Time.fixedTime + building.RangedAttackSpeed;
        }
    }

    void FireAProjectile()
    {
        if (enemy == null || enemyUnit == null || building.goProjectile == null)
        {
            return;
        }

        Vector3 defaultPos = building.ProjectileDefaultPosition.position;
        GameObject projectile = GameObject.Instantiate(building.goProjectile, defaultPos, building.ProjectileDefaultPosition.rotation);
        ProjectileScript ps = projectile.GetComponent<ProjectileScript>();

        // Kept inactive while its script fields are set.
        projectile.SetActive(false);

        ps.thisBuilding = building;
        ps.enemy = enemy;
        ps.targetHit = false;
        ps.angle = building.Angle;

        ps.position = building.ProjectileDefaultPosition.position;
        ps.transform.position = ps.position;

        float animationTime = building.animationHandler.CurrentAnimationLength + building.RangedAttackSpeed;
        // Distance 20, speed 0.5 and fixedDeltaTime 0.02 give 0.8, which over an animationTime of
        // 0.5 is a modifier of 1.6, raising speed to 0.8; a modifier of 1 or less keeps the speed.
        float animationModifier = (Vector3.Distance(enemy.position, building.buildingBody.position) / ps.speed * Time.fixedDeltaTime) / animationTime;
        ps.speed = animationModifier <= 1 ? ps.speed : ps.speed * animationModifier;

        projectile.SetActive(true);

        if(building.GetComponent<AudioSource>() != null)
        {
            // A clip still playing is not cut off.
            if (!building.GetComponent<AudioSource>().isPlaying)
            {
                building.GetComponent<AudioSource>().clip = building.attackAudio[Random.Range(0, building.attackAudio.Count)];
                building.GetComponent<AudioSource>().volume = Options.instance.unitVolume;
                building.GetComponent<AudioSource>().Play();
            }
        }
    }

    public void DamageEnemy()
    {
        // Hits arriving after End are dropped.
        if (enemyUnit == null || ended)
        {
            return;
        }
        enemyUnit.TakeDamage(building.Damage, building, false);
    }

    public override void End()
    {
        enemy = null;
        ended = true;
    }

    /// <summary>
    /// MaxAngleSpeed caps the turn per Run: from Angle 0 to a heading of 90 with MaxAngleSpeed 10
    /// takes nine calls.
    /// </summary>
    void Rotate(Vector3 rotateTo)
    {
        float dz = rotateTo.z - building.buildingBody.position.z;
        float dx = rotateTo.x - building.buildingBody.position.x;

        // Find SIGNED angle from +z axis
        float angle = Mathf.Atan2(dx, dz) * Mathf.Rad2Deg - building.Angle;

        // keep in [-180, 180]. 
        angle = angle.CorrectRotation();

        // constain [-max, max]. 
        if (angle > building.MaxAngleSpeed)
        {
            angle = building.MaxAngleSpeed;
        }

        if (angle < -building.MaxAngleSpeed)
        {
            angle = -building.MaxAngleSpeed;
        }

        // set angle.
        building.Angle += angle;
        // Keeps rotatingPart's x tilt and resets z to 0.
        building.rotatingPart.eulerAngles = new Vector3(building.rotatingPart.eulerAngles.x, building.Angle, 0);

    }
}

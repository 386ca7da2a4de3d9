using UnityEngine;

/// <summary>
/// A shot in flight. The shooter (unit, or thisBuilding for towers) fills the fields while the
/// object is inactive; once enabled it starts facing angle, flies speed units per fixed step toward
/// enemy's hit point and, on reaching it, deals damage once and removes itself. With building set
/// the target is a Building, otherwise a Unit. A damage of 0 falls back to the shooter's Damage.
/// </summary>
public class ProjectileScript : MonoBehaviour
{
    public float speed = 1f;
    public float angle;
    public float damage;
    public Vector3 position;

    public Transform enemy;
    public Unit unit;
    public Building thisBuilding;
    public bool building = false;

    public bool targetHit = false;

    void OnEnable()
    {
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, angle, transform.eulerAngles.z);
    }

    void FixedUpdate()
    {
        if (targetHit)
        {
            return;
        }

        // The target vanished in flight, so the shot has nothing to hit.
        if (enemy == null)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 target = GetHitPosition();
        Vector3 toTarget = target - position;
        float distance = toTarget.magnitude;

        if (distance <= speed)
        {
            position = target;
            transform.position = position;
            HitTarget();
            return;
        }

        position += toTarget / distance * speed;
        transform.position = position;
        transform.LookAt(target);
    }

    Vector3 GetHitPosition()
    {
        if (building)
        {
            Building targetBuilding = enemy.GetComponent<Building>();
            if (targetBuilding != null && targetBuilding.RangedHitPosition != null)
            {
                return targetBuilding.RangedHitPosition.position;
            }
        }
        else
        {
            Unit targetUnit = enemy.GetComponent<Unit>();
            if (targetUnit != null && targetUnit.RangedHitPosition != null)
            {
                return targetUnit.RangedHitPosition.position;
            }
        }
        return enemy.position;
    }

    void HitTarget()
    {
        targetHit = true;

        HiveObject from = unit != null ? (HiveObject)unit : thisBuilding;
        float amount = damage;
        if (amount <= 0)
        {
            if (unit != null)
            {
                amount = unit.Damage;
            }
            else if (thisBuilding != null)
            {
                amount = thisBuilding.Damage;
            }
        }

        // Building.TakeDamage and Unit.TakeDamage read from as a Unit when their last argument is
        // true, so a tower's shot passes false.
        bool fromUnit = unit != null;

        if (building)
        {
            Building targetBuilding = enemy.GetComponent<Building>();
            if (targetBuilding != null)
            {
                targetBuilding.TakeDamage(amount, from, fromUnit);
            }
        }
        else
        {
            Unit targetUnit = enemy.GetComponent<Unit>();
            if (targetUnit != null && targetUnit.Life > 0)
            {
                targetUnit.TakeDamage(amount, from, fromUnit);

                // Damage dealt by the player's turrets counts toward their achievement in GameData.
                if (thisBuilding != null && thisBuilding.Player == 0 && thisBuilding.BuildingType == BuildingTypes.Turret && GameData.Instance != null)
                {
                    GameData.Instance.turretDmg += amount;
                }
            }
        }

        Destroy(gameObject);
    }
}

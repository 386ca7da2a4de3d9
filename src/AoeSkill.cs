using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area attack: damageDelay seconds after it is enabled it deals damage once to every hostile
/// unit and building inside its circle, then a cast object removes itself. The circle is the
/// radius of the child Projector the caster sized, or radius without one. Hostile means of another
/// faction than user, or player 0's side when there is no user.
/// </summary>
public class AoeSkill : MonoBehaviour
{
    public Unit user;
    public float damage = 10f;
    public float damageDelay = 1f;
    public float radius = 10f;

    /// <summary>
    /// Set once the damage lands; a caster that dies before then removes the object.
    /// </summary>
    [HideInInspector]
    public bool started = false;

    private float hitTime;

    void OnEnable()
    {
        hitTime = Time.time + damageDelay;
    }

    void Update()
    {
        if (started || Time.time < hitTime)
        {
            return;
        }

        started = true;
        DealDamage();

        // A skill carried by a unit, such as a bomb, leaves its object to that unit.
        if (GetComponentInParent<Unit>() == null)
        {
            Destroy(gameObject, 1f);
        }
    }

    void DealDamage()
    {
        Projector projector = GetComponentInChildren<Projector>();
        float range = projector != null ? projector.orthographicSize : radius;
        bool fromUnit = user != null;

        foreach (PlayerClass player in GameData.players)
        {
            foreach (Unit unit in player.GetUnits())
            {
                if (unit == null || unit.Life <= 0 || !unit.killable || !IsHostile(unit.faction, unit.Player))
                {
                    continue;
                }
                if (FlatDistance(unit.Position) <= range)
                {
                    unit.TakeDamage(damage, user, fromUnit);
                }
            }

            foreach (Building building in player.GetBuildings())
            {
                if (building == null || building.Life <= 0 || !IsHostile(building.faction, building.Player))
                {
                    continue;
                }
                if (FlatDistance(building.transform.position) <= range)
                {
                    building.TakeDamage(damage, user, fromUnit);
                }
            }
        }
    }

    bool IsHostile(Faction faction, int player)
    {
        if (user != null)
        {
            return faction != user.faction;
        }
        return player == 0;
    }

    float FlatDistance(Vector3 point)
    {
        Vector3 offset = point - transform.position;
        offset.y = 0;
        return offset.magnitude;
    }
}

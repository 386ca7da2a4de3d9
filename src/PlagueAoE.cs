using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Infestor's plague: seeds poison into the enemy with the lowest health within skillRange. If
/// an infected unit dies while the poison lasts, the plague spreads to every enemy within
/// spreadRange of it. The object removes itself once no infection is left.
/// </summary>
public class PlagueAoE : MonoBehaviour
{
    public Unit user;
    public float skillRange = 1f;
    public float damagePerSecond = 5f;
    public float duration = 10f;
    public float spreadRange = 10f;

    private List<Unit> infected = new List<Unit>();
    private List<float> infectionEnds = new List<float>();

    void Start()
    {
        Unit target = null;
        foreach (Unit unit in GetEnemies())
        {
            if (Vector3.Distance(unit.Position, transform.position) <= skillRange && (target == null || unit.Life < target.Life))
            {
                target = unit;
            }
        }

        if (target != null)
        {
            Infect(target);
        }
    }

    void Update()
    {
        for (int i = 0; i < infected.Count; i++)
        {
            Unit unit = infected[i];
            bool died = unit == null || unit.Life <= 0;
            if (died && Time.time < infectionEnds[i])
            {
                // A destroyed unit leaves no place to spread from.
                if (unit != null)
                {
                    Spread(unit.Position);
                }
            }
            if (died || Time.time >= infectionEnds[i])
            {
                infected.RemoveAt(i);
                infectionEnds.RemoveAt(i);
                i--;
            }
        }

        if (infected.Count == 0)
        {
            Destroy(gameObject);
        }
    }

    void Spread(Vector3 from)
    {
        foreach (Unit unit in GetEnemies())
        {
            if (!infected.Contains(unit) && Vector3.Distance(unit.Position, from) <= spreadRange)
            {
                Infect(unit);
            }
        }
    }

    void Infect(Unit unit)
    {
        GameObject unitEffect = Instantiate(Resources.Load("Prefabs/UnitEffect")) as GameObject;
        unitEffect.GetComponent<UnitEffects>().Initialize(EffectType.poison, duration, damagePerSecond, user, unit);
        infected.Add(unit);
        infectionEnds.Add(Time.time + duration);
    }

    /// <summary>
    /// Living, killable, non-neutral units of another faction than the user's.
    /// </summary>
    List<Unit> GetEnemies()
    {
        List<Unit> enemies = new List<Unit>();
        foreach (PlayerClass player in GameData.players)
        {
            foreach (Unit unit in player.GetUnits())
            {
                if (unit != null && unit.Life > 0 && unit.killable && !unit.neutral && (user == null || unit.faction != user.faction))
                {
                    enemies.Add(unit);
                }
            }
        }
        return enemies;
    }
}

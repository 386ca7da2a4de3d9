/*
 * Each frame enrages player 0's units within skillRange of this object with multiplier and clears
 * the flag on the rest; destroying it clears every unit's flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnrageAoE : MonoBehaviour
{
    public Unit user;
    public float multiplier = .5f;
    public float skillRange = 1;

    void Update()
    {
        List<Unit> inRange = new List<Unit>();
        List<Unit> players = GameData.players[0].GetUnits();
        foreach (Unit unit in players)
        {
            if (Vector3.Distance(unit.Position, transform.position) <= skillRange)
            {
                inRange.Add(unit);
            }
        }
        // Clearing all before setting makes a unit that left range lose Enraged that frame.
        foreach(Unit unit in players)
        {
            unit.Enraged = false;
        }
        foreach (Unit unit in inRange)
        {
            unit.EnrageDamageMultiplier = multiplier;
            unit.Enraged = true;
        }
    }
    private void OnDestroy()
    {
        foreach (Unit unit in GameData.players[0].GetUnits())
        {
            unit.Enraged = false;
        }
    }
}

/*
 * Sets the aggressive, killable and attack-anything flags on each listed unit from the inspector
 * values, and always clears the unit's neutral flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeAgressiveEvent : EventBase
{
    [SerializeField]
    private List<Unit> targetUnits;

    [SerializeField]
    private bool Agressive;
    [SerializeField]
    private bool Killable;
    [SerializeField]
    private bool AttackAnything;

    public override void FireEvent()
    {
        foreach (var unit in targetUnits)
        {
            unit.agressive = Agressive;
            unit.neutral = false;
            unit.killable = Killable;
            unit.attackAnything = AttackAnything;
        }
    }
}

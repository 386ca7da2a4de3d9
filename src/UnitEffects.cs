/*
 * A timed status effect attached to a target unit. Initialize registers it in the unit's effects
 * list and applies its start-up action: a poison coroutine, an armor cut or the maim flag. Update
 * counts the duration down, then undoes armor and maim changes, removes the effect and destroys
 * its object. Initialize has to run before the first Update, because Update uses targetUnit.
 */
using UnityEngine;
using System.Collections;

public class UnitEffects : MonoBehaviour {
    public EffectType effectType;
    public float durationMax;
    public float durationRemaining;
    public float effectValue;
    public float stacks = 1;
    
    private float tickTime = 2;

    public Unit sourceUnit;
    public Unit targetUnit;

	void Start () {
		
	}
	
	void Update () {
        if (durationRemaining > 0) {
            durationRemaining -= (1) * Time.deltaTime;
        } else {
            targetUnit.effects.Remove(this);
            // Gives back what ReduceArmor took: effectValue per stack.
            if(effectType == EffectType.armorAcid) {
                targetUnit.defense += (effectValue * stacks);
            }
            if (effectType == EffectType.maim) {
                targetUnit.maimed = false;
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// durationRemaining starts at the full duration. For example, duraMax 3 expires after about
    /// three seconds of Update calls.
    /// </summary>
    public void Initialize(EffectType type, float duraMax, float value, Unit source, Unit target) {
        effectType = type;
        durationMax = duraMax;
        durationRemaining = duraMax;
        effectValue = value;

        sourceUnit = source;
        targetUnit = target;

        targetUnit.effects.Add(this);

        if (effectType == EffectType.poison) {
            StartCoroutine(PoisonTick());
        }

        if (effectType == EffectType.armorAcid) {
            ReduceArmor();
        }

        if (effectType == EffectType.maim) {
            targetUnit.maimed = true;
        }
    }

    public IEnumerator PoisonTick() {
        // Each pass waits one second and then deals effectValue * stacks. The loop checks the
        // remaining duration before each wait, so a 3-second poison gives up to three ticks.
        while (durationRemaining > 0) {
            yield return new WaitForSeconds(1.0f);
            targetUnit.Life -= effectValue * stacks;
        }
    }

    public void ReduceArmor() {
        targetUnit.defense -= effectValue;
    }
}

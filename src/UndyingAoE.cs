/*
 * Each frame, gives Undying to player 0's units within skillRange of this object and takes it away
 * from the rest. Destroying the object clears it from all of them.
 */
using System.Collections.Generic;

using UnityEngine;

public class UndyingAoE : MonoBehaviour {

    public float skillRange = 1.0f;
    public Unit user;

    void Update() {
        List<Unit> selected = new List<Unit>();
        List<Unit> targets = GameData.players[0].GetUnits();

        foreach (Unit t in targets) {
            if (Vector3.Distance(t.Position, transform.position) <= skillRange) {
                selected.Add(t);
            }
        }

        // Every unit is cleared first and the selected ones are set afterwards, so units in range
        // end each frame as true.
        foreach (Unit t in targets) {
            t.Undying = false;
        }

        foreach (Unit t in selected) {
            t.Undying = true;
        }
    }

    void OnDestroy() {
        foreach (var unit in GameData.players[0].GetUnits()) {
            unit.Undying = false;
        }
    }

}

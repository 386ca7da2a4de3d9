/*
 * Deactivates the game objects of every non-null unit owned by the first two entries of
 * GameData.players, in both Do and ApplyEffects. Do finishes in a single frame, so IsPlaying is
 * already false by its only yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KFHideAllUnits : CutsceneKeyframe {

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        // GameData.players needs at least two entries, because index 1 is read unconditionally.
        List<Unit> units = GameData.players[0].GetUnits();
        List<Unit> units2 = GameData.players[1].GetUnits();

        // Null entries in the unit lists are skipped instead of being dereferenced.
        foreach (Unit u in units)
        {
            if (u != null)
            {
                u.gameObject.SetActive(false);
            }
        }

        foreach (Unit u in units2)
        {
            if (u != null)
            {
                u.gameObject.SetActive(false);
            }
        }

        IsPlaying = false;
        yield return null;
    }

    public override void ApplyEffects()
    {
        List<Unit> units = GameData.players[0].GetUnits();
        List<Unit> units2 = GameData.players[1].GetUnits();

        foreach (Unit u in units)
        {
            if (u != null)
            {
                u.gameObject.SetActive(false);
            }
        }

        foreach (Unit u in units2)
        {
            if (u != null)
            {
                u.gameObject.SetActive(false);
            }
        }
    }
}

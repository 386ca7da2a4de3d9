/*
 * Saved state for one preplaced AI attack task; the loader adds Time.fixedTime to both time
 * fields.
 */
using UnityEngine;

public class SavedPreplacedAIAttackTask : MonoBehaviour
{
    public bool finishedBuildingUnits;
    public float restartTime;
    public int nextRallyPoint;
    public float timeBeforeNextRallyPoint;
    public bool continueToWitchHunt;
    public int[] unitAmount;
    public int[] unitTypes;
}

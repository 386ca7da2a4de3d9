/*
 * Saved state of one preplaced unit or unit group; entries not marked loadable are skipped on
 * load.
 */
using UnityEngine;

public class SavedPreplacedUnit : MonoBehaviour
{
    public bool active;
    public float health;
    public Vector3 position;
    public int foodAmount;
    public bool loadable;
    public bool[] partOfControlGroup;
    public Vector3 resourceGather;
}

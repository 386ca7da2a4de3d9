/*
 * Saved active flag, health and position for a unit group.
 */
using UnityEngine;

public class SavedPreplacedUnitGroup : MonoBehaviour
{
    public bool active;
    public float health;
    public Vector3 position;
}

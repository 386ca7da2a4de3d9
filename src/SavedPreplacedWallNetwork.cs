/*
 * Saved active flag, plus one presence flag per wall, for a wall network.
 */
using UnityEngine;

public class SavedPreplacedWallNetwork : MonoBehaviour
{
    public bool active;
    public bool[] walls;
}

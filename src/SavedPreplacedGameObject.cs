/*
 * Saved state of one preplaced object; on load, destroyed is checked before active.
 */
using UnityEngine;

public class SavedPreplacedGameObject : MonoBehaviour
{
    public bool active;
    public bool destroyed;
}

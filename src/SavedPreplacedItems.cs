/*
 * Saved flags for one preplaced item: whether it is held or was clicked.
 */
using UnityEngine;

public class SavedPreplacedItems : MonoBehaviour
{
    public bool inInventory;
    public bool clicked;
}

/*
 * Loads the named level when the left mouse button is released over this object's collider.
 */
using UnityEngine;

public class MissionCompleteContinue : MonoBehaviour
{
    public string LevelName = "Map02";

    void OnMouseOver()
    {
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            Application.LoadLevel(LevelName);
        }
    }
}

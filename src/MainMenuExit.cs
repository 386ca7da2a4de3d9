/*
 * Quits the application on a left click over this object's collider.
 */
using UnityEngine;

public class MainmenuExit : MonoBehaviour
{

    private void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Application.Quit();
        }
    }
}

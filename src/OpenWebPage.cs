/*
 * Opens webpagename when a left click is released over this object.
 */
using UnityEngine;

public class OpenWebPage : MonoBehaviour
{
    public string webpagename = "";

    void OnMouseOver()
    {
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            Application.OpenURL(webpagename);
        }
    }
}

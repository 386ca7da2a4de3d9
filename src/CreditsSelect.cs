/*
 * Left-clicking this object's collider loads the scene named by CreditSceneName.
 */
using UnityEngine;

public class CreditsSelect : MonoBehaviour
{
    public string CreditSceneName = "Credits";
    private void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Application.LoadLevel(CreditSceneName);
        }
    }
}

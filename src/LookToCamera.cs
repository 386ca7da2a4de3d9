/*
 * Each frame, keeps this object unrotated on uiCamera at its parent's screen position, 50 pixels
 * higher.
 */
using UnityEngine;

public class LookToCamera : MonoBehaviour
{
    public Camera uiCamera;

    void Start()
    {
    }

    void LateUpdate()
    {
        Vector3 pos = transform.parent.position;

        Vector3 v3 = Camera.main.WorldToScreenPoint(pos);
        transform.position = uiCamera.ScreenToWorldPoint(v3 + Vector3.up * 50);
        transform.rotation = Quaternion.identity;
    }
}

/*
 * Forwards fade-out, fade-in and instant-fade requests to a CameraFade found on this object or its
 * children at Awake; without one, the error is logged once and each request does nothing.
 */
using UnityEngine;

public class ScreenOverlayFade : MonoBehaviour
{
    CameraFade overlay;

    void Awake()
    {
        overlay = GetComponentInChildren<CameraFade>();
        if (overlay == null)
        {
            Debug.LogError("Component CameraFade is missing");
        }
    }

	public void Fadeout(float time)
    {
        if (overlay != null) overlay.Fadeout(time);
    }

    public void Fadein(float time)
    {
        if (overlay != null) overlay.Fadein(time);
    }

    public void InstantFade(bool fadeout)
    {
        if (overlay != null) overlay.InstantFade(fadeout);
    }
}

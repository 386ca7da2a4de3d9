/*
 * Drives the hover, press and tooltip state of world-space InterfaceObjects from the mouse each
 * frame. Update first keeps firing the handler of an object held since an earlier frame. Otherwise
 * it gives way to any EventSystem UI under the pointer, and failing that raycasts on a time
 * throttle, keeping the nearest usable hit in hitObject for the frames between raycasts. The
 * overGUI flag is rewritten both by MouseRayHitsGUI and by the raycast, for other code to read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Per-frame pointer handling for world-space interface objects on the GUI layer: keeps a held
/// button firing, raycasts for hover and press at most every 0.075 s and on each mouse-button
/// release, and places the tooltip.
/// </summary>
public class MouseRay : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several instances exist, the last one to wake wins.
    /// </summary>
    public static MouseRay Instance { get; private set; }

    private static int guiLayerMask;

    /// <summary>
    /// Real time of the last raycast, compared with Time.realtimeSinceStartup so the throttle keeps
    /// working when timeScale is 0.
    /// </summary>
    public float rayTime;
    /// <summary>
    /// Object under the pointer from the latest raycast, or the held object while drag is true;
    /// null when nothing usable was hit.
    /// </summary>
    InterfaceObject hitObject;

    public bool overGUI;


    private void Awake()
    {
        guiLayerMask = 1 << LayerMask.NameToLayer("GUI");
        Instance = this;
    }
    public bool MouseRayHitsGUI()
    {
        if (EventSystem.current == null)
        {
            return false;
        }
        if (EventSystem.current.IsPointerOverGameObject())
        {
            overGUI = true;
            return true;
        }
        else
        {
            overGUI = false;
            return false;
        }
    }
    public bool drag;
    public void Update()
    {
        // Hold repeat: a left hold needs leftMouseHold, a right hold needs both rightMouseClick
        // and rightMouseHold; while this holds, the handler fires every frame and no raycast runs.
        if (hitObject != null && (hitObject.pressed != null || hitObject.pressedWithParameter != null) && ((hitObject.leftMouseHold && Input.GetMouseButton(0)) || (hitObject.rightMouseClick && hitObject.rightMouseHold && Input.GetMouseButton(1))))
        {
            drag = true;
            hitObject.mouseOver = true;
            hitObject.ButtonState = ButtonState.Pressed;
            if (hitObject.pressed != null)
            {
                hitObject.pressed.Invoke();
            }
            else if (hitObject.pressedWithParameter != null)
            {
                hitObject.pressedWithParameter.Invoke(hitObject.delegateParameter);
            }
            return;
        }
        else if (drag)
        {
            // On the first frame after the hold ends, the object is dropped and the frame ends, so
            // the next raycast starts from nothing.
            hitObject = null;
            drag = false;
            return;
        }
        if (MouseRayHitsGUI())
        {
            return;
        }
        // Example: with rayTime 10.00 and the clock at 10.05 the gap is 0.05, so only a button
        // release raycasts; at 10.08 the gap of 0.08 passes.
        if (Mathf.Abs(rayTime - Time.realtimeSinceStartup) > 0.075f || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            var hits = new List<RaycastHit>(Physics.RaycastAll(Controls.UICamera.ScreenPointToRay(Input.mousePosition), 300, 1 << LayerMask.NameToLayer("GUI")));
            if (hits.Count > 0)
            {
                overGUI = true;
                // Hits are sorted nearest first so the loop handles the front-most usable object.
                hits.Sort((x, y) => x.distance.CompareTo(y.distance));
                //Get the object
                bool buttonThere = false;
                foreach (RaycastHit hit in hits)
                {
                    hitObject = hit.transform.GetComponent<InterfaceObject>();
                    if (hitObject.Active)
                    {
                        // Any active hit counts, fake buttons included, so a fake button still
                        // marks the pointer as over GUI.
                        buttonThere = true;
                    }
                    //Skip for fake or turned off buttons
                    if (hitObject.fakeButton || !hitObject.Active || hitObject.destroy)
                    {
                        hitObject = null;
                        continue;
                    }
                    //Draw hover image
                    if ((Input.GetMouseButton(0) && !UnitSelection.isDragging) || (hitObject.rightMouseClick && Input.GetMouseButton(1) && !UnitSelection.isDragging))
                    {
                        hitObject.ButtonState = ButtonState.Pressed;
                    }
                    else if (((Input.GetMouseButtonUp(0) && !UnitSelection.isDragging) || (hitObject.rightMouseClick && Input.GetMouseButtonUp(1))) && (hitObject.pressed != null || hitObject.pressedWithParameter != null) && !UnitSelection.isDragging)
                    {
                        // Handlers fire only on the release frame, and not while UnitSelection is
                        // drag-selecting.
                        if (hitObject.pressed != null)
                        {
                            hitObject.pressed.Invoke();
                        }
                        else
                        {
                            hitObject.pressedWithParameter.Invoke(hitObject.delegateParameter);
                        }
                    }
                    else
                    {
                        hitObject.ButtonState = ButtonState.Hover;
                    }
                    hitObject.mouseOver = true;
                    SetToolTip();

                    // Only the first usable object is handled; objects behind it get no state
                    // change this frame.
                    break;
                }
                if (buttonThere)
                {
                    overGUI = true;
                }
                else
                {
                    overGUI = false;
                }
            }

            else
            {
                //Turn on not over anything
                hitObject = null;
                overGUI = false;
            }
            rayTime = Time.realtimeSinceStartup;
        }
        else
        {
            if (hitObject != null)
            {

                // Between raycasts the last hit is kept as hovered, which also turns a Pressed
                // state back to Hover.
                hitObject.ButtonState = ButtonState.Hover;
                hitObject.mouseOver = true;
                SetToolTip();
            }
        }
    }
    void LateUpdate()
    {
    }
    public void SetToolTip()
    {
        if (hitObject.tooltip == null || hitObject.tooltip == "")
        {
            return;
        }
        Vector3 tooltipBoxPosition = Vector3.zero;
        // With the mouse in the left half of the UI camera the box goes toward the object's right,
        // otherwise to its left; with ScaledSize (40, 20), a non-centred object gives (40, 20, 0)
        // or (0, 20, 0), and a centred one gives (0, 10, 0) or (-20, 10, 0) after halving.
        if (Input.mousePosition.x < Controls.UICamera.pixelWidth / 2)
        {
            tooltipBoxPosition = new Vector3(hitObject.Center ? 0 : hitObject.ScaledSize.x, hitObject.ScaledSize.y, 0);
        }
        else
        {
            tooltipBoxPosition = new Vector3(hitObject.Center ? -hitObject.ScaledSize.x : 0, hitObject.ScaledSize.y, 0);
        }
        if (hitObject.Center)
        {
            tooltipBoxPosition /= 2;
        }
        tooltipBoxPosition += hitObject.transform.position + hitObject.Offset;
        TooltipGUI.Instance.SetTooltip(tooltipBoxPosition, hitObject.tooltip);
    }

}

/*
 * Holds only on a frame when the left or right mouse button goes down while the ray from the main
 * camera through the pointer hits this object's collider within clickDistance; IsOk must therefore
 * be polled every frame to catch the click.
 */
using UnityEngine;

public class mouseClickEventCondition : EventConditionBase
{
    public float clickDistance = 100f;

    private RaycastHit hit;

    private bool mouseClicked;

    public override bool IsOk()
    {
        if ((Input.GetMouseButtonDown(0) && base.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out this.hit, this.clickDistance)) || (Input.GetMouseButtonDown(1) && base.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out this.hit, this.clickDistance)))
        {
            this.mouseClicked = true;
            return this.mouseClicked;
        }
        this.mouseClicked = false;
        return this.mouseClicked;
    }
}

/*
 * Draws one building's construction progress as eight pieces over a back and front bar, placed in
 * screen space above the building. Initialize clones a new group from the ConstructionBars prefab
 * and looks up its parts by name. SetActive adds the bar to or removes it from ConstructionBars'
 * update list only when its state changes. UpdatePosition keeps the bar above the building and
 * shows it only while units are under construction. UpdateHealth turns pieces on in eighths of
 * progressDone.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstructionBarGUI : MonoBehaviour
{
    private InterfaceGroup constructionBarGroup;
    private InterfaceObject constructionBar;
    private InterfaceObject constructionBarFore;

    private InterfaceObject p1;
    private InterfaceObject p2;
    private InterfaceObject p3;
    private InterfaceObject p4;
    private InterfaceObject p5;
    private InterfaceObject p6;
    private InterfaceObject p7;
    private InterfaceObject p8;

    public Building building;

    /// <summary>
    /// Screen-space transform that UpdatePosition moves each time it is called.
    /// </summary>
    private Transform constructionBarBody;

    public bool active;

    public Vector3 position = Vector3.zero;

    /// <summary>
    /// If either ConstructionBars check fails, only building is set and the bar parts stay null.
    /// </summary>
    public void Initialize(Building building1)
    {
        building = building1;
        if (ConstructionBars.Instance == null)
        {
            Debug.LogError("ConstructionBars Script not been set!");
            return;
        }

        if (ConstructionBars.Instance.constructionBarInterfaceObject == null)
        {
            Debug.LogError("consBarInterfaceObject variable in ConstructionBars Script not been set!");
            return;
        }

        // Each bar gets its own copy of the prefab group, so the name lookups below must match
        // child names in that prefab.
        constructionBarGroup = ConstructionBars.Instance.constructionBarInterfaceObject.AddANewGroup();

        constructionBar = constructionBarGroup.interfaceObjectsByName["ConsBack"];

        p1 = constructionBarGroup.interfaceObjectsByName["piece1"];
        p2 = constructionBarGroup.interfaceObjectsByName["piece2"];
        p3 = constructionBarGroup.interfaceObjectsByName["piece3"];
        p4 = constructionBarGroup.interfaceObjectsByName["piece4"];
        p5 = constructionBarGroup.interfaceObjectsByName["piece5"];
        p6 = constructionBarGroup.interfaceObjectsByName["piece6"];
        p7 = constructionBarGroup.interfaceObjectsByName["piece7"];
        p8 = constructionBarGroup.interfaceObjectsByName["piece8"];

        constructionBarFore = constructionBarGroup.interfaceObjectsByName["ConsFore"];

        if (constructionBar.Center)
        {
            constructionBar.fixCenterForCustomScale = true;
        }

        constructionBarBody = constructionBar.transform;

        // Starts hidden and off the update list; a caller has to activate it.
        SetActive(false);

        UpdateHealth();
        UpdatePosition();
    }

    #region Methods
    

    /// <summary>
    /// Activates or deactivates (showing/hiding) constructionBar. also registers in constructionBar Script
    /// </summary>
    public void SetActive(bool active)
    {
        // Only a real change of state touches the list, so calling SetActive(true) twice does not
        // add the bar twice.
        if (active && this.active != active)
        {
            ConstructionBars.Instance.constructionBars.Add(this);
        }
        else if (this.active != active)
        {
            ConstructionBars.Instance.constructionBars.Remove(this);
        }
        if(constructionBarGroup != null)
        {
            constructionBarGroup.SetActive(active, true);
            this.active = active;
        }
    }

    /// <summary>
    /// Update constructionBar as to how much construction progress the Building has
    /// </summary>
    public void UpdateHealth()
    {
        // All pieces are cleared first, so the thresholds below can only ever turn pieces on.
        p8.Active = p7.Active = p6.Active = p5.Active = p4.Active = p3.Active = p2.Active = p1.Active = false;

        // Piece n lights at n/8 of progress. For example, progressDone 0.5 meets the first four
        // thresholds and lights p1 to p4.
        if (building.progressDone >= 0.125f)
        {
            p1.Active = true;
        }
        if (building.progressDone >= 0.25f)
        {
            p2.Active = true;
        }
        if (building.progressDone >= 0.375f)
        {
            p3.Active = true;
        }
        if (building.progressDone >= 0.5f)
        {
            p4.Active = true;
        }
        if (building.progressDone >= 0.625f)
        {
            p5.Active = true;
        }
        if (building.progressDone >= 0.75f)
        {
            p6.Active = true;
        }
        if (building.progressDone >= 0.875f)
        {
            p7.Active = true;
        }
        // The last piece uses 0.97 rather than 1, so progress of 0.98 already lights all eight.
        if (building.progressDone >= 0.97f)
        {
            p8.Active = true;
        }
    }

    /// <summary>
    /// Update constructionBar as to where the Building is placed
    /// </summary>
    public void UpdatePosition()
    {
        if (building == null)
        {
            SetActive(false);
            return;
        }
        position = building.transform.position;
        // barOffset raises the anchor in world units before projecting, so the bar sits above the
        // building.
        position.y += building.barOffset;
        position = Controls.MainCamera.WorldToScreenPoint(position);
        // WorldToScreenPoint puts camera depth in z; the body's own z is restored so the UI layer
        // order stays the same.
        position.z = constructionBarBody.position.z;

        constructionBarBody.position = position;

        constructionBar.ReDraw(true);

        // The bar shows only while the building has units under construction, even if it is
        // active.
        if (building.UnitsUnderConstruction.Count > 0)
        {
            constructionBar.Active = true;
            constructionBarFore.Active = true;
        }
        else
        {
            constructionBar.Active = false;
            constructionBarFore.Active = false;
        }
    }
    #endregion
}

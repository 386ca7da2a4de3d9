/*
 * Shows a screen-space health bar for either a unit group or a building. Each of two initializers
 * clones a bar group from the HealthBars prefab, colors it by owner, and starts it hidden.
 * SetActive keeps HealthBars' update list in step with visibility. UpdateHealth sets the bar's
 * width to the life fraction and shifts its color toward red. UpdatePosition tracks a living unit
 * or the building on screen and decides whether the bar is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealthBarGUI : MonoBehaviour
{
    private InterfaceGroup healthBarGroup;
    private InterfaceObject healthBar;
    private InterfaceObject healthBarFore;

    public UnitGroup group;
    public Building building;

    private Transform healthBarBody;

    public bool active;

    public Vector3 position = Vector3.zero;

    /// <summary>
    /// Unit-group variant; building stays null, so the later methods take the group branch.
    /// </summary>
    public void Initialize(UnitGroup group)
    {
        this.group = group;
        if (HealthBars.Instance == null)
        {
            Debug.LogError("HealthBars Script not been set!");
            return;
        }

        if (HealthBars.Instance.healthBarInterfaceObject == null)
        {
            Debug.LogError("healthBarInterfaceObject variable in HealthBars Script not been set!");
            return;
        }

        healthBarGroup = HealthBars.Instance.healthBarInterfaceObject.AddANewGroup();

        healthBar = healthBarGroup.interfaceObjectsByName["HPBack"];
        healthBarFore = healthBarGroup.interfaceObjectsByName["HPFore"];

        if (healthBar.Center)
        {
            healthBar.fixCenterForCustomScale = true;
        }

        healthBarBody = healthBar.transform;

        Color c;
        // Player 0 is green, neutral groups of other players are yellow, and all other groups are
        // red.
        if (group.Player != 0 && group.neutral)
        {
            c = Color.yellow;  //Neutral
            c.a = 1f;
        }
        else if (group.Player != 0 && !group.neutral)
        {
            c = Color.red;  //enemy
            c.a = 1f;
        }
        else
        {
            c = Color.green;  //own
            c.a = 1f;
        }
        healthBar.Color = c;

        //pure healthBar color
        healthBar.defaultColor = healthBar.Color;

        SetActive(false);

        UpdateHealth();
        UpdatePosition();
    }

    /// <summary>
    /// Building variant; group stays null. Buildings have no neutral case, so any non-zero player
    /// is red.
    /// </summary>
    public void InitializeB(Building building)
    {
        this.building = building;

        if (HealthBars.Instance == null)
        {
            Debug.LogError("HealthBars Script not been set!");
            return;
        }

        if (HealthBars.Instance.healthBarInterfaceObject == null)
        {
            Debug.LogError("healthBarInterfaceObject variable in HealthBars Script not been set!");
            return;
        }

        healthBarGroup = HealthBars.Instance.healthBarInterfaceObject.AddANewGroup();

        healthBar = healthBarGroup.interfaceObjectsByName["HPBack"];
        healthBarFore = healthBarGroup.interfaceObjectsByName["HPFore"];

        if (healthBar.Center)
        {
            healthBar.fixCenterForCustomScale = true;
        }

        healthBarBody = healthBar.transform;

        Color c;
        if (building.Player != 0)
        {
            c = Color.red;  //enemy
            c.a = 1f;
        }
        else
        {
            c = Color.green;  //own
            c.a = 1f;
        }
        healthBar.Color = c;

        //pure healthBar color
        healthBar.defaultColor = healthBar.Color;

        SetActive(false);

        UpdateHealth();
        UpdatePosition();
    }

    #region Methods
    

    /// <summary>
    /// Activates or deactivates (showing/hiding) healthBar. also registers in healthBar Script
    /// </summary>
    public void SetActive(bool active)
    {
        // Same on-change-only list handling as the construction bar. Unlike it, this one has no
        // null guard, so it must not be called after a failed initialize.
        if (active && this.active != active)
        {
            HealthBars.Instance.healthBars.Add(this);
        }
        else if (this.active != active)
        {
            HealthBars.Instance.healthBars.Remove(this);
        }

        healthBarGroup.SetActive(active, true);
        this.active = active;
    }

    /// <summary>
    /// Update healthBar as to how much life left the Group or Building has
    /// </summary>
    public void UpdateHealth()
    {
        // If group and building were both set, the building's ratio would win because it is
        // applied last.
        Vector2 scale = healthBar.CustomScale;
        if (group != null)
            scale.x = group.Life / group.MaxLife;
        if (building != null)
            scale.x = building.Life / building.maxLife;
        scale.y = 1f;
        healthBar.CustomScale = scale;

        // Color follows lost life. For example, Life 30 of MaxLife 120 gives width 0.25 and a
        // color 75% of the way from the owner color to red.
        healthBar.Color = Color.Lerp(healthBar.defaultColor, Color.red, 1f - (scale.x));
    }

    /// <summary>
    /// Update healthBar as to where the Unit or Building is placed
    /// </summary>
    public void UpdatePosition()
    {
        if (group != null)
        {
            // A dead group, other than a Tentacle group, drops itself from the update list and
            // disables the bar object for good.
            if (group.Life <= 0f && group.UnitGroupType != UnitGroupTypes.Tentacle)
            {
                HealthBars.Instance.healthBars.Remove(this);
                healthBar.gameObject.SetActive(false);
                return;
            }

            Unit unit = null;
            // Keeps the last living unit in the list, so the bar follows that unit rather than the
            // first.
            foreach (Unit u in group.Units)
            {
                if (u != null && u.Life > 0)
                    unit = u;
            }

            if (unit != null)
            {
                position = unit.transform.position;
                // A non-zero hpBarOffset overrides the size-based default of three times UnitSize
                // above the unit.
                if (unit.hpBarOffset != 0f)
                {
                    position.y += unit.hpBarOffset;
                }
                else
                {
                    position.y += unit.UnitSize * 3f;
                }

                position = Controls.MainCamera.WorldToScreenPoint(position);
                position.z = healthBarBody.position.z;

                healthBarBody.position = position;

                healthBar.ReDraw(true);
            }
        }
        else if (building != null)
        {
            position = building.transform.position;

            // Buildings use a fixed offset of 10 world units above their position.
            position.y += 10f;
            position = Controls.MainCamera.WorldToScreenPoint(position);
            position.z = healthBarBody.position.z;

            healthBarBody.position = position;

            healthBar.ReDraw(true);
        }

        //Hide hp bar if unit is dead
        if (group != null)
        {
            // Group bars show only when the group is damaged and alive, so groups at full health
            // have no visible bar.
            if (group.Life < group.MaxLife && group.Life > 0f)
            {
                healthBar.Active = true;
                healthBarFore.Active = true;
            }
            else
            {
                healthBar.Active = false;
                healthBarFore.Active = false;
            }
        }
        else if (building != null)
        {
            // Building bars show whenever the building is alive, even at full health.
            if (building.Life > 0f)
            {
                healthBar.Active = true;
                healthBarFore.Active = true;
            }
            else
            {
                healthBar.Active = false;
                healthBarFore.Active = false;
            }
        }
    }
    #endregion
}

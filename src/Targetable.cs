using System.Collections.Generic;
using UnityEngine;

public class Targetable : HiveObject
{
    public TargetableTypes TargetableType;
    /// <summary>
    /// TargetDetails component, or null if the HiveObject is a Unit
    /// </summary>
    TargetDetails details;
    /// <summary>
    /// Unit component, or null if the HiveObject is not a Unit
    /// </summary>
    Unit turtle;
    /// <summary>
    /// If the object is still a Unit
    /// </summary>
    bool isUnit;
    /// <summary>
    /// Maximum Units life if Unit. Used to get Units food max level for icon
    /// </summary>
    [HideInInspector]
    public float fullFood;
    /// <summary>
    /// Tells if object was Unit when died. Used for icon showing Turtles corpse icon
    /// </summary>
    [HideInInspector]
    public bool wasUnit;

    void Awake()
    {

        details = gameObject.GetComponent<TargetDetails>();
        turtle = gameObject.GetComponent<Unit>();
        // Objects without a Unit go straight into the targetables list; units are added elsewhere
        // and only moved here on death.
        if(turtle == null)
        {
            UnitSelection.Targetables.Add(this);
            isUnit = false;
        }
        else
        {
            // A unit takes its player from the Unit component.
            Player = turtle.Player;
            isUnit = true;
            // The food at Awake is recorded as the unit's maximum for the food icon.
            fullFood = turtle.FoodAmount;
        }
    }

    /// <summary>
    /// Maximum targetable object resource value. (Units food)
    /// </summary>
    public float resourcesMax
    {
        get
        {
            float foodAmount;
            if (turtle == null)
            {
                // Non-units read details, so a non-unit needs a TargetDetails component.
                foodAmount = details.fullResources;
            }
            else
            {
                foodAmount = fullFood;
            }
            return foodAmount;
        }
    }

    /// <summary>
    /// Targetable objects current resource amount (Units food)
    /// </summary>
    public float resourcesNow
    {
        get
        {
            float foodAmount;
            if (turtle == null)
            {
                foodAmount = details.resourceAmount;
            }
            else
            {
                foodAmount = turtle.FoodAmount;
            }
            return foodAmount;
        }
    }

    /// <summary>
    /// If object is/was Unit, and dies, move it from Units to Targetables
    /// </summary>
    public override void Update()
    {
        if(isUnit)
        {
            // Runs once: isUnit is cleared, so the move to targetables is not repeated.
            if (turtle.Life <= 0)
            {
                UnitSelection.Units.Remove(this);
                UnitSelection.Targetables.Add(this);
                isUnit = false;
                Debug.Log("Deleted from units, now I'm targetable");
                wasUnit = true;
            }
        }
    }

    public override void Deselect()
    {
        if (Selected)
        {
            OnDeselected();
        }
    }

    public override void Select()
    {
        if (!Selected)
        {
            OnSelected();
        }
    }

    /// <summary>
    /// Remove this targetable from selectedUnits when selected, and is then disabled.
    /// </summary>
    void OnDisable()
    {
        // Keeps a disabled object out of the current selection.
        UnitSelection.selectedUnits.Remove(this);
    }
}

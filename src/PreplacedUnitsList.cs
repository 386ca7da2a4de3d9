/*
 * Restores preplaced single units from a save in Start, pairing list and saved entries by index
 * and touching only entries marked loadable. A unit saved as inactive, or dead unless it is a
 * turtle, is deactivated and flagged saveSkipped and noDeathSound. Any other unit gets back its
 * position, health, food, control-group membership and gather target.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedUnitsList : MonoBehaviour
{
    public List<Unit> placedUnits = new List<Unit>();

    public static PreplacedUnitsList instance;
    [HideInInspector]
    public SavedPreplacedUnit[] loadedUnits;

    void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        if (PermanentInfo.instance != null)
        {
            if (PermanentInfo.instance.loadedFromSave)
            {
                // Indexed without a length check, so the saved array must be at least as long as
                // the list.
                loadedUnits = SaveMenu.instance.preplacedUnits;
                for (int i = 0; i < placedUnits.Count; i++)
                {
                    Unit unit = placedUnits[i];
                    if (unit != null)
                    {
                        if (loadedUnits[i].loadable)
                        {
                            if (!loadedUnits[i].active || (loadedUnits[i].health <= 0f && unit.UnitType != UnitTypes.Turtle))
                            {
                                unit.gameObject.SetActive(false);
                                unit.saveSkipped = true;
                                unit.noDeathSound = true;
                            }
                            else
                            {
                                unit.transform.position = loadedUnits[i].position;                              
                                unit.Life = loadedUnits[i].health;
                                unit.FoodAmount = loadedUnits[i].foodAmount;
                                unit.partOfControlGroup = loadedUnits[i].partOfControlGroup;
                                unit.loadedResourceGatherTask = loadedUnits[i].resourceGather;
                                // Turtles at zero or less health are kept active rather than
                                // hidden; only their death sound is silenced.
                                if (unit.UnitType == UnitTypes.Turtle && unit.Life <= 0f)
                                {
                                    unit.noDeathSound = true;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

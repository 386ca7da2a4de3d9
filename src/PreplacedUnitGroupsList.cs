/*
 * Restores preplaced unit groups from a save in Start, pairing list and saved entries by index and
 * acting only on entries marked loadable. Each group moves to its saved position and is started if
 * it was active and not yet started. A group saved as inactive, or at no health unless it is a
 * turtle group, has every unit switched off and flagged silent, and is then deactivated itself.
 * Any other group gets its control-group and gather data back. Each of its units is placed at the
 * one saved group position with the saved health and food.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedUnitGroupsList : MonoBehaviour
{
    public List<UnitGroup> placedGroups = new List<UnitGroup>();

    public static PreplacedUnitGroupsList instance;
    [HideInInspector]
    public SavedPreplacedUnit[] loadedGroups;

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
                // Group records use the same SavedPreplacedUnit type as single units. The array is
                // indexed with no length check, so it must cover the list.
                loadedGroups = SaveMenu.instance.preplacedUnitGroups;
                for (int i = 0; i < placedGroups.Count; i++)
                {
                    UnitGroup group = placedGroups[i];
                    if (group != null)
                    {
                        if (loadedGroups[i].loadable)
                        {
                            group.transform.position = loadedGroups[i].position;

                            // The started check keeps Start from running again on a group that has
                            // already begun.
                            if (!group.started && loadedGroups[i].active)
                                group.Start();

                            if (!loadedGroups[i].active || (loadedGroups[i].health <= 0f && group.UnitGroupType != UnitGroupTypes.Turtle))
                            {
                                for (int j = 0; j < group.Units.Count; j++)
                                {
                                    Unit unit = group.Units[j];
                                    unit.gameObject.SetActive(false);
                                    unit.saveSkipped = true;
                                    unit.noDeathSound = true;
                                }
                                group.gameObject.SetActive(false);
                            }
                            else
                            {
                                group.partOfControlGroup = loadedGroups[i].partOfControlGroup;
                                group.loadedResourceGatherTask = loadedGroups[i].resourceGather;
                                for (int j = 0; j < group.Units.Count; j++)
                                {
                                    Unit unit = group.Units[j];
                                    unit.transform.position = loadedGroups[i].position;
                                    unit.Life = loadedGroups[i].health;
                                    unit.FoodAmount = loadedGroups[i].foodAmount;
                                    unit.partOfControlGroup = loadedGroups[i].partOfControlGroup;
                                    // A turtle at zero health stays active but is flagged so its
                                    // death makes no sound.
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
}

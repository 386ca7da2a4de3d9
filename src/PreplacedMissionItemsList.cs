/*
 * On a load from save, Start calls ItemLoaded(false) on each preplaced mission item saved as in
 * the inventory. Other items stay as placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedMissionItemsList : MonoBehaviour
{
    public List<ItemBase> placedMissionItems = new List<ItemBase>();

    public static PreplacedMissionItemsList instance;
    [HideInInspector]
    public SavedPreplacedItems[] loadedMissionItems;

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
                loadedMissionItems = SaveMenu.instance.preplacedMissionItems;
                for (int i = 0; i < placedMissionItems.Count; i++)
                {
                    ItemBase missionItem = placedMissionItems[i];
                    if (missionItem != null)
                    {
                            // The saved array is indexed with no length check, so it needs an
                            // entry for every non-null list slot.
                            if (loadedMissionItems[i].inInventory)
                            {
                                missionItem.ItemLoaded(false);
                            }
                    }
                }
            }
        }
    }
}

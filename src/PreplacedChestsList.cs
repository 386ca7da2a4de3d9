/*
 * When loading from a save, Start writes each saved amount onto the chest at the same list index.
 * A chest whose saved amount is zero or below is opened if it carries an ItemChest component. Null
 * chests and indices past the saved array are left alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedChestsList : MonoBehaviour
{
    public List<TargetDetails> placedChests = new List<TargetDetails>();

    public static PreplacedChestsList instance;
    [HideInInspector]
    public int[] loadedChests;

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
                loadedChests = SaveMenu.instance.preplacedChests;
                for (int i = 0; i < placedChests.Count; i++)
                {
                    TargetDetails chest = placedChests[i];
                    if (chest != null)
                    {
                        if (i <= loadedChests.Length - 1)
                        {
                            chest.resourceAmount = loadedChests[i];
                            var chestAny = chest.GetComponent<ItemChest>();
                            // Example: a saved 0 on a chest with ItemChest opens it; the same 0 on
                            // a chest without one only sets its amount.
                            if (loadedChests[i] <= 0 && chestAny != null)
                            {
                                chestAny.OpenChestForSave();
                            }
                        }
                    }
                }
            }
        }
    }
}

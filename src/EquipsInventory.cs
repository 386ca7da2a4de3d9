/*
 * Collects picked-up items into a list that, when a PermanentInfo instance exists, is the same
 * List object it holds, so additions outlive this component. Trash stacks onto a matching entry,
 * everything else is appended, and the inventory grid is rebuilt after every pickup.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipsInventory : MonoBehaviour
{
    public List<ItemStats> equipsInventory = new List<ItemStats>();

    public bool itemPicked = false;

    public static EquipsInventory instance;

    void Awake()
    {
        instance = this;

        if (PermanentInfo.instance != null)
        {
            equipsInventory = PermanentInfo.instance.inventory;
        }
    }

    public void AddItem(ItemStats item)
    {
        itemPicked = true;

        bool foundTrash = false;
        // Trash matches by name with "(Clone)" stripped from both sides, so "Shell(Clone)" stacks
        // onto a stored "Shell"; the count grows and the picked object is destroyed.
        if (item.itemType == ItemType.Trash)
        {
            for (int i = 0; i < equipsInventory.Count; i++)
            {
                if (equipsInventory[i] != null && equipsInventory[i].name.Replace("(Clone)", "").Equals(item.name.Replace("(Clone)", "")))
                {
                    foundTrash = true;
                    equipsInventory[i].itemAmount++;
                    Destroy(item.gameObject);
                    break;
                }
            }
        }

        if ((item.itemType == ItemType.Trash && !foundTrash) || item.itemType != ItemType.Trash)
        {
            equipsInventory.Add(item);

            if (item.itemRarity == ItemRarity.tier5)
                if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
                {
                    SteamStatsAndAchievements.instance.LegendaryGet();
                }
        }

        InventoryUIManager.Instance?.RepopulateGrid();
    }
}

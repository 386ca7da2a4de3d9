/*
 * Holds when player 0's inventory has the assigned item. With PreventIfLoadedFromSave set, an item
 * whose loadedToInventory flag is set never counts, and an unassigned item always gives false.
 */
using UnityEngine;

public class HasItemEventCondition : EventConditionBase
{
    public ItemBase getItem
    {
        get
        {
            return this.item;
        }
    }

    public override bool IsOk()
    {
        if (this.item != null)
        {
            if (!this.PreventIfLoadedFromSave)
            {
                return GameData.players[0].inventory.HasItem(this.item);
            }
            if (!this.item.loadedToInventory)
            {
                return GameData.players[0].inventory.HasItem(this.item);
            }
        }
        return false;
    }

    [SerializeField]
    private ItemBase item;

    [SerializeField]
    private bool PreventIfLoadedFromSave;
}

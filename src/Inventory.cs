/*
 * Keeps an ordered item list plus a name-keyed dictionary, and flips each item's inInventory flag
 * as it is added or removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory
{
    private List<ItemBase> items;
    private Dictionary<string, ItemBase> itemsByName;

    public Inventory()
    {
        items = new List<ItemBase>();
        itemsByName = new Dictionary<string, ItemBase>();
    }

    public void AddItem(ItemBase item)
    {
        // Membership is by name, so a different item with a stored name is ignored, which also
        // keeps the dictionary Add from throwing on a duplicate key.
        if(HasItem(item))
        {
            return;
        }
        items.Add(item);
        itemsByName.Add(item.name, item);
        item.inInventory = true;
    }

    public void RemoveItem(ItemBase item)
    {
        items.Remove(item);
        itemsByName.Remove(item.name);
        item.inInventory = false;
    }

    public bool HasItem(ItemBase item)
    {
        return itemsByName.ContainsKey(item.name);
    }
    public List<ItemBase> GetItems()
    {
        return new List<ItemBase>(items);
    }
}

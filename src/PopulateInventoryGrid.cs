/*
 * Builds the inventory grid as one slot per entry in EquipsInventory.instance.equipsInventory, in
 * list order, and pads the last row with blank slots. Each slot's Index is its creation position,
 * so item slots line up with list positions, which InventoryUIManager uses to find a slot's item.
 * Every rebuild cuts thumbnails from a sprite atlas into new textures, after destroying the
 * previous slots and their generated textures.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PopulateInventoryGrid : MonoBehaviour
{
    public static PopulateInventoryGrid Instance;

    public GameObject SlotPrefab;
    public GameObject EmptyText;
    private int columnCount = 6;
    public InterfaceRenderer itemAtlas;
    private List<InventorySlot> helperList;

    void Awake()
    {
        // Keeps the first instance; later ones only log a warning and stay unregistered.
        if (!Instance)
            Instance = this;
        else
            Debug.LogWarning("Multiple PopulateInventoryGrid objects in scene!");
    }

    //This might be media heavy. Re-instantiates each item thumbnail whole cloth every time its opened up. Let's see...
    public void Repopulate()
    {
        if ((EquipsInventory.instance == null) ||
            (EquipsInventory.instance.equipsInventory == null)) { return; }

        //If this helper list already has a list of item slot references, destroy those UI item slots
        if (helperList != null && helperList.Count > 0)
        {
            // Destroys the sprite and texture made for each old item slot along with the slot
            // object, since every rebuild creates fresh ones.
            for (int i = helperList.Count - 1; i >= 0; i--)
            {
                InventorySlot oldSlot = helperList[i];
                if (oldSlot.HasItem && oldSlot.SlotImage != null && oldSlot.SlotImage.sprite != null)
                {
                    Destroy(oldSlot.SlotImage.sprite.texture);
                    Destroy(oldSlot.SlotImage.sprite);
                }
                Destroy(oldSlot.gameObject);
            }
        }

        helperList = new List<InventorySlot>();

        // Renumbers the items' slot fields first so they agree with the Index values assigned
        // below.
        InventoryUIManager.Instance.CalculateNewItemIndices();
        foreach (ItemStats item in EquipsInventory.instance.equipsInventory)
        {
            InventorySlot newSlot = null;

            //Make a new slot as if the current one is empty, because it's empty
            newSlot = MakeNewSlotObject();

            //Abort if item in slot is null
            if (item == null || newSlot == null) { continue; }

            // Icons are looked up by the item object's name with any "(Clone)" suffix removed and
            // "item_icon_" put in front.
            string itemIconName = "item_icon_" + item.name.Replace("(Clone)", "");
            AtlasSprite itemIcon = itemAtlas.atlas.sprites.Find(m => m.name == itemIconName);
            // Copies the icon's pixel rectangle out of the atlas into its own texture, from which
            // a sprite with a centred pivot is made.
            Color[] iconPixels = itemAtlas.atlas.atlasTexture.GetPixels((int)itemIcon.pos.x,
                (int)itemIcon.pos.y, (int)itemIcon.w, (int)itemIcon.h);
            Texture2D iconSheet = new Texture2D((int)itemIcon.w, (int)itemIcon.h);
            iconSheet.SetPixels(iconPixels);
            iconSheet.Apply();

            if (iconSheet != null)
            {
                Sprite itemThumbnail = Sprite.Create(iconSheet, new Rect(0, 0, itemIcon.w, itemIcon.h), new Vector2(0.5f, 0.5f));
                newSlot.SlotImage.sprite = itemThumbnail;
                newSlot.SlotImage.color = Color.white;
                newSlot.HasItem = true;
            }
            else
            {
                newSlot.SlotImage.color = new Color(1f, 1f, 1f, 0f);
            }
        }

        if (EquipsInventory.instance.equipsInventory.Count > 0)
        {
            EmptyText.SetActive(false);

            //Add blank slots to fill the remainder of the last row
            int fillerSlots = 0;
            // Example with six columns: 8 items leave a remainder of 2, giving 4 blank slots and
            // 12 cells; 3 items give 3 blank slots.
            if (EquipsInventory.instance.equipsInventory.Count >= columnCount)
            {
                int remainder = EquipsInventory.instance.equipsInventory.Count % columnCount;
                fillerSlots = columnCount - remainder;
            }
            else
            {
                fillerSlots = columnCount - EquipsInventory.instance.equipsInventory.Count;
            }
            for (int i = 0; i < fillerSlots; i++)
            {
                InventorySlot newSlot = null;
                newSlot = MakeNewSlotObject();
                if (newSlot != null)
                    newSlot.SlotImage = null;
            }
        }
        else
        {
            EmptyText.SetActive(true);
        }
    }

    private InventorySlot MakeNewSlotObject()
    {
        InventorySlot returnSlot = null;
        if (SlotPrefab != null)
        {
            returnSlot = Instantiate(SlotPrefab, this.transform).GetComponent<InventorySlot>();
            returnSlot.SlotImage.color = new Color(1f, 1f, 1f, 0f);
        }
        else
        {
            Debug.LogError("PopulateInventoryGrid in this scene lacks a SlotPrefab!!!");
        }

        // Index is the slot's position among all slots made in this rebuild, filler slots
        // included.
        helperList.Add(returnSlot);
        returnSlot.Index = helperList.IndexOf(returnSlot);

        return returnSlot;
    }
}

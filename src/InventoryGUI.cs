/*
 * Drives the inventory window: a 28-slot grid that shows one of three pages of
 * EquipsInventory.instance.equipsInventory, a detail panel for the selected item, and the selected
 * unit's equip slots. Awake wires the button delegates and numbers each slot. While the window is
 * open, Update then starts drags, moves and drops them, redraws the slot icons, reads which slots
 * are hovered or pressed, and draws the highlights and item details. A slot index comes in two
 * forms: page-local (0–27, the grid position) and absolute (page-local plus pageChanger), and
 * item.slot stores the absolute one. Clicks, drags, equip and dissolve actions all share the
 * selection state (selectedItem, selectedSlot, trueSlot, multiSelectedItems).
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InventoryGUI : MonoBehaviour {
    public Interface gui, inventory;
    [HideInInspector]
    public InterfaceObject slots, page1, page2, page3, equipSlots, grabIcon, itemTitle, itemDescription, itemStats, itemDnaAmount, dnaIcon;
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened component.
    /// </summary>
    public static InventoryGUI instance;
    public int currentPage = 1;
    public AudioClip dissolveSound, equipSound1, equipSound2;
    /// <summary>
    /// frame indexes highlights, and frameChange is the Time.time after which frame may next
    /// advance; together they step the highlight animation at most once per 0.1 seconds.
    /// </summary>
    public int frame = 0;
    public float frameChange = 0.25f;
    /// <summary>
    /// The hover and pressed fields hold -1 when no slot matches. The inv ones are page-local grid
    /// indices and the equip ones are equip-slot indices; originSlot is one or the other depending
    /// on itemFromUnit.
    /// </summary>
    public int invHoveredSlot, invPressedSlot, originSlot, equipHoverSlot, equipPressedSlot, stringCutoff1 = 0, stringCutoff2 = 0;
    public float invFlash = 1f;
    /// <summary>
    /// Sprite-name suffix that toggles between "Hover" and empty to blink the inventory button.
    /// </summary>
    private string flasher = "Hover";
    public bool doubleClicked, dragging = false, dragFar = false, itemFromUnit = false;
    public Vector3 position, startPosition;
    private Transform grabTransform;
    private string[] highlights = new string[8] { "highlight0", "highlight1", "highlight2", "highlight3", "highlight4", "highlight5", "highlight6", "highlight7" };
    private string substring, substring2, originalText;
    public ItemStats selectedItem, draggedItem;
    /// <summary>
    /// selectedSlot is the page-local grid index of the selection, trueSlot is its absolute index
    /// into equipsInventory, and pageChanger is the current page's offset (0, 28 or 56).
    /// </summary>
    public int selectedSlot, trueSlot, pageChanger;
    public List<ItemStats> multiSelectedItems = new List<ItemStats>();
    private InterfaceObject inventoryButton;

    void Awake()
    {
        instance = this;
        inventoryButton = gui.interfaceObjectsByName["InventoryButton"];
        inventoryButton.pressed = InventoryPressed;


        inventory.interfaceObjectsByName["ExitButton"].pressed = InventoryPressed;
        inventory.interfaceObjectsByName["EquipButton"].pressed = EquipPressed;
        inventory.interfaceObjectsByName["DissolveButton"].pressed = DissolvePressed;
        inventory.interfaceObjectsByName["DissolveTrash"].pressed = DissolveAllPressed; ;

        //ItemDescription
        itemTitle = inventory.interfaceObjectsByName["Title"];
        itemDescription = inventory.interfaceObjectsByName["Description"];
        itemStats = inventory.interfaceObjectsByName["Stats"];
        itemDnaAmount = inventory.interfaceObjectsByName["DnaAmount"];
        dnaIcon = inventory.interfaceObjectsByName["DnaIcon"];

        //DraggingItem
        grabIcon = inventory.interfaceObjectsByName["GrabIcon"];
        grabTransform = grabIcon.transform;

        //Buttons
        page1 = inventory.interfaceObjectsByName["Page1"];
        page1.pressedWithParameter = PageChange;
        page1.delegateParameter = 1;
        // Page 1 starts out drawn as pressed, which matches currentPage = 1.
        page1.SpriteName = "inventory_small_buttons_pressed";

        page2 = inventory.interfaceObjectsByName["Page2"];
        page2.pressedWithParameter = PageChange;
        page2.delegateParameter = 2;


        page3 = inventory.interfaceObjectsByName["Page3"];
        page3.pressedWithParameter = PageChange;
        page3.delegateParameter = 3;

        equipSlots = gui.interfaceObjectsByName["InventorySlots"];
        slots = inventory.interfaceObjectsByName["Slots"];
        // 28 groups make one page; CheckInventory's loop and the 28/56 page offsets depend on this
        // count.
        slots.SetGroups(28, false);
        int slotCount = 0;
        foreach (InterfaceGroup group in slots.groups)
        {

            group.interfaceObjectsByName["Slot"].pressedWithParameter = SlotPressed;
            group.interfaceObjectsByName["Slot"].delegateParameter = slotCount;
            // Each slot's Text holds its own index so that CheckHoverSlot can parse it back;
            // putting other text here would break hover and press detection.
            group.interfaceObjectsByName["Slot"].Text = slotCount + "";
            slotCount++;
        }

        // The window starts hidden; InventoryPressed opens it.
        inventory.gameObject.SetActive(false);
    }

    void Update()
    {
        // A double click only counts while a non-trash item is selected. SlotPressed uses the flag
        // to equip the item, and a drag clears it.
        if (Controls.mouseLeftDoubleClick && selectedItem != null&&selectedItem.itemType!=ItemType.Trash)
        {
            doubleClicked = true;
        }

        if (GameData.CutSceneIsPlaying() && inventory.gameObject.activeSelf)
        {
            inventory.gameObject.SetActive(false);
        }

        // After the first item is picked up, and until the window is next opened, the button
        // blinks: its sprite suffix swaps between "Hover" and none once per second.
        if (PermanentInfo.instance != null && !PermanentInfo.instance.firstItemGet && EquipsInventory.instance.itemPicked)
        {
            inventoryButton.SpriteName = "scalesInventoryButton" + flasher;
            if (Time.time > invFlash)
            {
                if (flasher.Length > 0)
                {
                    flasher = "";
                }
                else
                {
                    flasher = "Hover";
                }
                invFlash = Time.time + 1f;
            }
        }
        // CheckForDrag runs before CheckHoverSlot, so it reads the hover and press indices left
        // from the previous frame.
        if (inventory.gameObject.activeSelf)
        {
            CheckForDrag();
            UpdateDragPosition();
            CheckInventory();
            CheckHoverSlot();
            HighlightSelectedItem();
        }
        if (Controls.inventoryKey)
        {
            if(!GameData.CutSceneIsPlaying()){
                InventoryPressed();   
            }
            
        }
        // The menu key only closes the window, because this branch runs only while the window is
        // open.
        if (inventory.gameObject.activeSelf && Controls.menuKey)
        {
            InventoryPressed();
        }
    }
    /// <summary>
    /// Stores, for both the grid and the equip slots, the first slot in Hover or Pressed state,
    /// with its index parsed from the slot text; -1 means no match. Example: hovering the fourth
    /// grid slot on page 2 gives invHoveredSlot 3, which is absolute index 31.
    /// </summary>
    void CheckHoverSlot()
    {
        foreach (InterfaceGroup group in slots.groups)
        {
            if (group.interfaceObjectsByName["Slot"].ButtonState == ButtonState.Hover)
            {
                invHoveredSlot = int.Parse(group.interfaceObjectsByName["Slot"].Text);
                break;
            }
            else
            {
                invHoveredSlot = -1;
            }
        }
        foreach (InterfaceGroup group in slots.groups)
        {
            if (group.interfaceObjectsByName["Slot"].ButtonState == ButtonState.Pressed)
            {
                invPressedSlot = int.Parse(group.interfaceObjectsByName["Slot"].Text);

                break;
            }
            else
            {
                invPressedSlot = -1;

            }
        }

        foreach (InterfaceGroup group in equipSlots.groups)
        {
            if (group.interfaceObjectsByName["Slot"].ButtonState == ButtonState.Pressed)
            {
                equipPressedSlot = int.Parse(group.interfaceObjectsByName["Slot"].Text);

                break;
            }
            else
            {
                equipPressedSlot = -1;
            }
        }

        foreach (InterfaceGroup group in equipSlots.groups)
        {
            if (group.interfaceObjectsByName["Slot"].ButtonState == ButtonState.Hover)
            {
                equipHoverSlot = int.Parse(group.interfaceObjectsByName["Slot"].Text);

                break;
            }
            else
            {
                equipHoverSlot = -1;
            }
        }
    }

    void UpdateDragPosition()
    {
        // The grab icon follows the cursor only after the mouse has moved more than 4 pixels from
        // where the press began. dragFar then keeps SlotPressed from changing the selection during
        // the drag.
        if (dragging && Input.GetMouseButton(0) && draggedItem != null && Vector3.Distance(Input.mousePosition, startPosition) > 4f)
        {
            grabIcon.SpriteName = draggedItem.icon != null ? draggedItem.icon.name : "item_icon_" + draggedItem.name.Replace("(Clone)", "");
            position = Input.mousePosition;
            // Converts screen coordinates to world space through the UI camera and keeps the
            // icon's own z, so its depth does not change.
            position = Controls.UICamera.ScreenToWorldPoint(position);
            position.z = grabTransform.position.z;
            grabTransform.position = position;
            grabIcon.ReDraw(true);
            doubleClicked = false;
            dragFar = true;
        }
        else if (Input.GetMouseButtonUp(0) && dragging)
        {
            grabIcon.SpriteName = "item_icon_empty";
            if (grabTransform.position != Vector3.zero)
            {
                grabTransform.position = Vector3.zero;
            }
            if (draggedItem != null)
            {
                CheckForItemSwap(draggedItem);
            }
            draggedItem = null;
            dragFar = false;
        }
    }

    /// <summary>
    /// Starts a drag when the left button is held on a pressed, non-empty slot with shift up. A
    /// grid slot reads equipsInventory at its absolute index; an equip slot reads the equips of the
    /// first selected unit's group. Shift clicks are left to the multi-selection in SlotPressed.
    /// </summary>
    void CheckForDrag()
    {
        if (Input.GetMouseButton(0))
        {
            if (invHoveredSlot >= 0 || equipHoverSlot >= 0)
            {
                if (!Controls.shiftkey)
                {
                    if (invHoveredSlot >= 0)
                    {
                        if (slots.groups[invHoveredSlot].interfaceObjectsByName["Slot"].ButtonState == ButtonState.Pressed)
                        {
                            if (EquipsInventory.instance.equipsInventory[invHoveredSlot + pageChanger] != null)
                            {
                                dragging = true;
                                originSlot = invHoveredSlot;
                                itemFromUnit = false;
                                draggedItem = EquipsInventory.instance.equipsInventory[invHoveredSlot + pageChanger];
                                startPosition = Input.mousePosition;
                            }
                        }
                    }
                    else if (equipHoverSlot >= 0)
                    {
                        if (equipSlots.groups[equipHoverSlot].interfaceObjectsByName["Slot"].ButtonState == ButtonState.Pressed)
                        {
                            if ((UnitSelection.selectedUnits[0] as Unit).Group.equips[equipHoverSlot] != null)
                            {
                                dragging = true;
                                originSlot = equipHoverSlot;
                                itemFromUnit = true;
                                draggedItem = (UnitSelection.selectedUnits[0] as Unit).Group.equips[equipHoverSlot];
                                startPosition = Input.mousePosition;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves a drop. Something moves only when the target is a different grid slot, any grid
    /// slot for an item taken from a unit, or an equip slot for a non-trash item. Grid to grid
    /// swaps the two entries; unit to grid works only on an empty target; grid to equip works only
    /// on the slot matching the item type.
    /// </summary>
    void CheckForItemSwap(ItemStats item)
    {
        dragging = false;

        Debug.Log(invPressedSlot + "");
        if ((invPressedSlot >= 0 && originSlot != invPressedSlot) || (invPressedSlot >= 0 && itemFromUnit) || (equipPressedSlot >= 0 && item.itemType != ItemType.Trash))
        {
            List<ItemStats> equipment = EquipsInventory.instance.equipsInventory;
            if (invPressedSlot >= 0)
            {
                ItemStats replaceItem = equipment[invPressedSlot + pageChanger];
                if (!itemFromUnit)
                {
                    // Whatever was in the target goes to the origin, possibly null, so a drop on
                    // an empty slot is a plain move. Example on page 1: dragging from slot 2 to
                    // slot 9 leaves equipment[2] holding the former content of slot 9.
                    equipment[originSlot + pageChanger] = replaceItem;

                    if (replaceItem != null)
                    {
                        replaceItem.slot = originSlot + pageChanger;
                    }
                    equipment[invPressedSlot + pageChanger] = item;

                    if (item != null)
                    {
                        item.slot = invPressedSlot + pageChanger;
                        // Clears the old single-selection highlight, and the selection follows the
                        // dropped item to its new slot.
                        if (selectedSlot >= 0 && multiSelectedItems.Count <= 1)
                        {
                            slots.groups[selectedSlot].interfaceObjectsByName["Highlight"].SpriteName = "item_icon_empty";
                        }
                        selectedItem = item;
                        selectedSlot = invPressedSlot;
                        trueSlot = item.slot;
                    }

                }
                else if (itemFromUnit)
                {
                    // Dropping an equipped item onto an occupied grid slot does nothing; only an
                    // empty target accepts it, and the origin equip slot is unequipped first.
                    if (replaceItem == null)
                    {
                        (UnitSelection.selectedUnits[0] as Unit).Group.UnequipItem(originSlot);

                        equipment[invPressedSlot + pageChanger] = item;

                        if (item != null)
                        {
                            item.slot = invPressedSlot + pageChanger;
                            if (selectedSlot >= 0 && multiSelectedItems.Count <= 1)
                            {
                                slots.groups[selectedSlot].interfaceObjectsByName["Highlight"].SpriteName = "item_icon_empty";
                            }
                            selectedItem = item;
                            selectedSlot = invPressedSlot;
                            trueSlot = item.slot;
                        }
                    }
                }
            }


            if (equipPressedSlot >= 0 && !itemFromUnit)
            {
                ItemStats currentItem = (UnitSelection.selectedUnits[0] as Unit).Group.equips[equipPressedSlot];
                // Equip slots are indexed by item type, so an item equips only onto the slot whose
                // index equals its ItemType value.
                if ((int)item.itemType == equipPressedSlot)
                {
                    // The unit's current item of that type, if there is one, takes the dragged
                    // item's old grid slot.
                    equipment[originSlot + pageChanger] = currentItem;
                    if (currentItem != null)
                    {
                        currentItem.slot = originSlot + pageChanger;
                    }
                    (UnitSelection.selectedUnits[0] as Unit).Group.EquipItem(item);
                    selectedItem = null;
                    // Picks one of the two equip sounds from the rounded clock: a Time.time of 4.4
                    // rounds to 4, which gives equipSound1, and 5.2 rounds to 5, which gives
                    // equipSound2.
                    GetComponent<AudioSource>().clip = Mathf.Round(Time.time) % 2 == 0 ? equipSound1 : equipSound2;
                    GetComponent<AudioSource>().Play();
                }
            }

            ClearMultiSelection();
        }
    }
    /// <summary>
    /// Draws the blinking highlight on every multi-selected item and on the selected slot, and
    /// fills the detail panel. With no selection it clears the panel once and sets selectedSlot to
    /// -1, so the clearing does not repeat.
    /// </summary>
    void HighlightSelectedItem()
    {
        if (multiSelectedItems.Count > 1)
        {
            foreach (ItemStats item in multiSelectedItems)
            {
                if (!(item == selectedItem && item == null))
                {
                    // item.slot is absolute, so subtracting pageChanger gives the item's grid
                    // position on the current page.
                    slots.groups[item.slot - pageChanger].interfaceObjectsByName["Highlight"].SpriteName = highlights[frame];
                    // Advances frame at most once per 0.1 seconds and wraps it from 7 back to 0,
                    // cycling through the eight highlight sprites.
                    if (Time.time > frameChange)
                    {
                        if (frame < highlights.Length - 1)
                        {
                            frame++;
                        }
                        else
                        {
                            frame = 0;
                        }
                        frameChange = Time.time + 0.1f;
                    }
                }
            }
        }

        if (selectedItem != null)
        {
            slots.groups[selectedSlot].interfaceObjectsByName["Highlight"].SpriteName = highlights[frame];
            if (Time.time > frameChange)
            {
                if (frame < highlights.Length - 1)
                {
                    frame++;
                }
                else
                {
                    frame = 0;
                }
                frameChange = Time.time + 0.1f;
            }
            itemTitle.Text = selectedItem.itemFullName;
            // Colors the title by rarity tier; a rarity not listed here leaves the previous color
            // in place.
            switch (selectedItem.itemRarity)
            {
                case ItemRarity.tier1:
                    itemTitle.Color = new Color(1f, 1f, 1f);
                    break;
                case ItemRarity.tier2:
                    itemTitle.Color = new Color(0.12f, 1f, 0f);
                    break;
                case ItemRarity.tier3:
                    itemTitle.Color = new Color(0f, 0.44f, 0.87f);
                    break;
                case ItemRarity.tier4:
                    itemTitle.Color = new Color(0.64f, 0.21f, 0.93f);
                    break;
                case ItemRarity.tier5:
                    itemTitle.Color = new Color(1f, 0.50f, 0f);
                    break;
            }
            itemStats.Text = selectedItem.stats;
            // Wraps the description at word breaks near 78 and 156 characters.
            stringCutoff1 = 78;
            stringCutoff2 = 156;
            originalText = selectedItem.itemDescription;
            // A description over 156 characters becomes three lines. Example: if the last space at
            // or before 78 is at 74, the shift of 4 moves the second cutoff to 152, which then
            // moves back to its own nearest space. Each break leaves the space at the start of the
            // next line.
            if (originalText.Length > stringCutoff2)
            {
                int cutOff1 = 0;
                stringCutoff1 = FindSpace(originalText, stringCutoff1);
                cutOff1 = 78 - stringCutoff1;
                stringCutoff2 = stringCutoff2 - cutOff1;
                stringCutoff2 = FindSpace(originalText, stringCutoff2);
                Debug.Log(stringCutoff1 + " " + stringCutoff2);
                substring = originalText.Substring(stringCutoff1, stringCutoff2 - stringCutoff1);
                substring2 = originalText.Substring(stringCutoff2);
                originalText = originalText.Substring(0, stringCutoff1);
                originalText = originalText + "\n" + substring + "\n" + substring2;
            }

            else
            {
                // A description of 79 to 156 characters becomes two lines, split at the space at
                // or before 78; 78 characters or fewer stay on one line.
                if (originalText.Length > stringCutoff1)
                {
                    stringCutoff1 = FindSpace(originalText, stringCutoff1);
                    substring = originalText.Substring(stringCutoff1);
                    originalText = originalText.Substring(0, stringCutoff1);
                    originalText = originalText + "\n" + substring;
                }
            }
            itemDescription.Text = originalText;
            itemDnaAmount.Text = "Dissolve for " + selectedItem.dnaAmount + " DNA";
            dnaIcon.SpriteName = "resourceDna01";
        }
        else
        {
            // Runs once after the selection is lost; setting selectedSlot to -1 stops it from
            // running again.
            if (selectedSlot >= 0)
            {
                slots.groups[selectedSlot].interfaceObjectsByName["Highlight"].SpriteName = "item_icon_empty";
                itemTitle.Text = "";
                itemDescription.Text = "";
                itemStats.Text = "";
                itemDnaAmount.Text = "";
                dnaIcon.SpriteName = "item_icon_empty";
                selectedSlot = -1;

            }
        }
    }

    /// <summary>
    /// When InventoryUIManager exists, it owns the toggle. Otherwise this component opens its own
    /// window only outside cutscenes and closes it in every other case.
    /// </summary>
    void InventoryPressed()
    {
        if (InventoryUIManager.Instance != null)
        {
            if (!GameData.CutSceneIsPlaying())
            {
                InventoryUIManager.Instance.ToggleInventory();   
            }
        }
        else
        {
            if (!inventory.gameObject.activeSelf && !GameData.CutSceneIsPlaying())
            {
                inventory.gameObject.SetActive(true);
                // The first opening after an item is picked up sets firstItemGet, which stops the
                // blinking in Update and restores the plain button sprite.
                if (PermanentInfo.instance != null && !PermanentInfo.instance.firstItemGet && EquipsInventory.instance.itemPicked)
                {
                    PermanentInfo.instance.firstItemGet = true;
                    inventoryButton.SpriteName = "scalesInventoryButton";
                }
            }
            else
            {
                // Closing also drops the selection and the multi-selection.
                inventory.gameObject.SetActive(false);
                selectedItem = null;
                ClearMultiSelection();
            }
        }
    }
    /// <summary>
    /// Marks the chosen page button as pressed and the other two as unpressed; CheckInventory
    /// applies the new offset on the next open frame. The selection is cleared while pageChanger
    /// still holds the old page, so the highlights are cleared at the right grid positions.
    /// </summary>
    void PageChange(object pageNr)
    {
        switch ((int)pageNr)
        {
            case 1:
                page1.SpriteName = "inventory_small_buttons_pressed";
                page2.SpriteName = "inventory_small_button";
                page3.SpriteName = "inventory_small_button";
                break;
            case 2:
                page2.SpriteName = "inventory_small_buttons_pressed";
                page1.SpriteName = "inventory_small_button";
                page3.SpriteName = "inventory_small_button";
                break;
            case 3:
                page3.SpriteName = "inventory_small_buttons_pressed";
                page1.SpriteName = "inventory_small_button";
                page2.SpriteName = "inventory_small_button";
                break;
        }
        currentPage = (int)pageNr;
        selectedItem = null;
        ClearMultiSelection();
    }
    /// <summary>
    /// Handles a grid click. If no far drag is under way, the clicked index becomes selectedSlot
    /// and trueSlot its absolute index; slot 5 on page 3 gives 61. A shift click adds the item to
    /// multiSelectedItems with no duplicates; a plain click replaces the multi-selection with this
    /// item alone.
    /// </summary>
    void SlotPressed(object slot)
    {
        // With one or no selected items, the old highlight is cleared here; with several,
        // HighlightSelectedItem keeps redrawing them.
        if (selectedSlot >= 0 && multiSelectedItems.Count <= 1)
        {
            slots.groups[selectedSlot].interfaceObjectsByName["Highlight"].SpriteName = "item_icon_empty";
        }

        if (!dragFar)
        {
            selectedSlot = (int)slot;
            trueSlot = selectedSlot + pageChanger;
        }

        if (Controls.shiftkey)
        {
            selectedItem = EquipsInventory.instance.equipsInventory[trueSlot];
            if (selectedItem != null && !multiSelectedItems.Contains(selectedItem))
            {
                multiSelectedItems.Add(EquipsInventory.instance.equipsInventory[trueSlot]);
            }
        }
        else
        {
            if (!dragFar)
            {
                selectedItem = EquipsInventory.instance.equipsInventory[trueSlot];
                ClearMultiSelection();
                if (selectedItem != null)
                {
                    multiSelectedItems.Add(EquipsInventory.instance.equipsInventory[trueSlot]);
                }
            }
        }
        Debug.Log("presserd" + (int)slot);
        // A right-button release or a pending double click equips the selected non-trash item on
        // the selected group.
        if (UnitSelection.selectedUnits.Count > 0 && UnitSelection.selectedGroup != null && selectedItem != null &&selectedItem.itemType!=ItemType.Trash)
        {
            if (Input.GetMouseButtonUp(1) || doubleClicked)
            {
                InterfaceObject highlight = slots.groups[selectedItem.slot - pageChanger].interfaceObjectsByName["Highlight"];
                multiSelectedItems.Remove(selectedItem);
                highlight.SpriteName = "item_icon_empty";
                Debug.Log("doubleClickedd or rightclickd");
                // The group's current item of the same type moves into the freed grid slot, and
                // its slot field is updated; if there is none, the grid slot is emptied.
                if (UnitSelection.selectedGroup.equips[(int)selectedItem.itemType] != null)
                {
                EquipsInventory.instance.equipsInventory[trueSlot] = UnitSelection.selectedGroup.equips[(int)selectedItem.itemType];
                UnitSelection.selectedGroup.equips[(int)selectedItem.itemType].slot = trueSlot;
                }
                else
                {
                    EquipsInventory.instance.equipsInventory[trueSlot] = null;
                }

                UnitSelection.selectedGroup.EquipItem(selectedItem);
                selectedItem = null;
                doubleClicked = false;
                GetComponent<AudioSource>().clip = Mathf.Round(Time.time) % 2 == 0 ? equipSound1 : equipSound2;
                GetComponent<AudioSource>().Play();
            }
        }
    }

    /// <summary>
    /// Stacks pay per unit: dnaAmount 3 with itemAmount 5 adds 15 DNA to player 0, and otherwise
    /// dnaAmount alone is added. The item's absolute slot is emptied and its game object destroyed.
    /// </summary>
    void DissolveItem(ItemStats item)
    {
        int dnaAmount = item.itemAmount > 1 ? item.dnaAmount * item.itemAmount : item.dnaAmount; ;
        EquipsInventory.instance.equipsInventory[item.slot] = null;
        GameData.players[0].AddDna(dnaAmount);
        Destroy(item.gameObject);
    }
    /// <summary>
    /// Dissolves every multi-selected item except selectedItem, then selectedItem itself, so the
    /// selected item is dissolved only once. Each item's dnaAmount is also reported to
    /// SteamStatsAndAchievements when that is available. The dissolve sound plays only when there
    /// was a selected item.
    /// </summary>
    void DissolvePressed()
    {
        if (multiSelectedItems.Count > 0)
        {
            foreach (ItemStats item in multiSelectedItems)
            {
                if (item != selectedItem)
                {
                    if (SteamManager.Initialized)
                    {
                        if (SteamStatsAndAchievements.instance != null)
                        {
                            SteamStatsAndAchievements.instance.AddDnaCount(item.dnaAmount);
                        }
                    }
                    DissolveItem(item);
                }
            }
        }
        if (selectedItem != null)
        {
            if (SteamManager.Initialized)
            {
                if (SteamStatsAndAchievements.instance != null)
                {
                    SteamStatsAndAchievements.instance.AddDnaCount(selectedItem.dnaAmount);
                }
            }
            DissolveItem(selectedItem);
            selectedItem = null;
            GetComponent<AudioSource>().clip = dissolveSound;
            GetComponent<AudioSource>().Play();
        }
        ClearMultiSelection();
    }

    /// <summary>
    /// Dissolves every trash item across all pages and plays the dissolve sound once if it found
    /// any.
    /// </summary>
    void DissolveAllPressed()
    {
        bool hasGainedDna = false;
        foreach (ItemStats equipment in EquipsInventory.instance.equipsInventory)
        {
            if (equipment != null)
            {
                if (equipment.itemType==ItemType.Trash)
                {
                    if (SteamManager.Initialized)
                    {
                        if (SteamStatsAndAchievements.instance != null)
                        {
                            SteamStatsAndAchievements.instance.AddDnaCount(equipment.dnaAmount);
                        }
                    }
                    DissolveItem(equipment);
                    hasGainedDna = true;
                }
            }
        }
        if (hasGainedDna)
        {
            GetComponent<AudioSource>().clip = dissolveSound;
            GetComponent<AudioSource>().Play();
        }
    }
    /// <summary>
    /// Equip button: swaps the selected non-trash item with the selected group's item of the same
    /// type, as a double click does in SlotPressed, then clears the item's highlight and the
    /// selection.
    /// </summary>
    void EquipPressed()
    {
        if (UnitSelection.selectedUnits.Count > 0 && UnitSelection.selectedGroup != null && selectedItem != null&&selectedItem.itemType!=ItemType.Trash)
        {
            if (UnitSelection.selectedGroup.equips[(int)selectedItem.itemType] != null)
            {
                EquipsInventory.instance.equipsInventory[trueSlot] = UnitSelection.selectedGroup.equips[(int)selectedItem.itemType];
                UnitSelection.selectedGroup.equips[(int)selectedItem.itemType].slot = trueSlot;
            }
            else
            {
                EquipsInventory.instance.equipsInventory[trueSlot] = null;
            }
            (UnitSelection.selectedUnits[0] as Unit).Group.EquipItem(selectedItem);
            slots.groups[selectedItem.slot - pageChanger].interfaceObjectsByName["Highlight"].SpriteName = "item_icon_empty";
            multiSelectedItems.Remove(selectedItem);
            selectedItem = null;
            GetComponent<AudioSource>().clip = Mathf.Round(Time.time) % 2 == 0 ? equipSound1 : equipSound2;
            GetComponent<AudioSource>().Play();
        }
    }

    void CheckInventory()
    {
        int invSlot = 0;
        // Page offsets: page 1 shows entries 0–27, page 2 shows 28–55 and page 3 shows 56–83. Any
        // other currentPage value leaves pageChanger unchanged.
        switch (currentPage)
        {
            case 1:
                pageChanger = 0;
                break;
            case 2:
                pageChanger = 28;
                break;
            case 3:
                pageChanger = 56;
                break;
        }
        for (int i = 0; i < 28; i++)
        {
            invSlot = i + pageChanger;
            if (EquipsInventory.instance.equipsInventory[invSlot] != null)
            {
                ItemStats item = EquipsInventory.instance.equipsInventory[invSlot];
                InterfaceGroup group = slots.groups[i];
                InterfaceObject slotIcon = group.interfaceObjectsByName["Slot"];
                InterfaceObject amountField = group.interfaceObjectsByName["AmountText"];
                // Without an icon asset, the sprite name is built from the object's name with
                // Unity's "(Clone)" suffix removed.
                slotIcon.SpriteName = item.icon != null ? item.icon.name : "item_icon_" + item.name.Replace("(Clone)", "");
                slotIcon.tooltip = item.itemFullName;

                // Counts are shown only on trash stacks.
                if (item.itemAmount > 0 && item.itemType == ItemType.Trash)
                {
                    amountField.Text = "" + item.itemAmount;
                }
                else
                {
                    amountField.Text = "";
                }
            }
            else
            {
                InterfaceGroup group = slots.groups[i];
                InterfaceObject slotIcon = group.interfaceObjectsByName["Slot"];
                InterfaceObject amountField = group.interfaceObjectsByName["AmountText"];
                slotIcon.SpriteName = "item_icon_empty";
                slotIcon.tooltip = "";
                amountField.Text = "";
            }
        }
    }

    /// <summary>
    /// Walks back from cutoff to the nearest space, checking at most 100 positions, and returns
    /// that index; if it finds none, it returns the cutoff unchanged. Example: with a space at 74
    /// and cutoff 78, it returns 74.
    /// </summary>
    public int FindSpace(string text, int cutoff)
    {
        for (int i = 0; i < 100; i++)
        {
            if (text[cutoff - i] == ' ')
            {
                cutoff = cutoff - i;
                return cutoff;
            }
        }
        return cutoff;
    }

    /// <summary>
    /// Clears the highlight of each multi-selected item at its grid position on the current page,
    /// then empties the list.
    /// </summary>
    public void ClearMultiSelection()
    {
        if (multiSelectedItems.Count > 0)
        {
            foreach (ItemStats item in multiSelectedItems)
            {
                if (item != null)
                {
                    slots.groups[item.slot - pageChanger].interfaceObjectsByName["Highlight"].SpriteName = "item_icon_empty";
                }
            }
        }
        multiSelectedItems.Clear();
    }
}

/*
 * Drives the inventory panel. It opens and closes the panel, tracks which grid slots are selected,
 * and shows the selected item's name, rarity colour, description, stats and DNA value. It also
 * runs the equip, dissolve and trash-dissolve actions against
 * EquipsInventory.instance.equipsInventory. A slot finds its item by Index, its position in that
 * list, so each action that changes the list clears the selection and sets the populate flag. The
 * next Update that finds the grid populator active then rebuilds the grid through
 * PopulateInventoryGrid.Repopulate. Update also keeps the equip and dissolve buttons' interactable
 * state in line with the current selection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class InventoryUIManager : MonoBehaviour
{
    //Singleton, but we can have multiple, one for each scene.
    public static InventoryUIManager Instance;

    /// <summary>
    /// Update calls Repopulate on this only while it is active and enabled, so a requested rebuild
    /// waits until then.
    /// </summary>
    [SerializeField]
    private PopulateInventoryGrid gridPopulator;
    public GameObject inventoryObject;
    /// <summary>
    /// Animator of the first slot picked in the current selection; later picks sync their highlight
    /// animation to its playback time, and ClearSelected resets it to null.
    /// </summary>
    private Animator firstSelectedAnimator;
    [HideInInspector]
    public List<InventorySlot> selectedSlots;

    [Header("Button references")]
    [SerializeField]
    private Button equipButton;
    [SerializeField]
    private Button dissolveButton;
    [SerializeField]
    private Button dissolveTrashButton;

    [Header("Description references")]
    [SerializeField]
    private TextMeshProUGUI itemNameText;
    [SerializeField]
    private TextMeshProUGUI itemDescriptionText;
    [SerializeField]
    private TextMeshProUGUI itemStatsText;
    [SerializeField]
    private TextMeshProUGUI itemDnaText;
    [SerializeField]
    private GameObject dnaImage;
    /// <summary>
    /// Set by RepopulateGrid and after each action, and consumed once by Update, which rebuilds the
    /// grid and rechecks the trash button; starting true makes the first eligible frame build the
    /// grid.
    /// </summary>
    private bool populate = true;

    [Header("EventSystem prefab")]
    [SerializeField]
    private GameObject eventSystem;

    [Header("Sounds")]
    [SerializeField]
    private AudioClip[] equipSounds;
    [SerializeField]
    private AudioClip[] dissolveSounds;
    private AudioSource inventoryAudioSource;

    [Header("Item name colours")]
    [SerializeField]
    private Color normalColor = Color.white;
    [SerializeField]
    private Color uncommonColor = Color.white;
    [SerializeField]
    private Color rareColor = Color.white;
    [SerializeField]
    private Color epicColor = Color.white;
    [SerializeField]
    private Color legendaryColor = Color.white;

    void Awake()
    {
        // A second manager in the scene destroys its own object, and the first one registered
        // stays in Instance until its OnDestroy clears it.
        if (Instance == null) { Instance = this; } else { Destroy(gameObject); }

        //We assume that the inventory panel is always the second child of whatever canvas has this component
        inventoryObject = transform.GetChild(1).gameObject;
        selectedSlots = new List<InventorySlot>();

        inventoryAudioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        inventoryObject.SetActive(false);

        // Adds an EventSystem from the prefab only when no object of that name exists, since the
        // UI buttons need one to receive input.
        if (GameObject.Find("EventSystem") == null)
            Instantiate(eventSystem);

        RepopulateGrid();
        ResetTexts();
    }

    void Update()
    {
        // Checked every frame: pressing Menu, a playing cutscene, or any paused or slowed time
        // scale closes the panel and drops the selection.
        if (Input.GetButtonDown("Menu") || GameData.CutSceneIsPlaying() || Time.timeScale < 1)
        {
            inventoryObject.SetActive(false);
            ClearSelected();
        }

        if (populate && gridPopulator.isActiveAndEnabled)
        {
            gridPopulator.Repopulate();
            UpdateTrashDissolveButton();

            populate = false;
        }

        // Dissolve needs any non-empty selection, while equip needs exactly one selected non-null,
        // non-trash item plus a selected unit and group whose first unit belongs to player 0.
        if (selectedSlots.Count > 0)
        {
            dissolveButton.interactable = true;
        }
        else
        {
            dissolveButton.interactable = false;
        }

        if (selectedSlots.Count == 1)
        {
            ItemStats item = EquipsInventory.instance.equipsInventory[selectedSlots[0].Index];
            if (UnitSelection.selectedUnits.Count > 0 && UnitSelection.selectedGroup != null &&
                item != null && item.itemType != ItemType.Trash && UnitSelection.selectedUnits[0].Player == 0)
            {
                equipButton.interactable = true;
            }
            else
            {
                equipButton.interactable = false;
            }
        }
        else
        {
            equipButton.interactable = false;
        }
    }

    public void ResetTexts()
    {
        itemNameText.text = "Select an item";
        itemNameText.color = Color.white;
        itemDescriptionText.text = "";
        itemDnaText.text = "";
        itemStatsText.text = "";

        dnaImage.SetActive(false);
    }

    /// <summary>
    /// Ignored during cutscenes or slowed time, the same condition under which Update forces the
    /// panel shut.
    /// </summary>
    public void ToggleInventory()
    {
        if (GameData.CutSceneIsPlaying() || Time.timeScale < 1) { return; }

        inventoryObject.SetActive(!inventoryObject.activeSelf);
        ClearSelected();
    }

    public void RepopulateGrid()
    {
        populate = true;
    }

    /// <summary>
    /// Without Shift held, a click replaces the selection. With Shift it adds to it. A slot already
    /// selected is not added again.
    /// </summary>
    public void SelectSlot(InventorySlot slot)
    {
        if (!IsMultiselectDown())
            ClearSelected();

        // After a clear this is null, so the slot clicked here becomes the timing reference for
        // the new selection.
        if (firstSelectedAnimator == null)
        {
            firstSelectedAnimator = GetAnimator(slot);
        }

        slot.HighlightActive(true);
        // With Shift held, clicking a slot that is already selected keeps it selected and only
        // re-syncs the animations and texts.
        if (!selectedSlots.Contains(slot))
            selectedSlots.Add(slot);
        //If there's multiple, update all animators to the first selected animator.
        if (selectedSlots.Count > 1)
        {
            UpdateAllAnimators();
        }
        else
        {
            PlayAnimator(slot);
        }

        if (selectedSlots.Count == 1)
        {
            UpdateTexts(slot);
        }
        else if (selectedSlots.Count > 1)
        {
            UpdateTextsMultiple();
        }
        else
        {
            ResetTexts();
        }
    }

    public bool IsMultiselectDown()
    {
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            return true;
        else
            return false;
    }

    private void UpdateTexts(InventorySlot slot)
    {
        ItemStats item = EquipsInventory.instance.equipsInventory[slot.Index];

        itemNameText.text = item.itemFullName;
        itemNameText.color = ColorFromItemRarity(item);
        itemDescriptionText.text = item.itemDescription;
        // Missing or empty stats show as blank text.
        itemStatsText.text = string.IsNullOrEmpty(item.stats) ? "" : item.stats;
        itemDnaText.text = "Dissolve for " + item.dnaAmount.ToString() + " DNA";

        dnaImage.SetActive(true);
    }

    private void UpdateTextsMultiple()
    {
        ResetTexts();
        // Example: three selected slots worth 4, 4 and 10 DNA give "3 items selected" and
        // "Dissolve for 18 DNA"; this sum uses dnaAmount alone, without the stack multiplier
        // DissolveItem applies.
        itemNameText.text = selectedSlots.Count + " items selected";
        itemNameText.color = Color.white;

        int dnaNumber = 0;
        foreach (InventorySlot s in selectedSlots)
        {
            ItemStats item = EquipsInventory.instance.equipsInventory[s.Index];
            dnaNumber += item.dnaAmount;
        }
        itemDnaText.text = "Dissolve for " + dnaNumber.ToString() + " DNA";

        dnaImage.SetActive(true);
    }

    private void UpdateAllAnimators()
    {
        // Restarts every selected slot's highlight at the reference animator's current normalized
        // time on layer 0, so all highlights pulse in step; each slot's animator sits on its
        // second child, as in GetAnimator.
        AnimatorStateInfo currentInfo = firstSelectedAnimator.GetCurrentAnimatorStateInfo(0);
        foreach (InventorySlot s in selectedSlots)
        {
            s.transform.GetChild(1).GetComponent<Animator>().Play("ItemButtonHighlight", 0, currentInfo.normalizedTime);
        }
    }

    private void PlayAnimator(InventorySlot slot)
    {
        slot.transform.GetChild(1).GetComponent<Animator>().Play("ItemButtonHighlight", 0, 0f);
    }

    /// <summary>
    /// Unmarks and unhighlights every selected slot before emptying the list, and drops the
    /// reference animator so the next SelectSlot picks a new one.
    /// </summary>
    public void ClearSelected()
    {
        foreach (InventorySlot s in selectedSlots)
        {
            s.Selected = false;
            s.HighlightActive(false);
        }

        firstSelectedAnimator = null;
        selectedSlots.Clear();
    }

    /// <summary>
    /// Enables the trash-dissolve button at the first trash item found and returns true; with none,
    /// including an empty inventory, it disables the button and returns false, a value Update
    /// ignores.
    /// </summary>
    private bool UpdateTrashDissolveButton()
    {
        foreach (ItemStats item in EquipsInventory.instance.equipsInventory)
        {
            //Should only ever enable trash dissolve button
            if (item != null && item.itemType == ItemType.Trash)
            {
                dissolveTrashButton.interactable = true;
                return true;
            }
        }

        dissolveTrashButton.interactable = false;
        return false;
    }

    private Animator GetAnimator(InventorySlot slot)
    {
        return slot.transform.GetChild(1).GetComponent<Animator>();
    }

    /// <summary>
    /// Maps rarity tiers 1 to 5 to the serialized colours; any other value falls back to the normal
    /// colour.
    /// </summary>
    public Color ColorFromItemRarity(ItemStats item)
    {
        switch (item.itemRarity)
        {
            case ItemRarity.tier1:
                return normalColor;
            case ItemRarity.tier2:
                return uncommonColor;
            case ItemRarity.tier3:
                return rareColor;
            case ItemRarity.tier4:
                return epicColor;
            case ItemRarity.tier5:
                return legendaryColor;
            default:
                return normalColor;
        }
    }

    /// <summary>
    /// Returns at once when no unit is selected or the first one is not player 0's; only an equip
    /// that passes the checks below plays a sound and triggers the reset and rebuild.
    /// </summary>
    public void EquipSelected()
    {
        if (UnitSelection.selectedUnits.Count < 1) { return; }
        if (UnitSelection.selectedUnits[0].Player != 0) { return; }

        ItemStats item = EquipsInventory.instance.equipsInventory[selectedSlots[0].Index];

        if (UnitSelection.selectedUnits.Count > 0 && UnitSelection.selectedGroup != null &&
                item != null && item.itemType != ItemType.Trash)
        {
            //Switch the item in the inventory with what's currently in the slot being equipped to
            if (UnitSelection.selectedGroup.equips[(int)item.itemType] != null)
            {
                EquipsInventory.instance.equipsInventory[selectedSlots[0].Index] = UnitSelection.selectedGroup.equips[(int)item.itemType];
            }
            else
            {
                EquipsInventory.instance.equipsInventory[selectedSlots[0].Index] = null;
            }

            //Equip the item and get any existing item in its place
            ItemStats previousItem = (UnitSelection.selectedUnits[0] as Unit).Group.EquipItem(item);

            //Remove currently selected item from the inventory
            EquipsInventory.instance.equipsInventory.RemoveAt(selectedSlots[0].Index);
            //And if there's anything to add it with, put it in the inventory
            if (previousItem != null)
            {
                EquipsInventory.instance.equipsInventory.Add(previousItem);
            }
        }
        else { return; }

        // One clip is picked at random from the array; an empty or unassigned array plays nothing.
        if (equipSounds != null && equipSounds.Length > 0)
        {
            inventoryAudioSource.PlayOneShot(equipSounds[Random.Range(0, equipSounds.Length)]);
        }

        ClearSelected();
        ResetTexts();
        populate = true;
    }

    /// <summary>
    /// Dissolves every selected slot, then plays a dissolve sound and resets the selection, texts
    /// and grid as EquipSelected does.
    /// </summary>
    public void DissolveSelected()
    {
        //Iterate in reverse order, because indices of this list are used by the slot
        //every time we remove one it changes the index, so start at the end
        //to avoid messing this up
        foreach (InventorySlot s in selectedSlots.OrderByDescending(slot => slot.Index))
        {
            DissolveItem(s);
        }

        if (dissolveSounds != null && dissolveSounds.Length > 0)
        {
            inventoryAudioSource.PlayOneShot(dissolveSounds[Random.Range(0, dissolveSounds.Length)]);
        }

        ClearSelected();
        ResetTexts();
        populate = true;
    }
    public void DissolveTrash()
    {
        // Walks the grid's slot objects from last to first so each removal only shifts entries
        // already visited; filler slots, whose Index is at or past the list's end, are skipped.
        for (int i = gridPopulator.transform.childCount - 1; i >= 0; i--)
        {
            InventorySlot slot = gridPopulator.transform.GetChild(i).GetComponent<InventorySlot>();
            if (slot == null) { continue; }
            if (slot.Index >= EquipsInventory.instance.equipsInventory.Count) { continue; }
            if (EquipsInventory.instance.equipsInventory[slot.Index].itemType != ItemType.Trash) { continue; }

            DissolveItem(slot);
        }

        ClearSelected();
        ResetTexts();
        populate = true;
    }

    //Called by dissolve selected items and dissolve trash
    private void DissolveItem(InventorySlot slot)
    {
        // A stack counts in full: dnaAmount 5 with itemAmount 3 gives 15, while an itemAmount of 1
        // or less gives 5; the item is then removed from the list and its object destroyed.
        ItemStats item = EquipsInventory.instance.equipsInventory[slot.Index];
        //Add dna to the count if the item stack only have one. Multiple if many items in stack
        int dnaOfStack = item.itemAmount > 1 ? (item.dnaAmount * item.itemAmount) : item.dnaAmount;
        //Add to steam metrics
        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
        {
            // Stats are reported only while Steam is initialized and the stats instance exists;
            // player 0 gets the DNA either way.
            SteamStatsAndAchievements.instance.AddDnaCount(dnaOfStack);
        }
        //Actually remove the item and give the DNA to the local player
        EquipsInventory.instance.equipsInventory.RemoveAt(slot.Index);
        GameData.players[0].AddDna(dnaOfStack);
        Destroy(item.gameObject);
    }

    /// <summary>
    /// Writes each non-null item's list position into its slot field so it matches the Index the
    /// rebuilt grid gives its slot; null entries are skipped.
    /// </summary>
    public void CalculateNewItemIndices()
    {
        for (int i = 0; i < EquipsInventory.instance.equipsInventory.Count; i++)
        {
            if (EquipsInventory.instance.equipsInventory[i] != null)
            {
                EquipsInventory.instance.equipsInventory[i].slot = i;
            }
        }
    }

    private void OnDestroy()
    {
        // Clears the static reference only if it still points here, so a destroyed duplicate
        // cannot unset the live manager.
        if (Instance == this) { Instance = null; }
    }
}

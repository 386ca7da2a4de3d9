using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inventory item slot.
/// </summary>
public class InventorySlot : MonoBehaviour
{
    public bool HasItem;
    public Image SlotImage;

    /// <summary>
    /// Used to link this object to a slot in the EquipsInventory's equipment list.
    /// </summary>
    public int Index = -1;

    /// <summary>
    /// Controls the time between two clicks detected as a double-click.
    /// </summary>
    private float doubleClickSensitivity = .5f;
    [SerializeField] private GameObject highlightObject;

    private bool selected;

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            selected = value;
        }
    }

    private float clickTime;

    public void HighlightActive(bool b)
    {
        if (highlightObject != null)
        {
            highlightObject.SetActive(b);
        }
    }

    /// <summary>
    /// Resets the doubleclick timer so that drag and drop does not trigger the equip function.
    /// </summary>
    public void ResetDoubleClick()
    {
        clickTime = 0;
    }

    /// <summary>
    /// Called when clicked.
    /// If two clicks occur within the required time, the item is equipped.
    /// </summary>
    public void SlotPressed()
    {
        // A slot past the end of the list is empty, so clicking it clears the selection.
        if (Index >= EquipsInventory.instance.equipsInventory.Count)
        {
            InventoryUIManager.Instance.ClearSelected();
            InventoryUIManager.Instance.ResetTexts();
            return;
        }

        InventoryUIManager.Instance.SelectSlot(this);
        HighlightActive(true);
        selected = true;
        // Holding the multiselect key turns a quick second click into a plain selection instead of
        // an equip.
        if ((Time.time - clickTime <= doubleClickSensitivity) && !InventoryUIManager.Instance.IsMultiselectDown())
        {
            InventoryUIManager.Instance.EquipSelected();
        }
        // Stored after the check so the first click of a pair only starts the timer.
        clickTime = Time.time;
    }
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Inventory items' drag and drop logic.
/// </summary>
public class InventorySlotDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
{
    /// <summary> The item currently being dragged. </summary>
    public static ItemStats draggedItem;
    /// <summary> Prefab to display as an alternative mouse pointer when dragging. </summary>
    [SerializeField] private GameObject dragObjectPrefab;
    /// <summary> The amount to scale the pointer image. </summary>
    [SerializeField] private float dragImageScalar = .75f;
    /// <summary> Inventory slot that this object is bound to. </summary>
    private InventorySlot slot;
    /// <summary> The actual instance of the drag image. </summary>
    private RectTransform dragImage;

    /// <summary>
    /// Used for initialization.
    /// </summary>
    private void Start()
    {
        // Try to get a reference to the linked slot.
        slot = GetComponentInParent<InventorySlot>();
        // If there is no linked slot, this failed and this object should be turned off.
        if(slot == null)
        {
            // Without a slot, every drag callback would dereference null.
            this.enabled = false;
        }
    }

    /// <summary>
    /// Callback for beginning a drag event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Reset any item selections since we are moving things around.
        InventoryUIManager.Instance.ClearSelected();
        // Reset the double click detection to ensure that dragging an item does not trigger equipping it.
        slot.ResetDoubleClick();
        // Populate the "dragged item" with the dragged item so that we know what we are dragging.
        draggedItem = null;
        if (slot.HasItem)
        {
            // draggedItem is static and is cleared at the start of every drag, so an empty-slot
            // drag carries no item.
            GetSlotItem();
            // Create a new drag image object from the prefab.
            dragImage = Instantiate(dragObjectPrefab, InventoryUIManager.Instance.transform).transform as RectTransform;
            // Scale the drag image to be smaller than the inventory image.
            dragImage.sizeDelta = (slot.transform as RectTransform).sizeDelta * dragImageScalar;
            // Show the slot's image as the drag image.
            dragImage.GetComponent<Image>().sprite = slot.SlotImage.sprite;
        }
    }

    /// <summary>
    /// Called for each frame of dragging.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnDrag(PointerEventData eventData)
    {
        // Make sure we are actually dragging something before we try to move the drag image.
        if (dragImage != null)
        {
            dragImage.position = Input.mousePosition;
        }
    }

    /// <summary>
    /// Called when dragging ends.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnEndDrag(PointerEventData eventData)
    {
        // Dragging is done, so delete the drag image.
        if (dragImage != null)
        {
            Destroy(dragImage.gameObject);
        }
    }

    /// <summary>
    /// Called when the dragged item is "dropped" in a slot that accepts drops.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnDrop(PointerEventData eventData)
    {
        // Make sure we are actually dragging something.
        if (dragImage != null)
        {
            // Dragging is done, so delete the drag image.
            Destroy(dragImage.gameObject);
        }

        // If we drop something into its own original slot, nothing at all should happen.
        if(draggedItem == null || slot.Index == draggedItem.slot)
        {
            // Items are matched through ItemStats.slot, which must equal their list index;
            // RepopulateGrid is expected to keep that true.
            return;
        }
        // If we drop something into a blank slot, the item in the original slot should move to the new slot.
        if (!slot.HasItem)
        {
            // A blank slot sits past the list end, so the item is moved to the end instead of to
            // that exact position.
            EquipsInventory.instance.equipsInventory.RemoveAt(draggedItem.slot);
            EquipsInventory.instance.equipsInventory.Add(draggedItem);
            InventoryUIManager.Instance.RepopulateGrid();
        }
        // If we drop something into an occupied slot, the items should swap places.
        else
        {
            // The swap works in two steps so each index stays valid.
            ItemStats temp = EquipsInventory.instance.equipsInventory[slot.Index];
            EquipsInventory.instance.equipsInventory.RemoveAt(draggedItem.slot);
            EquipsInventory.instance.equipsInventory.Insert(draggedItem.slot, temp);
            EquipsInventory.instance.equipsInventory.RemoveAt(slot.Index);
            // temp.slot is the drop slot's index, because temp came from
            // equipsInventory[slot.Index].
            EquipsInventory.instance.equipsInventory.Insert(temp.slot, draggedItem);
            InventoryUIManager.Instance.RepopulateGrid();
        }
    }

    /// <summary>
    /// Gets the item in the slot and stores it in the "dragged item" to know what was dragged.
    /// </summary>
    private void GetSlotItem()
    {
        draggedItem = EquipsInventory.instance.equipsInventory[slot.Index];
    }

}

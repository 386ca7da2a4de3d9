/*
 * Drives one name label: each frame it sizes its rect to the text's preferred size and moves to
 * the screen projection of its linked entry's position. When that entry turns inactive, it asks
 * CanvasItemNameManager to rebuild all labels.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemNameLink : MonoBehaviour {

    public TextMeshProUGUI NameText;

    private ItemNameGUI linkedItemNameGUI;

    private RectTransform rectTransform;

    private float spawnTime;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (linkedItemNameGUI != null)
        {
            rectTransform.sizeDelta = new Vector2(NameText.preferredWidth,NameText.preferredHeight);

            transform.position = CanvasItemNameManager.Instance.cam.WorldToScreenPoint(linkedItemNameGUI.position);
        }
    }

    void LateUpdate()
    {
        if (linkedItemNameGUI.active == false)
        {
            CanvasItemNameManager.Instance.Refresh();
        }
    }

    public void Link(ItemNameGUI itemNameGUI)
    {
        linkedItemNameGUI = itemNameGUI;

        // The text color comes from the item's rarity.
        NameText.color = InventoryUIManager.Instance.ColorFromItemRarity(itemNameGUI.item);

        spawnTime = Time.time;
    }
}

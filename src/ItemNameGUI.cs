/*
 * Creates and maintains the floating name label for one item. Initialize adds a new group under
 * the shared interface object of ItemNames, starts it hidden, sets its name, rarity color and
 * position, and refreshes CanvasItemNameManager. SetActive keeps ItemNames.itemNames holding
 * exactly the visible labels, and ItemNames.UpdateItemNames refreshes those.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemNameGUI : MonoBehaviour
{
	private InterfaceGroup itemNameGroup;
	[HideInInspector]
	public InterfaceObject itemName;
	private InterfaceObject itemNameText;
	public Vector3 position = Vector3.zero;
	[HideInInspector]
	public ItemStats item;
	private Transform itemNameBody;
	private Transform itemTextBody;
	public bool active;

	public void Initialize(ItemStats item)
	{
		this.item = item;
		// Without ItemNames or its interface object, no label group is created, and the other
		// methods then have no group to use.
		if(ItemNames.Instance == null)
		{
			Debug.LogError("ItemNames Script not been set!");
			return;
		}

		if(ItemNames.Instance.itemNameInterfaceObject == null)
		{
			Debug.LogError("itemNameInterfaceObject variable in ItemNames Script not been set!");
			return;
		}
		itemNameGroup = ItemNames.Instance.itemNameInterfaceObject.AddANewGroup();
		itemName = itemNameGroup.interfaceObjectsByName["ItemNamesBG"];
		itemNameText = itemNameGroup.interfaceObjectsByName["ItemNamesText"];
		itemNameBody = itemName.transform;
		itemTextBody = itemNameText.transform;
		SetActive(false);
		itemNameText.Text = item.itemName;
		UpdateHealth();
		UpdateColor();
		UpdatePosition();
		CanvasItemNameManager.Instance.Refresh();
	}

	public void SetActive(bool active)
	{
		// The list changes only when the state actually flips, so repeated calls add no
		// duplicates.
		if(active && this.active != active)
		{
            ItemNames.Instance.itemNames.Add(this);
		}
		else if(this.active != active)
		{
            ItemNames.Instance.itemNames.Remove(this);
		}
		itemNameGroup.SetActive(active,true);
		this.active = active;
	}

	public void UpdateHealth()
	{
	}

	public void UpdatePosition()
	{
		// Copies the item's world position into position.
		position = item.transform.position;
	}

	public void UpdateColor()
	{
		switch(item.itemRarity)
		{
			case ItemRarity.tier1:
				itemNameText.Color = new Color(1f, 1f, 1f);
				break;
			case ItemRarity.tier2:
				itemNameText.Color = new Color(0.12f, 1f, 0f);
				break;						
			case ItemRarity.tier3:
				itemNameText.Color = new Color(0f, 0.44f, 0.87f);
				break;						
			case ItemRarity.tier4:
				itemNameText.Color = new Color(0.64f, 0.21f, 0.93f);
				break;						
			case ItemRarity.tier5:
				itemNameText.Color = new Color(1f, 0.50f, 0f);
				break;
		}
		// Turns both parts of the label on only when both are off.
		if(!itemName.Active && !itemNameText.Active)
		{
			itemName.Active = true;
			itemNameText.Active = true;
		}
	}
}

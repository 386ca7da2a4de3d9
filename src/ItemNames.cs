/*
 * Keeps the latest instance reachable, holds the interface object that item labels are added to,
 * and refreshes the listed labels, skipping destroyed ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemNames : MonoBehaviour
{

	public static ItemNames Instance
	{
		get;
		private set;
	}

	private void Awake()
	{
		Instance = this;
	}

	public InterfaceObject itemNameInterfaceObject;
	public List<ItemNameGUI> itemNames = new List<ItemNameGUI>();

	public void UpdateItemNames()
	{
		foreach(ItemNameGUI itemname in itemNames)
		{
			if(itemname)
			{
				itemname.UpdatePosition();
				itemname.UpdateColor();
			}
		}
	}
}

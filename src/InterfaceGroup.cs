/*
 * Holds a template set of interface objects that the interface copies into a grid of instances.
 * Clone builds a new GameObject under the parent interface and clones each member into it, filling
 * a fresh name lookup. Members that resize by another group member go under that member, with a
 * second pass for parents cloned later. SetActive passes the state on to every member.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class InterfaceGroup :MonoBehaviour
{
	[SerializeField]
	public List<string> uiPartNames = new List<string>();
	[SerializeField]
	public List<InterfaceObject> interfaceObjects = new List<InterfaceObject>();
	public Dictionary<string, InterfaceObject> interfaceObjectsByName = new Dictionary<string, InterfaceObject>();
	[SerializeField]
	public int amount = 1;
	[SerializeField]
	public int rows = 1;
	[SerializeField]
	public Vector3 offset = Vector3.zero;
	[SerializeField]
	public Vector3 nextRow = Vector3.zero;
	[SerializeField]
	public int scaleBy = -1;

	public InterfaceObject parentInterface;

	public InterfaceGroup Clone()
	{
		GameObject obj = new GameObject();

		obj.name = "TemporaryInterfaceGroup";
		obj.transform.parent = parentInterface.transform;
		obj.transform.localPosition = transform.localPosition;
		InterfaceGroup clone = obj.AddComponent<InterfaceGroup>();
		clone.uiPartNames = new List<string>(uiPartNames);

		clone.interfaceObjects = new List<InterfaceObject>();
		clone.parentInterface = parentInterface;
		foreach(InterfaceObject g in interfaceObjects)
		{
			InterfaceObject groupObject = g.Clone();
			Vector3 tempPos = groupObject.transform.position;

			groupObject.group = clone;

			if(groupObject.ResizeType == ResizeType.Object && groupObject.ResizeByGroupObject)
			{
				groupObject.ResizeByObjectName = clone.uiPartNames[groupObject.ResizeByObject];

				// Only members cloned so far can be found, and the index recorded is the one this
				// member gets when it is added below.
				InterfaceObject parentObject = clone.interfaceObjects.Find(m=>m.name == groupObject.ResizeByObjectName);

				if(parentObject != null)
				{
					if(!parentObject.childs.Exists(m=>m == clone.interfaceObjects.Count))
					{
						parentObject.childs.Add(clone.interfaceObjects.Count);
					}
				}
			}

			if(!groupObject.ResizeByGroupObject)
			{
				groupObject.transform.parent = obj.transform;
				groupObject.transform.position = tempPos;
			}
			else
			{
				// If the parent element has not been cloned yet, the element is placed under the
				// group for now and moved under its parent once every element is cloned.
				InterfaceObject resizeParent;
				if(clone.interfaceObjectsByName.TryGetValue(clone.uiPartNames[groupObject.ResizeByObject], out resizeParent))
					groupObject.transform.parent = resizeParent.transform;
				else
					groupObject.transform.parent = obj.transform;
				groupObject.transform.position = tempPos;
			}
			groupObject.Sprite = null;

			clone.interfaceObjects.Add(groupObject);
			// Names must be unique within the group, or Add throws.
			clone.interfaceObjectsByName.Add(clone.interfaceObjects[clone.interfaceObjects.Count-1].name, clone.interfaceObjects[clone.interfaceObjects.Count-1]);


		}
		// Members left under the group object because their resize parent was cloned later are
		// moved under that parent now.
		foreach(InterfaceObject groupObject in clone.interfaceObjects)
		{
			InterfaceObject resizeParent;
			if(groupObject.ResizeByGroupObject && groupObject.transform.parent == obj.transform
				&& clone.interfaceObjectsByName.TryGetValue(clone.uiPartNames[groupObject.ResizeByObject], out resizeParent))
			{
				groupObject.transform.parent = resizeParent.transform;
			}
		}
		return clone;
	}

	public void SetActive(bool value, bool children = false)
	{
		for(int i = 0; i < interfaceObjects.Count; i++)
		{
			interfaceObjects[i].SetActive(value, false);
		}
	}
}

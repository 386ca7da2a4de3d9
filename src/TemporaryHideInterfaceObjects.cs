/*
 * Deactivates every InterfaceObject in the inspector-filled list once, when the component starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class TemporaryHideInterfaceObjects : MonoBehaviour {

	public List<InterfaceObject> objects = new List<InterfaceObject>();

	void Start() {
		foreach (InterfaceObject iObject in objects) {
			iObject.SetActive(false, true);
		}
	}
}

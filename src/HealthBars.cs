/*
 * Keeps the last awakened component in a static and, on request, sends the list's count to the
 * canvas life bar manager, then repositions and refreshes each bar by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HealthBars : MonoBehaviour {
	public static HealthBars Instance {
		get;
		private set;
	}

	public InterfaceObject healthBarInterfaceObject;
	public List<HealthBarGUI> healthBars = new List<HealthBarGUI>();

	private void Awake() {
		Instance = this;
	}

	public void UpdateHealthBars() {
		// The count goes out before the loop, ahead of any per-index UpdateLifeBar call.
		CanvasLifeBarManager.Instance.UpdateLifeBarCount(this.healthBars.Count);
		for (int i = 0; i < healthBars.Count; i++) {
			this.healthBars[i].UpdatePosition();
			CanvasLifeBarManager.Instance.UpdateLifeBar(i);
		}
	}
}

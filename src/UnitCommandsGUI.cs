/*
 * Wires four command buttons to stop, hold, retreat-to-hive and attack-move actions on the
 * selected units. The buttons show only while the selected group's first member is a Unit rather
 * than a Building, bcGUI's build button is not pressed, and every selected object belongs to
 * player 0. Tooltips include the key bound in Options, and cached KeyCodes let Update rebuild a
 * tooltip only when its binding changes. The hold, retreat and stop key shortcuts are polled
 * inside the same visibility check, so they act only while the buttons would be shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitCommandsGUI : MonoBehaviour {

	[SerializeField]
	private InterfaceObject stopButton;
	[SerializeField]
	private InterfaceObject holdButton;
	[SerializeField]
	private InterfaceObject backtoHiveButton;
	[SerializeField]
	private InterfaceObject attackMoveButton;

	public BuildingConstructionGUI bcGUI;
	public BuildingCommandsGUI bcomGUI;

	void Awake() {
		stopButton.pressed += StopPressed;
		holdButton.pressed += HoldPressed;
		backtoHiveButton.pressed += BackToHivePressed;
		attackMoveButton.pressed += AttackMovePressed;
		// These cached bindings are compared against Options each frame to detect rebinding.
		stop = (KeyCode)Options.instance.stopKey;
		hold = (KeyCode)Options.instance.holdKey;
		retreat = (KeyCode)Options.instance.retreatKey;
		attack = (KeyCode)Options.instance.attackMoveKey;
		stopButton.tooltip = "Stop (" + (KeyCode)Options.instance.stopKey + ") " + "\n \nOrders selected units to stop";
		holdButton.tooltip = "Hold (" + (KeyCode)Options.instance.holdKey + ") " + "\n\nSelected unit will hold ground and not attack";
		backtoHiveButton.tooltip = "Retreat to Hive (" + (KeyCode)Options.instance.retreatKey + ") " + "\n\nRetreat to the closest Hive to heal with increased movement speed";
		attackMoveButton.tooltip = "Attack Move (" + (KeyCode)Options.instance.attackMoveKey + ") " + "\n\nMove to a location while attacking any hostile units on the way";
	}
	KeyCode stop;
	KeyCode hold;
	KeyCode retreat;
	KeyCode attack;
	void Update () {
		// A binding changed in Options rebuilds the tooltip once, and the cache update then stops
		// further rebuilds until the next change.
		if ((int)stop != Options.instance.stopKey) {
			stopButton.tooltip = "Stop (" + (KeyCode)Options.instance.stopKey + ") " + "\n \nOrders selected units to stop";
			stop = (KeyCode)Options.instance.stopKey;
		}
		if ((int)hold != Options.instance.holdKey) {
			holdButton.tooltip = "Hold (" + (KeyCode)Options.instance.holdKey + ") " + "\n\nSelected unit will hold ground and not attack";
			hold = (KeyCode)Options.instance.holdKey;
		}
		if ((int)retreat != Options.instance.retreatKey) {
			backtoHiveButton.tooltip = "Retreat to Hive (" + (KeyCode)Options.instance.retreatKey + ") " + "\n\nRetreat to the closest Hive to heal with increased movement speed";
			retreat = (KeyCode)Options.instance.retreatKey;
		}
		if ((int)attack != Options.instance.attackMoveKey) {
			attackMoveButton.tooltip = "Attack Move (" + (KeyCode)Options.instance.attackMoveKey + ") " + "\n\nMove to a location while attacking any hostile units on the way";
			attack = (KeyCode)Options.instance.attackMoveKey;
		}

		// All conditions must hold: a non-empty selection, a non-empty selected group whose first
		// member has no Building component but does have a Unit component, and no building
		// placement in progress.
		if (UnitSelection.selectedUnits.Count > 0 && UnitSelection.selectedGroup != null && UnitSelection.selectedGroup.Units.Count > 0 && UnitSelection.selectedGroup.Units[0].GetComponent<Building>() == null && !bcGUI.buildButtonPressed && UnitSelection.selectedGroup.Units[0].GetComponent<Unit>() != null) {
			foreach (HiveObject unit in UnitSelection.selectedUnits) {
				// One selected object owned by any other player hides all four buttons and returns
				// before any shortcut is handled.
				if (unit.Player != 0) {
					stopButton.SetActive(false, false);
					holdButton.SetActive(false, false);
					backtoHiveButton.SetActive(false, false);
					attackMoveButton.SetActive(false, false);
					return;
				}
			}
			if (Controls.holdKey) {
				HoldPressed();
			}
			if (Controls.retreatKey) {
				BackToHivePressed();
			}
			if (Controls.stopKey) {
				StopPressed();
			}


			// The Active checks skip calling SetActive on buttons that are already shown.
			if (!stopButton.Active) {
				stopButton.SetActive(true, false);
			}
			if (!holdButton.Active) {
				holdButton.SetActive(true, false);
			}
			if (!backtoHiveButton.Active) {
				backtoHiveButton.SetActive(true, false);
			}
			if (!attackMoveButton.Active) {
				attackMoveButton.SetActive(true, false);
			}
		} else {
			stopButton.SetActive(false, false);
			holdButton.SetActive(false, false);
			backtoHiveButton.SetActive(false, false);
			attackMoveButton.SetActive(false, false);
		}
	}

	/// <summary>
	/// Only arms attack-move mode on UnitSelection and switches to the attack cursor with a hotspot
	/// of (30, 30); no unit is ordered here.
	/// </summary>
	void AttackMovePressed() {
		UnitSelection.Instance.attackMove = true;
		UnitSelection.Instance.SetCursor(UnitSelection.Instance.attackCursor, new Vector2(30, 30));
	}

	void StopPressed() {
		foreach (Unit unit in UnitSelection.selectedUnits) {
			unit.Stop();
		}
	}
	void HoldPressed() {
		foreach (Unit unit in UnitSelection.selectedUnits) {
			unit.Hold();
		}
	}
	void BackToHivePressed() {
		// Iterates over a copy, so the loop is unaffected if BackToHive changes
		// UnitSelection.selectedUnits while it runs.
		foreach (Unit unit in new List<HiveObject>(UnitSelection.selectedUnits)) {
			unit.BackToHive();
		}
	}
}

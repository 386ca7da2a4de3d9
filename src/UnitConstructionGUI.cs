/*
 * Shows one production button per unit group type that can currently be built and sends each press
 * to UnitConstructionManager.BuildUnit. Awake maps eight types to their buttons, subscribes the
 * press handlers and hides everything. Each frame, Update hides all eight buttons and shows again
 * only those in the manager's current buildable set, so the visible buttons track the manager's
 * latest answer. Types without a mapped button are ignored. GetSelectedBuilding yields a building
 * only when it is the sole selected object and fully built, and the cancel logic relies on it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitConstructionGUI : MonoBehaviour {

	[SerializeField]
	private InterfaceObject workerButton;
	[SerializeField]
	private InterfaceObject hiveQueenButton;
	[SerializeField]
	private InterfaceObject legionnaireButton;
	[SerializeField]
	private InterfaceObject hunterButton;
	[SerializeField]
	private InterfaceObject medicButton;
	[SerializeField]
	private InterfaceObject waspButton;
	[SerializeField]
	private InterfaceObject avatarButton;
	[SerializeField]
	private InterfaceObject rhinoButton;
	[SerializeField]
	private InterfaceObject cancelBuildButton;

	/// <summary>
	/// Assigned in Awake but not read. Update uses the manager's set directly.
	/// </summary>
	HashSet<UnitGroupTypes> currentlyBuildableUnits;

	/// <summary>
	/// Filled once in Awake, and ActivateButtons uses it to turn a buildable type into the button
	/// it toggles.
	/// </summary>
	Dictionary<UnitGroupTypes, InterfaceObject> ButtonsByType { get; set; }

	private void Awake() {
		currentlyBuildableUnits = new HashSet<UnitGroupTypes>();
		ButtonsByType = new Dictionary<UnitGroupTypes, InterfaceObject>();
		ButtonsByType.Add(UnitGroupTypes.Worker, workerButton);
		ButtonsByType.Add(UnitGroupTypes.HiveQueen, hiveQueenButton);
		ButtonsByType.Add(UnitGroupTypes.LegionnaireSquad, legionnaireButton);
		ButtonsByType.Add(UnitGroupTypes.HunterSquad, hunterButton);
		ButtonsByType.Add(UnitGroupTypes.Medic, medicButton);
		ButtonsByType.Add(UnitGroupTypes.Wasp, waspButton);
		ButtonsByType.Add(UnitGroupTypes.Avatar, avatarButton);
		ButtonsByType.Add(UnitGroupTypes.Rhino, rhinoButton);

		workerButton.pressed += WorkerPressed;
		hiveQueenButton.pressed += HiveQueenPressed;
		legionnaireButton.pressed += LegionnairePressed;
		hunterButton.pressed += HunterPressed;
		medicButton.pressed += MedicPressed;
		waspButton.pressed += WaspPressed;
		avatarButton.pressed += AvatarPressed;
		rhinoButton.pressed += RhinoPressed;

		// Buttons start hidden until the first Update asks the manager what is buildable.
		HideAllButtons();
	}

	void WorkerPressed() {
		UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Worker);
	}
	void HiveQueenPressed() {
		UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.HiveQueen);
	}
	void LegionnairePressed() {
		UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.LegionnaireSquad);
	}
	void HunterPressed() {
		UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.HunterSquad);
	}
	void MedicPressed() {
		UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Medic);
	}
	void WaspPressed() {
		UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Wasp);
	}
	void AvatarPressed() {
		UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Avatar);
	}
	void RhinoPressed() {
		UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Rhino);
	}
	/// <summary>
	/// Passes null to CancelUnit when the selection is not a single, fully constructed building.
	/// </summary>
	void CancelBuildPressed() {
		Building building = GetSelectedBuilding();
		UnitConstructionManager.Instance.CancelUnit(building);
	}
	

	void HideAllButtons() {
		workerButton.SetActive(false, false);
		hiveQueenButton.SetActive(false, false);
		legionnaireButton.SetActive(false, false);
		hunterButton.SetActive(false, false);
		medicButton.SetActive(false, false);
		waspButton.SetActive(false, false);
		avatarButton.SetActive(false, false);
		rhinoButton.SetActive(false, false);
	}

	void Update() {
		HashSet<UnitGroupTypes> newBuildables = UnitConstructionManager.Instance.GetCurrentlyBuildableUnits();

		// Hiding first and then showing means a type dropped from the set disappears within one
		// frame: the set {Worker, Wasp} leaves exactly those two buttons visible.
		HideAllButtons();
		ActivateButtons(newBuildables);
	}

	/// <summary>
	/// Passing activate as false hides the listed buttons instead, and ContainsKey skips types with
	/// no button rather than throwing.
	/// </summary>
	void ActivateButtons(HashSet<UnitGroupTypes> types, bool activate = true) {
		foreach (UnitGroupTypes type in types) {
			if (ButtonsByType.ContainsKey(type)) {
				ButtonsByType[type].SetActive(activate, false);
			}
		}
	}

	/// <summary>
	/// Shows the cancel button only when the selected finished building has at least one unit in
	/// UnitsUnderConstruction, and does nothing if the button is already active.
	/// </summary>
	void ActivateCancel(bool activate = true) {
		Building building = GetSelectedBuilding();
		if (building != null) {
			if (building.UnitsUnderConstruction.Count != 0) {
				if (!cancelBuildButton.Active) {
					cancelBuildButton.SetActive(true, false);
				}
			}
		}
		
	}

	public Building GetSelectedBuilding() {
		List<HiveObject> units = UnitSelection.selectedUnits;
		// Multi-selections and single non-building selections return null, even when they include
		// a building.
		if (units.Count == 1 && units[0] is Building) {
			Building building = (units[0] as Building);
			// A building still under construction is treated the same as no building.
			if (building != null && building.FullyConstructed) {
				return building;
			}

		}
		return null;
	}
}

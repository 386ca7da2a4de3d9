/*
 * Drives the destroy button and the production bar for a single selected, fully built building.
 * GetSelectedBuilding finds that building each frame; Update shows the destroy button only for
 * buildings of player 0 and lets UpdateBar show progress for the unit at the front of the
 * building's queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingCommandsGUI : MonoBehaviour
{
    [SerializeField]
    private InterfaceObject destroyBuildingButton;

    
    [SerializeField]
    private GUIBar unitUnderConstructionBar;

    private void Awake()
    {
        // The handler is attached once here, and the button starts hidden until a building is
        // selected.
        this.destroyBuildingButton.pressed += new InterfaceObject.Pressed(this.DestroyBuildingPressed);

        this.destroyBuildingButton.SetActive(false, false);
    }
	
    void Update() {
        Building selectedBuilding = this.GetSelectedBuilding();

        // Buildings of any other player hide the button, and UpdateBar hides the bar for them
        // because it requires player 0.
        if (selectedBuilding != null && selectedBuilding.Player != 0)
        {
            this.UpdateBar(selectedBuilding);
            if (this.destroyBuildingButton.Active) 
            {
                this.destroyBuildingButton.SetActive(false, false);
            }
            return;
        }
        if (selectedBuilding != null && !this.destroyBuildingButton.Active) 
        {
            this.destroyBuildingButton.SetActive(true, false);
        }
        else if (selectedBuilding == null && this.destroyBuildingButton.Active) 
        {
            this.destroyBuildingButton.SetActive(false, false);
        }

        this.UpdateBar(selectedBuilding);
    }

    private void UpdateBar(Building selectedBuilding)
    {
        if (selectedBuilding != null && selectedBuilding.Player == 0)
        {
            Queue<UnitUnderConstruction> constructionQueue = selectedBuilding.UnitsUnderConstruction;
            if (constructionQueue != null && constructionQueue.Count > 0)
            {
                UnitUnderConstruction unit = constructionQueue.Peek();
                if (!unit.FullyConstructed && this.unitUnderConstructionBar != null)
                {
                    this.unitUnderConstructionBar.enabled = true;
                    // PercentDone runs from 0 to 1 and the bar expects a percentage, so 0.35 shows
                    // as 35.
                    this.unitUnderConstructionBar.Value = unit.PercentDone * 100.0f;
                    return;
                }
            }
        }
        if (this.unitUnderConstructionBar != null)
        {
            this.unitUnderConstructionBar.enabled = false;
        }
    }

    private void DestroyBuildingPressed()
    {
        Building building = GetSelectedBuilding();
        Destroy(building.gameObject);
        Destroy(building);
        // Removing the building from the selection makes GetSelectedBuilding return null next
        // frame, which hides the button.
        UnitSelection.selectedUnits.Remove(building);
    }

    public Building GetSelectedBuilding()
    {
        List<HiveObject> selectedUnits = UnitSelection.selectedUnits;
        // A multi-selection, a non-building or a building still under construction all yield null.
        if (selectedUnits.Count == 1 && selectedUnits[0] is Building)
        {
            Building building = selectedUnits[0] as Building;
            if (building != null && building.FullyConstructed)
            {
                return building;
            }
        }
        return null;
    }
}

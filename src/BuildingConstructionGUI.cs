/*
 * Drives the build menu: it shows a Build button while the selected unit group can build and
 * belongs to player 0, opens or closes a row of building buttons when that button is clicked or
 * the build key is pressed, and starts placement when a building button is pressed. Each building
 * handler first checks that player 0 can afford the prefab's food and mineral costs, playing an
 * advisor line and stopping if not. Otherwise it clears any object already being placed, spawns a
 * copy of the prefab at the mouse position, and hands it and the builder group to the
 * BuildingPlacement component on the main camera. Awake must run before Update, since it caches
 * the build key and wires the button events.
 */
using UnityEngine;

public class BuildingConstructionGUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at whichever instance woke last.
    /// </summary>
    public static BuildingConstructionGUI instance;

    [SerializeField]
    public Transform hiveBuilding;
    [SerializeField]
    public Transform barracksBuilding;
    [SerializeField]
    public Transform workerdenBuilding;
    [SerializeField]
    public Transform turretBuilding;
    [SerializeField]
    public Transform[] burrowBuildings;

    [SerializeField]
    private InterfaceObject barracksButton;
    [SerializeField]
    private InterfaceObject hiveButton;
    [SerializeField]
    private InterfaceObject workerdenButton;
    [SerializeField]
    private InterfaceObject buildButton;
    [SerializeField]
    private InterfaceObject turretButton;
    [SerializeField]
    private InterfaceObject burrowButton;

    /// <summary>
    /// Whether the row of building buttons is open. Clicking Build or pressing the build key flips
    /// it, and Update resets it to false whenever no usable builder is selected, so the row starts
    /// closed next time.
    /// </summary>
    public bool buildButtonPressed = false;

    /// <summary>
    /// Build key as of the last tooltip update, kept so Update can spot a change in the options and
    /// rebuild the Build tooltip.
    /// </summary>
    KeyCode build;

    /// <summary>
    /// Plays the voice line when a building can't be afforded.
    /// </summary>
    public AdvisorAudio testi;

    private void Awake()
    {
        instance = this;

        // Options.instance must already be assigned when this Awake runs, or this line throws.
        build = (KeyCode)Options.instance.buildKey;

        // Each button's pressed event is routed to its handler here, so clicks do nothing until
        // Awake has run.
        barracksButton.pressed += BarracksPressed;
        hiveButton.pressed += HivePressed;
        workerdenButton.pressed += WorkerdenPressed;
        buildButton.pressed += BuildPressed;
        turretButton.pressed += TurretPressed;
        burrowButton.pressed += BurrowPressed;

        buildButton.tooltip = "Build (" + (KeyCode)Options.instance.buildKey + ") \n \nOpens menu with Buildings";
        barracksButton.tooltip = "Barracks \n \nUsed to spawn light infantry  \n \nCost 100 Minerals";
        hiveButton.tooltip = "Hive \n\nPrimary Structure \nUsed to spawn Workers and receive gathered resources.\nCan heal friendly units.\n\nCost 150 Minerals";
        workerdenButton.tooltip = "Worker Den \n\nCan be used to store resources. \nUsed to upgrade units and buildings.\n\nCost 100 Minerals";
        turretButton.tooltip = "Turret \n\nDefensive Structure \nAttacks nearby enemies with a ranged attack \n\nCost 50 Minerals";
        burrowButton.tooltip = "Burrow \n\nHouses 35 insectoids\nCost X Minerals";
    }

    /// <summary>
    /// Returns the current selection only if it can take the Build task, otherwise null. Every
    /// handler and Update call this each time, so they always see the live selection.
    /// </summary>
    UnitGroup GetAvailableBuilder()
    {
        if(UnitSelection.selectedGroup != null && UnitSelection.selectedGroup.CanDoTask(UnitTasks.Build))
        {
            return UnitSelection.selectedGroup;
        }
        return null;
    }

    private void Update()
    {
        // The tooltip embeds the key name, so it is rebuilt only when the configured key differs
        // from the cached one.
        if(build != (KeyCode)Options.instance.buildKey)
        {
            buildButton.tooltip = "Build (" + (KeyCode)Options.instance.buildKey + ") \n \nOpens menu with Buildings";
            build = (KeyCode)Options.instance.buildKey;
        }
        

        UnitGroup selectedUnitGroup = GetAvailableBuilder();
        // Only player 0's groups get the build menu; a selected group owned by any other player
        // hides everything, as if nothing were selected.
        if (selectedUnitGroup != null && selectedUnitGroup.Player == 0)
        {
            
            if (!buildButton.Active)
            {
                buildButton.SetActive(true);
            }
            // The key goes through the same toggle as a click, so pressing it once opens the row
            // and pressing it again closes it.
            if (Controls.buildKey)
            {
                BuildPressed();

            }
            // Each button's Active flag is checked before SetActive is called, so SetActive runs
            // only when the visibility actually changes, not every frame.
            if (buildButtonPressed == true)
            {
                if (!barracksButton.Active)
                {
                    barracksButton.SetActive(true);
                }
                if (!hiveButton.Active)
                {
                    hiveButton.SetActive(true);
                }
                if (!workerdenButton.Active)
                {
                    workerdenButton.SetActive(true);
                }
                if (!turretButton.Active)
                {
                    turretButton.SetActive(true);
                }
                if (!burrowButton.Active)
                {
                    burrowButton.SetActive(true);
                }
            }
            else
            {
                if (barracksButton.Active)
                {
                    barracksButton.SetActive(false);
                }
                if (hiveButton.Active)
                {
                    hiveButton.SetActive(false);
                }
                if (workerdenButton.Active)
                {
                    workerdenButton.SetActive(false);
                }
                if (turretButton.Active)
                {
                    turretButton.SetActive(false);
                }
                if (burrowButton.Active)
                {
                    burrowButton.SetActive(false);
                }
            }
        }
        else
        {
            // Hides the Build button and every building button, and clears the toggle.
            buildButtonPressed = false;

            if (buildButton.Active)
            {
                buildButton.SetActive(false);
            }

            if (barracksButton.Active)
            {
                barracksButton.SetActive(false);
            }
            if (hiveButton.Active)
            {
                hiveButton.SetActive(false);
            }
            if (workerdenButton.Active)
            {
                workerdenButton.SetActive(false);
            }
            if (turretButton.Active)
            {
                turretButton.SetActive(false);
            }
            if (burrowButton.Active)
            {
                burrowButton.SetActive(false);
            }
        }

    }
    private void BuildPressed()
    {
        buildButtonPressed = !buildButtonPressed;

    }

    /// <summary>
    /// The four single-prefab handlers below share one pattern: check the cost, find a builder,
    /// clear the current placement, spawn the prefab at the mouse and pass it on with the builder
    /// group. Only HivePressed checks testi for null before using it.
    /// </summary>
    private void BarracksPressed()
    {
        Debug.Log("BarracsPressed");
        
        // This only checks whether player 0 has enough food and minerals; nothing in this class
        // spends them.
        if (!GameData.players[0].HasFood(barracksBuilding.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(barracksBuilding.GetComponent<Building>().CostInMinerals))
        {
            testi.PlayNotEnoughMaterials();
            return;
        }
        
        // If no builder is selected, the press does nothing after the cost check passes.
        UnitGroup selectedUnitGroup = GetAvailableBuilder();
        if (selectedUnitGroup != null)
        {
            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            // Clears whatever object is being placed, so switching buildings mid-placement leaves
            // only the new one.
            buildingPlacement.RemoveCurrentObject();
            
            // The copy appears at Controls.mouse with the prefab's own rotation. BuildingPlacement
            // expects a HiveObject component on it.
            Transform newBarracks = Instantiate(barracksBuilding, Controls.mouse, barracksBuilding.rotation);
            buildingPlacement.SetCurrentObject(newBarracks.GetComponent<HiveObject>());
            // Tells BuildingPlacement which group will build the placed object.
            buildingPlacement.workerGroup = selectedUnitGroup;
        }
    }

    private void HivePressed()
    {
        Debug.Log("HivePressed");
        if (!GameData.players[0].HasFood(hiveBuilding.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(hiveBuilding.GetComponent<Building>().CostInMinerals))
        {
            if(testi != null)
            {
                testi.PlayNotEnoughMaterials();
            }
            return;
        }

        UnitGroup selectedUnitGroup = GetAvailableBuilder();
        if (selectedUnitGroup != null)
        {
            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();
            Transform newHive = Instantiate(hiveBuilding, Controls.mouse, hiveBuilding.rotation);
            buildingPlacement.SetCurrentObject(newHive.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = selectedUnitGroup;
        }
    }
    private void WorkerdenPressed()
    {
        Debug.Log("WorkerdenPressed");
        
        if (!GameData.players[0].HasFood(workerdenBuilding.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(workerdenBuilding.GetComponent<Building>().CostInMinerals))
        {
            testi.PlayNotEnoughMaterials();
            return;
        }
        UnitGroup selectedUnitGroup = GetAvailableBuilder();
        if (selectedUnitGroup != null)
        {
            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();

            Transform newWorkerden = Instantiate(workerdenBuilding, Controls.mouse, workerdenBuilding.rotation);
            buildingPlacement.SetCurrentObject(newWorkerden.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = selectedUnitGroup;
        }
    }

    private void TurretPressed()
    {
        Debug.Log("TurretPressed");
        if (!GameData.players[0].HasFood(turretBuilding.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(turretBuilding.GetComponent<Building>().CostInMinerals))
        {
            testi.PlayNotEnoughMaterials();
            return;
        }
        UnitGroup selectedUnitGroup = GetAvailableBuilder();
        if (selectedUnitGroup != null)
        {
           
            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();

            Transform newTurret = Instantiate(turretBuilding, Controls.mouse, turretBuilding.rotation);
            buildingPlacement.SetCurrentObject(newTurret.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = selectedUnitGroup;
        }
    }

    private void BurrowPressed()
    {
        Debug.Log("BurrowPressed");
        
        // Random.Range with int bounds leaves out the upper bound, so this gives 0, 1, 2 or 3.
        int randBuilding = UnityEngine.Random.Range(0, 4);
        // Affordability is always judged on the first burrow prefab's costs, whichever variant is
        // then spawned.
        if (!GameData.players[0].HasFood(burrowBuildings[0].GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(burrowBuildings[0].GetComponent<Building>().CostInMinerals))
        {
            testi.PlayNotEnoughMaterials();
            return;
        }
        UnitGroup selectedUnitGroup = GetAvailableBuilder();
        if (selectedUnitGroup != null)
        {

            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();

            Transform newBurrow = Instantiate(burrowBuildings[randBuilding], Controls.mouse, burrowBuildings[randBuilding].rotation);
            buildingPlacement.SetCurrentObject(newBurrow.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = selectedUnitGroup;
        }
    }
}

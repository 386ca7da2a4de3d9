/*
 * Keeps one player's stack of gathered resources, shows it by turning child objects on, and sends
 * a salvage unit to carry it away. Every change to ResourceCount refreshes the visuals.
 * AddResourceCount turns incoming pieces into whole resources. AddResource adds one resource and
 * credits the player's food or minerals, GetResource takes one, and ClearStack empties the stack.
 * FixedUpdate spawns a salvage unit from the nearest Hive or Worker_Den while resources remain,
 * and removes it once the stack is empty and the unit is idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceStack : MonoBehaviour {

	public List<GameObject> ResourceGameObjects = new List<GameObject>();

	public GameObject resourceItem;
	public Transform dynamicResource;

	public ResourceTypes type;

	public GameObject ReceivedAnimation;
	private Unit salvageUnit;

    public bool dontGather;
    public int player;

	/// <summary>
	/// Number of visual slots, fixed in Start from the list length. It is 0 before Start, so the
	/// visuals are not touched until then.
	/// </summary>
	private int maxResources;

	public int resourcePiece;

    private int _resourceCount;
    public int ResourceCount
    {
        get
        {
            return _resourceCount;
        }
        private set {
            _resourceCount = value;
            UpdateResourceGameObjects();
        }
    }

	
	public int ClearStack()
	{
        int count = ResourceCount;
        ResourceCount = 0;
		return count;
	}

	/// <summary>
	/// Only player 0 sees the received effect, which is removed after 3 seconds. Food is credited
	/// with the unit type of dynamicResource when it has a Unit, otherwise with UnitTypes.None.
	/// </summary>
	public void AddResource(bool noReceivedAnimation = false)
	{
        ResourceCount++;

        if (!noReceivedAnimation)
        {
            if (player == 0) {
                GameObject receivedAnim = Instantiate(ReceivedAnimation);
                receivedAnim.transform.position = transform.position;
                Destroy(receivedAnim, 3f);
            }
        }

		if (type == ResourceTypes.Food) {
			Unit unit = dynamicResource.GetComponent<Unit> ();
			if (unit != null) {
				GameData.players[player].AddFood (1, unit.UnitType);
			}else{
                GameData.players[player].AddFood (1, UnitTypes.None);
            }
			// Steam stats count only player 0 and only when Steam is initialized.
			if (SteamManager.Initialized && player == 0 && SteamStatsAndAchievements.instance != null)
			{
				SteamStatsAndAchievements.instance.AddFoodCount();
			}
		}
		if (type == ResourceTypes.Gold) {
			if (dynamicResource.GetComponent<Unit> () != null){
				GameData.players[player].AddMinerals(1);
			}else{
				GameData.players[player].AddMinerals(1);
			}
            if (SteamManager.Initialized && player == 0 && SteamStatsAndAchievements.instance != null)
            {
                SteamStatsAndAchievements.instance.AddMineralCount();
            }
        }
	}

	public bool GetResource()
    {
        if (ResourceCount > 0)
        {
            ResourceCount--;
            return true;
        }
        else {
		    return false;
        }
	}
	
	void Start () {
        Debug.Log("Should spawn salvageunit for object: " + this.name);
        
		maxResources = ResourceGameObjects.Count;
		UpdateResourceGameObjects();
	}

    void SpawnSalvageUnit() {

        if (dontGather)
        {
            return;
        }

        Building building = null;
        Building hive = GameData.players[player].GetClosestBuilding(BuildingTypes.Hive, transform.position, BuildingLocationMarker.Center, true);
        Building den = GameData.players[player].GetClosestBuilding(BuildingTypes.Worker_Den, transform.position, BuildingLocationMarker.Center, true);

        // The closer of the Hive and Worker_Den is used, and the Hive wins on equal distance. With
        // neither building, nothing spawns.
        if (den != null && hive != null)
        {
            if (Vector3.Distance(den.transform.position, transform.position) < Vector3.Distance(hive.transform.position, transform.position))
            {
                building = den;
            }
            else
            {
                building = hive;
            }
        }
        else if (den != null && hive == null)
        {
            building = den;
        }
        else if (hive != null && den == null)
        {
            building = hive;
        }
        
		if  (building != null && building.CanSpawnUnits())
        {
            
            // Player 0 gets the salvageUnit prefab and other players the shadow one. The unit is
            // sent to pick up from this stack and stored so that FixedUpdate does not spawn
            // another.
            Transform clone =  Instantiate(player == 0 ? UnitSelection.Instance.salvageUnit : UnitSelection.Instance.shadowSalvageUnit, building.GetSpawningPoint(), Quaternion.identity);
            Unit newUnit = clone.GetComponent<Unit>();
            newUnit.Player = player;
            salvageUnit = newUnit;
            newUnit.AddTask(new ResourcePickUpTask(newUnit, transform), true);
        }
    }


    void FixedUpdate() {
        // Only player 0 and Infected players get salvage units. A new one spawns while resources
        // remain and the current one is missing or dead.
        if (player == 0 || GameData.players[player].faction == Faction.Infected) {
            if (ResourceCount > 0)
            {
                if (salvageUnit == null || salvageUnit.Life <= 0)
                {
                    SpawnSalvageUnit();
                }
            }
        }

        // Removal waits until the unit has no tasks, so it can finish its current one.
        if (ResourceCount == 0 && salvageUnit != null) { 
            //ouch this is hacky... but this way units get the chance to start collecting other resources.
            //Don't really want to involve event handlers here... or maybe i do. Sigh.
            if (salvageUnit.HasTasks() == false)
            {
                Destroy(salvageUnit.gameObject);
                salvageUnit = null;
            }
        }
    }

    void UpdateResourceGameObjects() {
        // Hides all slots, then shows the first min(ResourceCount, maxResources). For example, a
        // count of 3 with 5 slots shows slots 0 to 2.
        for (int i = 0; i < maxResources; i++) {
            ResourceGameObjects [i].gameObject.SetActive (false);
        }
        for (int i = 0; i < ResourceCount; i++) {
            if (i >=  maxResources) {
                break;
            }
            ResourceGameObjects [i].gameObject.SetActive (true);
        }
    }

    public void AddResourceCount()
    {
        resourcePiece++;
        // && binds tighter than ||, so food needs 10 pieces and gold needs 5 for one resource. For
        // example, gold at 4 pieces goes to 5, adds one resource and resets to 0. Other types only
        // count pieces, and no player is credited here.
        if (resourcePiece == 10 && type == ResourceTypes.Food || resourcePiece == 5 && type == ResourceTypes.Gold) {
            ResourceCount++;
            resourcePiece = 0;
        }
    }
			
}

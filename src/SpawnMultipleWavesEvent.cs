/*
 * Spawns one wave per firing: the wave index Triggered picks a unit list and the matching
 * spawn-spot list, and the i-th unit appears at the i-th spot. Each spawned Unit is flagged as
 * script-created and kept in the units list; once every wave has spawned, further firings return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnMultipleWavesEvent : EventBase {
	public List<ListOfUnitsClass> ListOfUnits = new List<ListOfUnitsClass>();
	public List<ListOfSpawnSpots> ListOfSpawnspots = new List<ListOfSpawnSpots>();

    [System.Serializable]
    public class ListOfUnitsClass
    {
        public List<GameObject> units;

    }

    [System.Serializable]
    public class ListOfSpawnSpots
    {
        public List<GameObject> SpawnPositions;

    }

    [HideInInspector]
    public int Triggered;
    [HideInInspector]
    public List<Unit> units = new List<Unit>();

	
	public override void FireEvent(){
		int counter = 0;

	    if (ListOfSpawnspots.Count < ListOfUnits.Count){
	        Debug.Log("Not enough SpawnSpots set");
	    }
        else if (Triggered >= ListOfUnits.Count){
            return;
        }

	    // Example: on the second firing Triggered is 1, so the units of ListOfUnits[1] go to
	    // positions 0, 1, 2 of ListOfSpawnspots[1] in order.
	    foreach (var unit in ListOfUnits[Triggered].units)
	    {
            var spawnedObject = Instantiate(unit, ListOfSpawnspots[Triggered].SpawnPositions[counter].transform.position, transform.rotation);
            var instantiatedUnit = spawnedObject.GetComponent<Unit>();
            instantiatedUnit.createdByScript = true;
            units.Add(instantiatedUnit);
            counter++;
	    }
	    Triggered++;
	}
}

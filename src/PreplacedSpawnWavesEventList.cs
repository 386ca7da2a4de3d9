/*
 * Restores spawn-wave events from a save in Start. Each event at a list index gets its triggered
 * value back. Every unit it had spawned is recreated from the prefabs in its waves, at the saved
 * position and with the saved health, and then added to the event's unit list. The saved array is
 * indexed without a length check, so it must cover the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedSpawnWavesEventList : MonoBehaviour
{
    public List<SpawnMultipleWavesEvent> placedSpawnWavesEvents = new List<SpawnMultipleWavesEvent>();

    public static PreplacedSpawnWavesEventList instance;
    [HideInInspector]
    public SavedPreplacedSpawnWavesEvent[] loadedSpawnWavesEvents;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (PermanentInfo.instance != null)
        {
            if (PermanentInfo.instance.loadedFromSave)
            {
                loadedSpawnWavesEvents = SaveMenu.instance.preplacedSpawnWavesEvents;
                for (int i = 0; i < placedSpawnWavesEvents.Count; i++)
                {
                    SpawnMultipleWavesEvent spawnMultipleWaves = placedSpawnWavesEvents[i];
                    if (spawnMultipleWaves != null)
                    {
                        spawnMultipleWaves.Triggered = loadedSpawnWavesEvents[i].triggered;
                        // Collects a template Unit from every prefab across all waves, so saved
                        // type numbers can be matched to a prefab.
                        List<Unit> tempOriginalUnits = new List<Unit>();
                        for (int j = 0; j < spawnMultipleWaves.ListOfUnits.Count; j++)
                        {
                            for (int k = 0; k < spawnMultipleWaves.ListOfUnits[j].units.Count; k++)
                            {
                                tempOriginalUnits.Add(spawnMultipleWaves.ListOfUnits[j].units[k].GetComponent<Unit>());
                            }
                        }

                        foreach (SavedPreplacedSpawnWavesEvent.SavedPreplacedSpawnerUnit stats in loadedSpawnWavesEvents[i].units)
                        {
                            // Find returns the first template whose UnitType as an int equals the
                            // saved type. Rotation is not saved, so spawned units face
                            // Quaternion.identity.
                            Unit tempUnit = Instantiate(tempOriginalUnits.Find(m => (int)m.UnitType == stats.type).transform, stats.position, Quaternion.identity).GetComponent<Unit>();
                            tempUnit.createdByScript = true;
                            tempUnit.Life = stats.health;
                            spawnMultipleWaves.units.Add(tempUnit);
                        }

                        tempOriginalUnits.Clear();
                    }
                }
            }
        }
    }
}

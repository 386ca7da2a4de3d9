/*
 * Saves progress when its object is enabled: this map's name and the stored saved level are turned
 * into level numbers, player 0's non-salvage unit groups are collected, and the save goes under
 * whichever level is higher. Failed lookups log an error and skip saving.
 */
using UnityEngine;

public class ActivateMap : MonoBehaviour
{
    public string map;
    UnitGroup[] units;
    void OnEnable()
    {
        Debug.Log("Level completed");
        
        int newLevelNum = 1;
        int savedLevelNum = 1;
        
        if (!PermanentInfo.instance)
        {
            Debug.LogError("PermanentInfo not found");
            return;
        }

        if (!PermanentInfo.LevelNum(map, out newLevelNum))
        {
            Debug.LogError("ActivateMap: Invalid map name!");
            return;
        }
        if (!PermanentInfo.LevelNum(PermanentInfo.instance.savedLevel, out savedLevelNum))
        {
            Debug.LogError("ActivateMap: Invalid saved map name");
            return;
        }
        // Example: a map at level 4 over saved level 2 saves under map; a map at level 2 under
        // saved level 4 keeps the saved level.
        if (newLevelNum > savedLevelNum)
        {
            CheckAliveUnitGroups();
            Debug.Log("Saving game!!" + map);

            if (Application.loadedLevelName == "map10")
                PermanentInfo.instance.gameComplete = true;

            PermanentInfo.instance.SaveToFile(map, units);

        }
        else
        {
            CheckAliveUnitGroups();
            Debug.Log("saved level >= current level, using saved level");
            if (Application.loadedLevelName == "map10")
                PermanentInfo.instance.gameComplete = true;

            PermanentInfo.instance.SaveToFile(PermanentInfo.instance.savedLevel, units);
        }

    }
    private bool firstEnable = true;


    private void CheckAliveUnitGroups()
    {
        // The array is sized to all of player 0's groups, so each skipped salvage group leaves a
        // null slot at the end of the saved array.
        units = (new UnitGroup[GameData.players[0].GetUnitGroups().Count]);
        int j = 0;
        foreach (UnitGroup unit in GameData.players[0].GetUnitGroups())
        {
            if (unit.UnitGroupType != UnitGroupTypes.Salvage_unit)
            {
                units[j] = unit;
                j++;
            }

        }
    }
}

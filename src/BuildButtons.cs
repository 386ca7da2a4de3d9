/*
 * Static handlers for the building buttons. Each one ignores the click while the game clock runs
 * slower than normal. It then checks that player 0 can afford the chosen prefab, and plays an
 * advisor alert if not. When the selected unit group can build, it puts a freshly spawned copy of
 * the prefab into the camera's BuildingPlacement as the placement preview, together with the group
 * that will build it. Every handler repeats these steps and differs mainly in the prefab read from
 * HUDManager and its log text, and costs are only compared here, never subtracted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildButtons : MonoBehaviour
{
    /// <summary>
    /// Being static, this can be wired to a button callback without an instance; the prefab comes
    /// from HUDManager.Instance, so that singleton must exist before any click.
    /// </summary>
    public static void BuildHive()
    {
        //Make sure the game isn't paused.
        if (Time.timeScale < 1)
        {
            // Any timeScale below 1, including 0, counts as paused here, so a slowed-down game
            // also ignores the click.
            return;
        }
        Debug.Log("HivePressed");
        Transform currentObject = HUDManager.Instance.HiveBuildingPrefab;
        // Food and mineral costs are read from the prefab's Building component rather than from a
        // spawned copy, and failing either check stops the method before anything is instantiated.
        if (!GameData.players[0].HasFood(currentObject.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(currentObject.GetComponent<Building>().CostInMinerals))
        {
            //UI Advisor Alert
            if (HUDManager.Instance.Advisor != null)
            {
                // The alert is optional: with no Advisor assigned the refusal is silent.
                HUDManager.Instance.Advisor.PlayNotEnoughMaterials();
            }
            return;
        }
        // A null result means there is no selected group or the group can't build; the method then
        // ends with no feedback, even though the player could afford the building.
        UnitGroup groupWithWorkers = GetAvailableBuilder();
        if (groupWithWorkers != null)
        {
            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            // Any preview already held by the placement is removed first, so pressing a second
            // build button replaces the earlier preview instead of leaving two behind.
            buildingPlacement.RemoveCurrentObject();
            // The copy appears at the current Controls.mouse position with the prefab's own
            // rotation; the prefab must carry a HiveObject for the next line to hand over a real
            // component.
            Transform newFabObject = MonoBehaviour.Instantiate(currentObject, Controls.mouse, currentObject.rotation);
            buildingPlacement.SetCurrentObject(newFabObject.GetComponent<HiveObject>());
            // The worker group is stored after SetCurrentObject, so the placement ends up holding
            // the preview and its builders together.
            buildingPlacement.workerGroup = groupWithWorkers;
            UIButtonSounds.Instance.PlaySound(UIButtonSounds.SoundType.BuildBuilding);

        }
    }

    /// <summary>
    /// Same flow as BuildHive, using the barracks prefab.
    /// </summary>
    public static void BuildBarracks()

    {
        //Make sure the game isn't paused.
        if (Time.timeScale < 1)
        {
            return;
        }
        Debug.Log("BarracsPressed");
        Transform currentObject = HUDManager.Instance.BarracksBuildingPrefab;
        if (!GameData.players[0].HasFood(currentObject.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(currentObject.GetComponent<Building>().CostInMinerals))
        {
            //UI Advisor Alert
            if (HUDManager.Instance.Advisor != null)
            {
                HUDManager.Instance.Advisor.PlayNotEnoughMaterials();
            }
            return;
        }
        UnitGroup groupWithWorkers = GetAvailableBuilder();
        if (groupWithWorkers != null)
        {

            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();
            Transform newFabObject = MonoBehaviour.Instantiate(currentObject, Controls.mouse, currentObject.rotation);
            buildingPlacement.SetCurrentObject(newFabObject.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = groupWithWorkers;
            UIButtonSounds.Instance.PlaySound(UIButtonSounds.SoundType.BuildBuilding);
        }
    }

    /// <summary>
    /// Same flow as BuildHive, using the worker den prefab.
    /// </summary>
    public static void BuildWorkerden()

    {
        //Make sure the game isn't paused.
        if (Time.timeScale < 1)
        {
            return;
        }
        Debug.Log("WorkerdenPressed");
        Transform currentObject = HUDManager.Instance.WorkerdenBuildingPrefab;
        if (!GameData.players[0].HasFood(currentObject.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(currentObject.GetComponent<Building>().CostInMinerals))
        {
            //UI Advisor Alert
            if (HUDManager.Instance.Advisor != null)
            {
                HUDManager.Instance.Advisor.PlayNotEnoughMaterials();
            }
            return;
        }
        UnitGroup groupWithWorkers = GetAvailableBuilder();
        if (groupWithWorkers != null)
        {

            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();
            Transform newFabObject = MonoBehaviour.Instantiate(currentObject, Controls.mouse, currentObject.rotation);
            buildingPlacement.SetCurrentObject(newFabObject.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = groupWithWorkers;
            UIButtonSounds.Instance.PlaySound(UIButtonSounds.SoundType.BuildBuilding);
        }
    }

    /// <summary>
    /// Same flow as BuildHive, using the turret prefab.
    /// </summary>
    public static void BuildTurret()
    {
        //Make sure the game isn't paused.
        if (Time.timeScale < 1)
        {
            return;
        }
        Debug.Log("TurretPressed");
        Transform currentObject = HUDManager.Instance.TurretBuildingPrefab;
        if (!GameData.players[0].HasFood(currentObject.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(currentObject.GetComponent<Building>().CostInMinerals))
        {
            //UI Advisor Alert
            if (HUDManager.Instance.Advisor != null)
            {
                HUDManager.Instance.Advisor.PlayNotEnoughMaterials();
            }
            return;
        }
        UnitGroup groupWithWorkers = GetAvailableBuilder();
        if (groupWithWorkers != null)
        {

            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();
            Transform newFabObject = MonoBehaviour.Instantiate(currentObject, Controls.mouse, currentObject.rotation);
            buildingPlacement.SetCurrentObject(newFabObject.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = groupWithWorkers;
            UIButtonSounds.Instance.PlaySound(UIButtonSounds.SoundType.BuildBuilding);
        }
    }

    /// <summary>
    /// Follows the BuildHive flow but chooses among several burrow prefab variants.
    /// </summary>
    public static void BuildBurrow()
    {
        //Make sure the game isn't paused.
        if (Time.timeScale < 1)
        {
            return;
        }
        Debug.Log("BurrowPressed");
        // Random.Range with int arguments excludes the upper bound, so random is 0, 1, 2 or 3, and
        // BurrowBuildingPrefab needs at least four entries.
        int random = UnityEngine.Random.Range(0, 4);
        Transform[] currentObject = HUDManager.Instance.BurrowBuildingPrefab;
        // Affordability is judged from the first entry's costs whatever variant is spawned; for
        // example, with random = 2 the check reads entry 0 while the instance comes from entry 2.
        if (!GameData.players[0].HasFood(currentObject[0].GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(currentObject[0].GetComponent<Building>().CostInMinerals))
        {
            //UI Advisor Alert
            if (HUDManager.Instance.Advisor != null)
            {
                HUDManager.Instance.Advisor.PlayNotEnoughMaterials();
            }
            return;
        }
        UnitGroup groupWithWorkers = GetAvailableBuilder();
        if (groupWithWorkers != null)
        {

            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();
            // The same index picks both the prefab and the rotation it is spawned with.
            Transform newFabObject = MonoBehaviour.Instantiate(currentObject[random], Controls.mouse, currentObject[random].rotation);
            buildingPlacement.SetCurrentObject(newFabObject.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = groupWithWorkers;
            UIButtonSounds.Instance.PlaySound(UIButtonSounds.SoundType.BuildBuilding);
        }
    }

    /// <summary>
    /// Same flow as BuildHive, using the spring prefab.
    /// </summary>
    public static void BuildSpring()
    {
        //Make sure the game isn't paused.
        if (Time.timeScale < 1)
        {
            return;
        }
        Debug.Log("SpringPressed");
        Transform currentObject = HUDManager.Instance.SpringBuildingPrefab;
        if (!GameData.players[0].HasFood(currentObject.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(currentObject.GetComponent<Building>().CostInMinerals))
        {
            //UI Advisor Alert
            if (HUDManager.Instance.Advisor != null)
            {
                HUDManager.Instance.Advisor.PlayNotEnoughMaterials();
            }
            return;
        }
        UnitGroup groupWithWorkers = GetAvailableBuilder();
        if (groupWithWorkers != null)
        {

            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();
            Transform newFabObject = MonoBehaviour.Instantiate(currentObject, Controls.mouse, currentObject.rotation);
            buildingPlacement.SetCurrentObject(newFabObject.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = groupWithWorkers;
            UIButtonSounds.Instance.PlaySound(UIButtonSounds.SoundType.BuildBuilding);
        }
    }

    /// <summary>
    /// Same flow as BuildHive; the prefab is read from NestlingMoundPrefab.
    /// </summary>
    public static void BuildMound()
    {
        //Make sure the game isn't paused.
        if (Time.timeScale < 1)
        {
            return;
        }
        Debug.Log("MoundPressed");
        Transform currentObject = HUDManager.Instance.NestlingMoundPrefab;
        if (!GameData.players[0].HasFood(currentObject.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(currentObject.GetComponent<Building>().CostInMinerals))
        {
            //UI Advisor Alert
            if (HUDManager.Instance.Advisor != null)
            {
                HUDManager.Instance.Advisor.PlayNotEnoughMaterials();
            }
            return;
        }
        UnitGroup groupWithWorkers = GetAvailableBuilder();
        if (groupWithWorkers != null)
        {

            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();
            Transform newFabObject = MonoBehaviour.Instantiate(currentObject, Controls.mouse, currentObject.rotation);
            buildingPlacement.SetCurrentObject(newFabObject.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = groupWithWorkers;
            UIButtonSounds.Instance.PlaySound(UIButtonSounds.SoundType.BuildBuilding);
        }
    }

    /// <summary>
    /// Same flow as BuildHive, using the conch prefab.
    /// </summary>
    public static void BuildConch()
    {
        //Make sure the game isn't paused.
        if (Time.timeScale < 1)
        {
            return;
        }
        Debug.Log("ConchPressed");
        Transform currentObject = HUDManager.Instance.ConchBuildingPrefab;
        if (!GameData.players[0].HasFood(currentObject.GetComponent<Building>().CostInFood) || !GameData.players[0].HasMinerals(currentObject.GetComponent<Building>().CostInMinerals))
        {
            //UI Advisor Alert
            if (HUDManager.Instance.Advisor != null)
            {
                HUDManager.Instance.Advisor.PlayNotEnoughMaterials();
            }
            return;
        }
        UnitGroup groupWithWorkers = GetAvailableBuilder();
        if (groupWithWorkers != null)
        {

            BuildingPlacement buildingPlacement = Camera.main.GetComponent<BuildingPlacement>();
            buildingPlacement.RemoveCurrentObject();
            Transform newFabObject = MonoBehaviour.Instantiate(currentObject, Controls.mouse, currentObject.rotation);
            buildingPlacement.SetCurrentObject(newFabObject.GetComponent<HiveObject>());
            buildingPlacement.workerGroup = groupWithWorkers;
            UIButtonSounds.Instance.PlaySound(UIButtonSounds.SoundType.BuildBuilding);
        }
    }

    /// <summary>
    /// The builder is only ever the current UnitSelection.selectedGroup; no other units are
    /// searched, so workers must already be selected when a build button is pressed.
    /// </summary>
    private static UnitGroup GetAvailableBuilder()
    {
        // The null test comes first, so CanDoTask is never called on a missing group.
        if (UnitSelection.selectedGroup != null && UnitSelection.selectedGroup.CanDoTask(UnitTasks.Build))
        {
            return UnitSelection.selectedGroup;
        }
        return null;
    }
}

/*
 * Restores a saved level into the scene that is already loaded: it replays the effects of watched
 * cutscenes, marks completed objectives, respawns saved units and buildings from prefabs, kills or
 * moves the scene's own units, restores player resources and puts the camera back. Awake builds
 * two maps from saved type enums to Resources paths, and SpawnUnit and SpawnBuilding use them to
 * instantiate prefabs. All data comes from WIPSaveGame.Instance.save, which must be loaded before
 * Start runs. Every exit from Start calls EnableScripts on a DisableScripts component on the same
 * object, including the early exits, so other scripts resume whether or not loading happened.
 */
using SaveDataStructures;
using System.Collections.Generic;
using UnityEngine;

public class SceneProgressLoader : MonoBehaviour
{
    /// <summary>
    /// Maps each saved unit type to the Resources path of the prefab used to respawn it. SpawnUnit
    /// logs an error and spawns nothing for a type with no entry.
    /// </summary>
    private Dictionary<UnitTypes, string> unitPrefabPaths;
    /// <summary>
    /// Maps building types to prefab paths the same way. Only three types are mapped, so
    /// SpawnBuilding skips a saved building of any other type.
    /// </summary>
    private Dictionary<BuildingTypes, string> buildingPrefabPaths;
    /// <summary>
    /// When true, Start restores nothing and only re-enables the scripts.
    /// </summary>
    public bool skipLoad = false;

    /// <summary>
    /// Fills both maps in Awake, so they are ready before Start spawns anything. Dictionary.Add
    /// throws on a duplicate key, so each type may be added only once.
    /// </summary>
    private void Awake()
    {
        // Paths are relative to a Resources folder and carry no file extension, as Resources.Load
        // expects.
        unitPrefabPaths = new Dictionary<UnitTypes, string>();
        buildingPrefabPaths = new Dictionary<BuildingTypes, string>();

        // Add paths to unit prefabs used in saving
        unitPrefabPaths.Add(UnitTypes.Worker, "Prefabs/Units/Worker");
        unitPrefabPaths.Add(UnitTypes.Hunter, "Prefabs/Units/Hunter");
        unitPrefabPaths.Add(UnitTypes.Medic, "Prefabs/Units/Medic");
        unitPrefabPaths.Add(UnitTypes.Salvage_unit, "Prefabs/Units/SalvageUnit");
        unitPrefabPaths.Add(UnitTypes.Turtle, "Prefabs/Neutral/Turtle");
        unitPrefabPaths.Add(UnitTypes.Legionnaire, "Prefabs/Units/Legionnaire");
        unitPrefabPaths.Add(UnitTypes.HiveQueen, "Prefabs/Units/HiveQueen_Pincers");
        unitPrefabPaths.Add(UnitTypes.Crab_Boss, "Prefabs/Enemies/Crab_Boss");
        unitPrefabPaths.Add(UnitTypes.Lizardman_Axe, "Prefabs/Enemies/lizardman_axe");
        unitPrefabPaths.Add(UnitTypes.Lizardman_SwordShield, "Prefabs/Enemies/lizardman_swordandshield");
        unitPrefabPaths.Add(UnitTypes.Lizardman_Spear, "Prefabs/Enemies/lizardman_spear");
        unitPrefabPaths.Add(UnitTypes.Lizardman_bow, "Prefabs/Enemies/lizardman_bow");
        unitPrefabPaths.Add(UnitTypes.Skeleton_Axe, "Prefabs/Enemies/skeleton_axe");
        unitPrefabPaths.Add(UnitTypes.Skeleton_SwordShield, "Prefabs/Enemies/skeleton_swordandshield");
        unitPrefabPaths.Add(UnitTypes.Skeleton_Spear, "Prefabs/Enemies/skeleton_spear");
        unitPrefabPaths.Add(UnitTypes.Skeleton_Bow, "Prefabs/Enemies/skeleton_bow");
        unitPrefabPaths.Add(UnitTypes.Wraith, "Prefabs/Enemies/Wraith");
        unitPrefabPaths.Add(UnitTypes.Chalatoi, "Prefabs/Enemies/chalatoi_bow01");
        unitPrefabPaths.Add(UnitTypes.Rhino, "Models/Characters/Rhino");
        unitPrefabPaths.Add(UnitTypes.Dimetrodon, "Prefabs/dimetrodon");
        unitPrefabPaths.Add(UnitTypes.Chalatoi_Worker, "Prefabs/Enemies/chalatoi_worker01");
        unitPrefabPaths.Add(UnitTypes.Chalatoi_Sword, "Prefabs/Enemies/chalatoi_sword01");
        unitPrefabPaths.Add(UnitTypes.Chalatoi_Axe, "Prefabs/Enemies/chalatoi_axe01");
        unitPrefabPaths.Add(UnitTypes.Chalatoi_Armored, "Prefabs/Enemies/chalatoi_armored01");
        unitPrefabPaths.Add(UnitTypes.Chalatoi_Spear, "Prefabs/Enemies/chalatoi_spear01");
        unitPrefabPaths.Add(UnitTypes.Wasp, "Prefabs/Units/wasp01");

        // Add paths to building prefabs used in saving
        buildingPrefabPaths.Add(BuildingTypes.Hive, "Prefabs/Buildings/Players/hive_lv3");
        buildingPrefabPaths.Add(BuildingTypes.Barracks, "Prefabs/Buildings/Players/barracks_lv3");
        buildingPrefabPaths.Add(BuildingTypes.Worker_Den, "Prefabs/Buildings/Players/workerden_lv3");
    }

    // Use this for initialization
    void Start()
    {
        // Load level data from save object to stuff
        Debug.Log("Loading level...");

        // Checked first, so a skipped load never touches the save singleton.
        if (skipLoad)
        {
            Debug.Log("Skipping scene load...");
            GetComponent<DisableScripts>().EnableScripts();
            return;
        }

        // With no save there is nothing to apply. Scripts are still re-enabled, so the scene runs
        // as a fresh level.
        if (WIPSaveGame.Instance.save == null)
        {
            Debug.LogError("** Error: Load save before enabling SceneProgressLoader! **");
            GetComponent<DisableScripts>().EnableScripts();
            return;
        }

        // _Tech GameObject is parent for most stuff, find that
        GameObject techObject = GameObject.Find("_Tech");

        // Without _Tech the scene lacks the level layout this loader expects. It stops here before
        // setting the loaded-from-save flag.
        if (techObject == null)
        {
            Debug.Log("_Tech not found, failed to load (intro video?)");
            GetComponent<DisableScripts>().EnableScripts();
            return;
        }

        // Set flag so that other scripts know that we loaded the level from save
        GameData.Instance.levelLoadedFromSave = true;

        // Hide inventory
        Debug.Log("Hiding inventory");
        // FindChildTrans searches only two levels below _Tech. A missing inventory is logged and
        // loading continues.
        Transform inventory = FindChildTrans("InventoryGUI", techObject.transform);

        if (inventory == null)
        {
            Debug.LogWarning("Error: Cannot find InventoryGUI GameObject!");
        }
        else
        {
            inventory.gameObject.SetActive(false);
        }

        // Activate cutscenes
        Debug.Log("Activating cutscenes");
        GameObject cutscenes = GameObject.Find("_Cutscenes");

        if (cutscenes == null)
        {
            Debug.LogWarning("Error: Cannot find _Cutscenes GameObject!");
        }

        // Putting the null check in the loop condition makes a missing _Cutscenes object skip
        // every cutscene. Each saved name is matched against children and grandchildren of
        // _Cutscenes.
        for (int i = 0; cutscenes != null && i < WIPSaveGame.Instance.save.watchedCutscenes.Count; i++)
        {
            Transform found = FindChildTrans(WIPSaveGame.Instance.save.watchedCutscenes[i], cutscenes.transform);

            if (found == null)
            {
                Debug.Log("cutscene not found in _Cutscenes");
                continue;
            }

            if ((found.parent) && found.parent.name.Equals("_Generic"))
            {
                Debug.Log("Generic found **** " + found.name);
                Debug.LogError("Waiting");
            }
            else
            {
                Debug.Log("Trans parent: " + found.parent);
            }

            // The Cutscene component must sit on the matched transform itself, not on a child.
            Cutscene cutscene = found.GetComponent<Cutscene>();

            if (cutscene == null)
            {
                Debug.Log("Cutscene not found!");
                continue;
            }

            Debug.Log("Applying cutscene effects..");

            // Cutscenes parented under _Shared-between-levels or _Generic are left as they are.
            // Only level-specific ones are replayed.
            if (cutscene.transform.parent != null)
            {
                if (cutscene.transform.parent.name.Equals("_Shared-between-levels") || cutscene.transform.parent.name.Equals("_Generic"))
                {
                    Debug.Log("shared cutscene, not touching it");
                    continue;
                }
            }

            Debug.Log("CUTSCENE PLAYING " + cutscene.name);

            // The flag is set before Play, so that call already runs with it.
            cutscene.applyEffectsOnly = true;
            cutscene.Play();

            Debug.Log("Set skip = false to watched cutscene " + cutscene.name);
        }

        // Mark completed objectives as completed
        Debug.Log("Activating objectives");
        // Completed objectives are stored by name and matched against the LevelObjectives list on
        // _Objectives.
        List<Objective> objectives = GameObject.Find("_Objectives").GetComponent<LevelObjectives>().objectives;

        for (int i = 0; i < WIPSaveGame.Instance.save.completedObjectives.Count; i++)
        {
            Objective found = null;

            // The inner loop does not break, so if two objectives share a name, the last one in
            // the list is marked complete.
            for (int o = 0; o < objectives.Count; o++)
            {
                if (objectives[o].name.Equals(WIPSaveGame.Instance.save.completedObjectives[i]))
                {
                    found = objectives[o];
                }
            }

            if (found == null)
            {
                Debug.Log("Objective not found!");
                continue;
            }

            found.SetComplete(true);
            Debug.Log("Objective " + WIPSaveGame.Instance.save.completedObjectives[i] + " set to completed!");
        }

        // Spawn all units and buildings
        Debug.Log("Loading " + WIPSaveGame.Instance.save.spawnedUnits.Count + " units and " + WIPSaveGame.Instance.save.constructedBuildings.Count + " buildings");
        
        // Saved units are spawned first, then buildings. The group cleanup and the kill and move
        // passes below run only after both.
        for (int i = 0; i < WIPSaveGame.Instance.save.spawnedUnits.Count; i++)
        {
            SpawnUnit(WIPSaveGame.Instance.save.spawnedUnits[i]);
        }

        for (int i = 0; i < WIPSaveGame.Instance.save.constructedBuildings.Count; i++)
        {
            SpawnBuilding(WIPSaveGame.Instance.save.constructedBuildings[i]);
        }

        Debug.Log("Removing empty units form UnitGroups");
        // SpawnUnit may pad a player's group list with null placeholders for unused group ids.
        // This pass removes the remaining nulls from every player's list.
        for (int pl = 0; pl < GameData.players.Count; pl++)
        {
            List<UnitGroup> unitGroups = GameData.players[pl].GetUnitGroupsInReference();

            // Walking backwards keeps RemoveAt from shifting entries that are still to be visited.
            // For example, [g0, null, g2] loses index 1 and g0 is still checked afterwards.
            for (int i = unitGroups.Count - 1; i >= 0; i--)
            {
                if (unitGroups[i] == null || unitGroups[i] == null)
                    unitGroups.RemoveAt(i);
            }
        }

        // Destroy units that are specified in save data
        Debug.Log("Setting life of killed units to 0 (" + WIPSaveGame.Instance.save.destroyedUnits.Count + " units)");
        
        // Destroyed entries describe units placed in the scene, not spawned ones. Each entry is
        // located by its path and saved transform, and is then given zero life with rewards turned
        // off.
        for (int i = 0; i < WIPSaveGame.Instance.save.destroyedUnits.Count; i++)
        {
            PDestroyed du = WIPSaveGame.Instance.save.destroyedUnits[i];

            if (du == null || du == null)
            {
                Debug.LogError("du == null");
                continue;
            }

            // The last argument is true here and false in the move pass below. Both passes locate
            // the unit from the path plus a saved position, rotation and scale.
            Transform unitToKill = Unit.FindTransformByPath(du.path, du.position, du.eulerRot, du.localScale, true);

            if (unitToKill != null)
            {
                Debug.Log("Killing unit " + i + ", path " + du.path + " pos " + du.position + " rot " + du.eulerRot);
                unitToKill.GetComponent<Unit>().dontReward = true;
                unitToKill.GetComponent<Unit>().Life = 0f;
            }
            else
            {
                Debug.LogError("Original GameObject NOT FOUND " + du.path + " " + du.position + " " + du.eulerRot + " " + du.localScale);
            }
        }

        // Move units that are not spawned
        Debug.Log("Moving units..");
        for (int i = 0; i < WIPSaveGame.Instance.save.movedOriginalUnits.Count; i++)
        {
            PPosition pos = WIPSaveGame.Instance.save.movedOriginalUnits[i];

            if (pos == null || pos == null)
            {
                Debug.LogError("pos == null");
                continue;
            }

            // A moved unit is located by its initial transform from the scene, then given its
            // saved transform.
            Transform unitToMove = Unit.FindTransformByPath(pos.path, pos.initialPosition, pos.initialRotation, pos.initialScale, false);

            if (unitToMove != null)
            {
                // Found, move to saved position
                unitToMove.position = pos.position;
                unitToMove.rotation = pos.rotation;
                unitToMove.localScale = pos.localScale;

                // Set unit position
                unitToMove.GetComponent<Unit>().Position = pos.position;
                unitToMove.GetComponent<Unit>().Rotation = pos.rotation.ToEulerAngles();
            }
            else
            {
                Debug.LogWarning("Original GameObject NOT FOUND: " + pos.path + " " + pos.initialPosition + " " + pos.initialRotation + " " + pos.initialScale);
            }
        }

        // Load player resource data
        Debug.Log("Loading player resources");
        // A slash in the name makes Find search by hierarchy path, so only a _StartLevel directly
        // under _Tech matches.
        GameObject.Find("_Tech/_StartLevel").SetActive(false);

        for (int i = 0; i < WIPSaveGame.Instance.save.resources.Count; i++)
        {
            PResources res = WIPSaveGame.Instance.save.resources[i];

            // playerId indexes GameData.players directly. If two entries share an id, the later
            // one overwrites the earlier.
            GameData.players[res.playerId].food = res.food;
            GameData.players[res.playerId].minerals = res.minerals;
            GameData.players[res.playerId].population = res.population;
            GameData.players[res.playerId].populationCap = res.populationCap;
        }

        // Move camera and rotate to position
        Debug.Log("Setting camera position");
        CameraMovement cam = GameObject.FindWithTag("MainCamera").GetComponent<CameraMovement>();

        // Both the camera controller and its transform are given the saved values, so the
        // controller's state and the actual camera agree at once.
        cam.SetPosition(WIPSaveGame.Instance.save.cameraPos, true);
        cam.transform.position = WIPSaveGame.Instance.save.cameraPos;
        cam.SetRotation(WIPSaveGame.Instance.save.cameraRot);
        cam.transform.rotation = WIPSaveGame.Instance.save.cameraRot;

        Debug.Log(cam.transform.position + " pos and " + cam.transform.rotation + " rot CAMERA");

        Debug.Log("Scene loading done!");
        // Scripts are re-enabled last, after every restore step has run.
        GetComponent<DisableScripts>().EnableScripts();
    }

    /// <summary>
    /// Checks the direct children of root first and returns the first one whose name matches. Only
    /// when none matches does it scan the grandchildren. Deeper levels are never searched, and null
    /// is returned when nothing matches.
    /// </summary>
    Transform FindChildTrans(string name, Transform root)
    {
        Transform found = null;

        // Try closest children first
        List<Transform> childs = new List<Transform>(root.childCount);

        // Copies the direct children into a list so the grandchild pass can walk them again by
        // index.
        for (int i = 0; i < root.childCount; i++)
        {
            childs.Add(root.GetChild(i));
        }

        foreach (Transform t in childs)
        {
            if (t.name.Equals(name))
            {
                found = t;
                break;
            }
        }

        // Find in children children
        if (found == null)
        {
            // The break leaves only the inner foreach, so the scan goes on through later children.
            // If children A and B each have a child named X, B's X is returned.
            for (int c = 0; c < childs.Count; c++)
            {
                foreach (Transform t in childs[c])
                {
                    if (t.name.Equals(name))
                    {
                        found = t;
                        break;
                    }
                }
            }
        }

        return found;
    }

    /// <summary>
    /// Instantiates the mapped prefab at the saved position and Euler rotation, then deactivates
    /// it. It copies data from the saved GameObject record with the matching gameObjectId and the
    /// saved Unit fields. It then adds the unit to its group slot and finally sets it active or
    /// inactive as saved.
    /// </summary>
    void SpawnUnit(PUnit unit)
    {
        // Needs the save's loadComplete flag as well as the save object itself, which Start
        // already checked.
        if (WIPSaveGame.Instance.loadComplete == false)
        {
            Debug.Log("Tried to spawn unit but save is not loaded");
            return;
        }

        if (unit == null || unit == null)
        {
            Debug.Log("Null unit!");
            return;
        }

        // The saved unitType is an integer and is cast to UnitTypes for the lookup.
        if (unitPrefabPaths.ContainsKey((UnitTypes)unit.unitType))
        {
            // Load unit prefab from path specified in the saved data
            GameObject u = Instantiate(Resources.Load(unitPrefabPaths[(UnitTypes)unit.unitType], typeof(GameObject)), unit.position, Quaternion.Euler(unit.rotation)) as GameObject;

            // set disabled while configuring
            u.SetActive(false);

            // Load parent class GameObject data
            PGameObject go = WIPSaveGame.Instance.save.gameobjects.Find(x => x.id == unit.gameObjectId);
            // If no GameObject record matches, the method returns with the new instance still
            // inactive in the scene.
            if (go == null || go == null)
            {
                Debug.Log("GameObject not found in save data !!");
                return;
            }

            u.isStatic = go.isStatic;
            u.layer = go.layer;
            u.name = go.name;
            u.tag = go.tag;
            // The instance has no parent, so local and world values set the same transform. The
            // world position and rotation written last are the values that remain.
            u.transform.localPosition = go.transform.localPosition;
            u.transform.localRotation = go.transform.localRotation;
            u.transform.localScale = go.transform.localScale;
            u.transform.position = go.transform.position;
            u.transform.rotation = go.transform.rotation;

            // Load data
            Unit uc = u.GetComponent<Unit>();

            uc.agressive = unit.agressive; 
            uc.Angle = unit.angle; 
            uc.BurnCondition = unit.burnCondition; 
            uc.Damage = unit.damage; 
            uc.ExpAmount = unit.expAmount; 
            uc.ExpToGive = unit.expToGive; 
            uc.FoodAmount = unit.foodAmount; 
            uc.Frozen = unit.frozen; 
            uc.Invulnerable = unit.invulnerable; 
            uc.killable = unit.killable; 
            uc.Life = unit.life; 
            uc.movingToTarget = unit.movingToTarget; 
            uc.neutral = unit.neutral; 
            uc.NextAttack = unit.nextAttack; 
            uc.offsetIdle = unit.offsetIdle; 
            uc.offsetMovement = unit.offsetMovement; 
            uc.offsetMovementTime = unit.offsetMovementTime; 
            uc.Player = unit.playerId; 
            uc.Position = unit.position; 
            uc.retreating = unit.retreating; 
            uc.Rotation = unit.rotation; 
            uc.Speed = unit.speed; 
            uc.UnitType = (UnitTypes)unit.unitType;
            uc.createdByScript = true;

            // Add and move unit to correct unitgroup
            List<UnitGroup> groups = GameData.players[unit.playerId].GetUnitGroupsInReference();

            // Count is taken before padding, so the loop bound stays fixed while entries are
            // added.
            int groupCount = groups.Count;

            // Increase group count if required
            if (groupCount < unit.unitGroupId + 1)
            {
                for (int i = 0; i < (unit.unitGroupId + 1) - groupCount; i++)
                {
                    groups.Add(null);
                }
            }

            // Create unitgroup if it doesn't yet exist
            if (groups[unit.unitGroupId] == null)
            {
                // The first unit that reaches an empty slot carries the new UnitGroup on its own
                // GameObject. Later units with the same id join that group.
                u.AddComponent<UnitGroup>();
                groups[unit.unitGroupId] = u.GetComponent<UnitGroup>();
            }

            // Add unit to group
            groups[unit.unitGroupId].AddUnit(uc);
            // uc.Group is read after AddUnit, and every unit added to the group writes the group
            // type and preload flag again.
            uc.Group.UnitGroupType = (UnitGroupTypes)unit.unitGroupType;
            uc.Group.isPreloadedGroup = true;

            Debug.Log("UNIT " + uc.name + " SPAWNED");

            // Enable
            u.SetActive(go.activeSelf);

            return;
        }

        Debug.LogError("Unit type not found in prefab path map - can't spawn!!");
    }

    /// <summary>
    /// Unlike SpawnUnit, this looks up the saved GameObject record before checking the type map. It
    /// instantiates directly at the record's world transform and does not use a position stored on
    /// the building.
    /// </summary>
    void SpawnBuilding(PBuilding building)
    {
        if (WIPSaveGame.Instance.loadComplete == false)
        {
            Debug.Log("Tried to spawn building but save is not loaded");
            return;
        }

        if(building == null || building == null)
        {
            Debug.Log("Null building");
            return;
        }

        // A building with no matching GameObject record is skipped before any prefab is loaded.
        PGameObject go = WIPSaveGame.Instance.save.gameobjects.Find(x => x.id == building.gameObjectId);
        if (go == null || go == null)
        {
            Debug.Log("GameObject not found in save data !!");
            return;
        }

        // Find prefab path of building type
        if (buildingPrefabPaths.ContainsKey((BuildingTypes)building.buildingType))
        {
            // Load building prefab from path specified in the saved data
            GameObject buildingObject = Instantiate(Resources.Load(buildingPrefabPaths[(BuildingTypes)building.buildingType], typeof(GameObject)), go.transform.position, go.transform.rotation) as GameObject;

            // set disabled while configuring
            buildingObject.SetActive(false);

            buildingObject.isStatic = go.isStatic;
            buildingObject.layer = go.layer;
            buildingObject.name = go.name;
            buildingObject.tag = go.tag;
            buildingObject.transform.localPosition = go.transform.localPosition;
            buildingObject.transform.localRotation = go.transform.localRotation;
            buildingObject.transform.localScale = go.transform.localScale;
            buildingObject.transform.position = go.transform.position;
            buildingObject.transform.rotation = go.transform.rotation;

            // Load data
            Building b = buildingObject.GetComponent<Building>();

            b.active = building.active;
            b.BuildingType = (BuildingTypes)building.buildingType;
            b.ConstructionTime = building.constructionTime;
            b.ConstructionWaitTime = building.constructionWaitTime;
            b.CostInFood = building.costInFood;
            b.CostInMinerals = building.costInMinerals;
            b.dead = building.dead;
            b.Depth = building.depth;
            b.healAmount = building.healAmount;
            b.healDistance = building.healDistance;
            b.Height = building.height;
            b.initialized = building.initialized;
            b.Life = building.life;
            b.maxAmount = building.maxAmount;
            b.maxLife = building.maxLife;
            b.Player = building.playerId;
            b.PopulationCapAdd = building.populationCapAdd;
            b.Width = building.width;
            b.createdByScript = true;

            // FinishBuilding runs after every saved field is copied and while the object is still
            // inactive. The building is then registered with its owner.
            b.FinishBuilding();
            // The owner index comes from b.Player, which was just set from the saved playerId. The
            // count change is recorded as Created.
            GameData.players[b.Player].AddBuilding(b, BuildingCountIncreaseReason.Created);

            // Enable
            buildingObject.SetActive(go.activeSelf);

            return;
        }

        Debug.LogError("Building type not found in prefab path map - can't spawn!!");
    }

    void Update()
    {

    }
}

// The one small playable level ("map01") and the prefabs its code loads by path or through inspector references,
// standing in for the game's level scene file: for each script, the objects, names, paths, child indices, tags,
// layers and serialized fields that it looks up, and nothing else. No art: placeholders named after their use.
//
// The map: a 120 x 120 floor (top at y = 0, layer Floor) under an A* grid of 2-unit cells; in the camera's first
// view the player's finished hive with three workers and a squad of legionnaires, a mineral vein, a fishing pool, a
// rock, a chest to the north-west and the computer player's two lizardmen to the east; a start cutscene (one
// dialog, Resources/Dialog/map01/intro) and one objective (gather 10 food).
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class LevelScene
    {
        public const string Name = "map01";

        // Unit prefabs (the paths SceneProgressLoader maps unit types to).
        public const string WorkerPath = "Prefabs/Units/Worker";
        public const string HunterPath = "Prefabs/Units/Hunter";
        public const string LegionnairePath = "Prefabs/Units/Legionnaire";
        public const string SalvagePath = "Prefabs/Units/SalvageUnit";
        public const string LizardmanPath = "Prefabs/Enemies/lizardman_axe";
        // Unit group prefabs (what UnitConstructionManager and HUDManager instantiate when a unit is trained).
        public const string WorkerGroupPath = "Prefabs/UnitGroups/WorkerGroup";
        public const string HunterGroupPath = "Prefabs/UnitGroups/HunterSquad";
        public const string LegionnaireGroupPath = "Prefabs/UnitGroups/LegionnaireSquad";
        public const string LizardmanGroupPath = "Prefabs/UnitGroups/LizardmanGroup";
        // Building prefabs (SceneProgressLoader's paths, and the rest of the build menu's).
        public const string HivePath = "Prefabs/Buildings/Players/hive_lv3";
        public const string BarracksPath = "Prefabs/Buildings/Players/barracks_lv3";
        public const string WorkerDenPath = "Prefabs/Buildings/Players/workerden_lv3";
        public const string TurretPath = "Prefabs/Buildings/Players/turret_lv3";
        public const string BurrowPath = "Prefabs/Buildings/Players/burrow";
        public const string SpringPath = "Prefabs/Buildings/Players/spring";
        // Effects, piles and items.
        public const string TargetCirclePath = "Prefabs/targetCircle";
        public const string UnitEffectPath = "Prefabs/UnitEffect";
        public const string MineralPilePath = "Prefabs/Resources/pileOfMinerals";
        public const string FishPilePath = "Prefabs/Resources/pileOfFish";
        public const string MeatPilePath = "Prefabs/Resources/pileOfMeat";
        /// <summary>The loot, one item a tier from tier 1 (ItemList's tables, each under LootPath): name, full name,
        /// type, the attack, defence and health it adds, and its description.</summary>
        static readonly (string name, string fullName, ItemType type, int attack, int defence, int health, string about)[] Loot =
        {
            ("RustySword", "Rusty Sword", ItemType.Weapon, 1, 0, 0, "An old blade."),
            ("ChitinShield", "Chitin Shield", ItemType.Shield, 0, 1, 0, "A plate of shell."),
            ("ScaleArmor", "Scale Armor", ItemType.Armor, 0, 2, 5, "Lizard scales, sewn tight."),
            ("BoneHelmet", "Bone Helmet", ItemType.Helmet, 1, 2, 5, "A skull worn as a helm."),
            ("AmberAmulet", "Amber Amulet", ItemType.Amulet, 2, 2, 10, "Warm to the touch."),
        };
        static string[] ItemIcons => Array.ConvertAll(Loot, item => "item_icon_" + item.name);
        static string LootPath(int tier) => "Prefabs/ItemDrops/" + Loot[tier].name;
        public const string ProjectilePath = "Prefabs/Projectiles/Spit";
        public const string UnitImagePath = "Prefabs/GUI/UnitImage";

        static int Floor => LayerMask.NameToLayer("Floor");
        static int UnitLayer => LayerMask.NameToLayer("Unit");
        static int BuildingLayer => LayerMask.NameToLayer("Building");
        static int TargetableLayer => LayerMask.NameToLayer("Targetable");
        static int GuiLayer => LayerMask.NameToLayer("GUI");

        public static void Register()
        {
            EngineLoop.RegisterScene(Name, Map01);

            // A worker is 1.3 units wide: it mines within 0.8 of that from its spot, and a move leaves it about a unit
            // from the spot.
            Resources.RegisterPrefab(WorkerPath, () => Sized(UnitPrefab("Worker", UnitTypes.Worker, Faction.Insectoid,
                UnitTasks.Move | UnitTasks.Attack | UnitTasks.Build | UnitTasks.Fishing | UnitTasks.GatherMeat | UnitTasks.GatherMinerals | UnitTasks.Mine | UnitTasks.ObstacleClear,
                life: 20, damage: 1, speed: 0.12f, aggressive: false), 1.3f));
            // A carrier is 1.7 units wide: it takes from a pile within 1.5 of that, and a move leaves it about a unit from
            // the middle of the pile's 2-unit cell.
            Resources.RegisterPrefab(SalvagePath, () => Sized(UnitPrefab("SalvageUnit", UnitTypes.Salvage_unit, Faction.Insectoid,
                UnitTasks.Move | UnitTasks.PickUpResources, life: 10, damage: 0, speed: 0.12f, aggressive: false), 1.7f));
            Resources.RegisterPrefab(LegionnairePath, () => UnitPrefab("Legionnaire", UnitTypes.Legionnaire, Faction.Insectoid,
                UnitTasks.Move | UnitTasks.Attack, life: 40, damage: 4, speed: 0.12f, aggressive: true));
            Resources.RegisterPrefab(HunterPath, () => UnitPrefab("Hunter", UnitTypes.Hunter, Faction.Insectoid,
                UnitTasks.Move | UnitTasks.RangedAttack, life: 25, damage: 3, speed: 0.12f, aggressive: true));
            Resources.RegisterPrefab(LizardmanPath, () => Drops(UnitPrefab("lizardman_axe", UnitTypes.Lizardman_Axe, Faction.Lizardmen,
                UnitTasks.Move | UnitTasks.Attack, life: 30, damage: 3, speed: 0.1f, aggressive: true)));

            Resources.RegisterPrefab(WorkerGroupPath, () => GroupPrefab("WorkerGroup", UnitGroupTypes.Worker, WorkerPath, 1, food: 5, minerals: 0, time: 3));
            Resources.RegisterPrefab(LegionnaireGroupPath, () => GroupPrefab("LegionnaireSquad", UnitGroupTypes.LegionnaireSquad, LegionnairePath, 3, food: 15, minerals: 0, time: 5));
            Resources.RegisterPrefab(HunterGroupPath, () => GroupPrefab("HunterSquad", UnitGroupTypes.HunterSquad, HunterPath, 3, food: 15, minerals: 5, time: 5));
            Resources.RegisterPrefab(LizardmanGroupPath, () => GroupPrefab("LizardmanGroup", UnitGroupTypes.Lizardman_Axe, LizardmanPath, 2, food: 0, minerals: 0, time: 5));

            Resources.RegisterPrefab(HivePath, () => BuildingPrefab("hive_lv3", BuildingTypes.Hive, BuildingNames.Hive, 5, 200, food: 0, minerals: 50, popCap: 10,
                new List<UnitGroupTypes> { UnitGroupTypes.Worker }));
            Resources.RegisterPrefab(BarracksPath, () => BuildingPrefab("barracks_lv3", BuildingTypes.Barracks, BuildingNames.Barracks, 4, 150, food: 0, minerals: 20, popCap: 5,
                new List<UnitGroupTypes> { UnitGroupTypes.LegionnaireSquad, UnitGroupTypes.HunterSquad }));
            Resources.RegisterPrefab(WorkerDenPath, () => BuildingPrefab("workerden_lv3", BuildingTypes.Worker_Den, BuildingNames.Worker_Den, 3, 100, food: 0, minerals: 15, popCap: 0,
                new List<UnitGroupTypes>()));
            Resources.RegisterPrefab(TurretPath, () => TurretPrefab());
            Resources.RegisterPrefab(BurrowPath, () => BuildingPrefab("burrow", BuildingTypes.Burrow, BuildingNames.Burrowa, 2, 60, food: 0, minerals: 10, popCap: 5,
                new List<UnitGroupTypes>()));
            Resources.RegisterPrefab(SpringPath, () => BuildingPrefab("spring", BuildingTypes.Spring, BuildingNames.Spring, 3, 100, food: 0, minerals: 15, popCap: 0,
                new List<UnitGroupTypes>()));

            // The markers and effects UnitSelection holds (the click markers and gathering effects remove themselves).
            foreach (string effect in new[] { "ClickIndicator", "EnemyClickIndicator", "NeutralClickIndicator", "ItemClickIndicator" })
                Resources.RegisterPrefab("Prefabs/Effects/" + effect, () => EffectPrefab(effect, 1f));
            foreach (string effect in new[] { "GatherMineralsEffect", "GatherMeatEffect", "FishingEffect" })
                Resources.RegisterPrefab("Prefabs/Effects/" + effect, () => EffectPrefab(effect, 2f));
            foreach (string effect in new[] { "RallyPoint", "BoneDeath", "BloodPool", "BloodSpatter", "BonedustSpatter", "HealingEffect", "LevelUpEffect",
                "HoverItem", "HoverEnemy", "HoverNeutral", "HoverPlayer", "HoverBuilding", "HoverEnemyBuilding" })
                Resources.RegisterPrefab("Prefabs/Effects/" + effect, () => EffectPrefab(effect, 0));
            Resources.RegisterPrefab(UnitImagePath, UnitImagePrefab);
            Resources.RegisterPrefab(TargetCirclePath, TargetCircle);
            Resources.RegisterPrefab(UnitEffectPath, () => Serialized(new GameObject("UnitEffect", typeof(UnitEffects))));
            Resources.RegisterPrefab(MineralPilePath, () => PilePrefab("pileOfMinerals", ResourceTypes.Gold, "Mineral"));
            Resources.RegisterPrefab(FishPilePath, () => PilePrefab("pileOfFish", ResourceTypes.Food, "Meat"));
            Resources.RegisterPrefab(MeatPilePath, () => PilePrefab("pileOfMeat", ResourceTypes.Food, "Meat"));
            for (int i = 0; i < Loot.Length; i++)
            {
                int tier = i;
                Resources.RegisterPrefab(LootPath(tier), () => ItemPrefab(tier));
            }
            Resources.RegisterPrefab(ProjectilePath, () =>
            {
                GameObject spit = new GameObject("Spit", typeof(ProjectileScript));
                spit.GetComponent<ProjectileScript>().speed = 0.5f;
                return Serialized(spit);
            });
        }

        static GameObject Sized(GameObject unit, float size) { unit.GetComponent<Unit>().UnitSize = size; return unit; }
        static T Load<T>(string path) where T : Component { return Resources.Load<GameObject>(path).GetComponent<T>(); }
        static Transform Prefab(string path) { return Resources.Load<GameObject>(path).transform; }
        static T Art<T>(string path) where T : UnityEngine.Object { return Resources.Load<T>(path); }

        // ==== the scene ============================================================================================

        static void Map01()
        {
            // GameData wakes first: it makes the players that the AI, the conditions and the managers use in theirs.
            GameObject gameData = Build.Root("GameData", typeof(GameData));

            GameObject camera = MainCamera();
            Build.UICamera();
            Build.Root("EventSystem", typeof(EventSystem));
            // The skill circle that follows the mouse (GameData makes one from the prefab when the level has none).
            GameObject circle = Build.Root("aoeCircle", typeof(AoeCircle));
            Build.Child(circle, "Projector", typeof(Projector)).GetComponent<Projector>().enabled = false;

            Map();
            GameObject tech = Tech(gameData.GetComponent<GameData>());
            Cutscenes(gameData.GetComponent<GameData>(), tech);

            // The level's content.
            PlayerBuilding(HivePath, new Vector3(24, 0, 24));
            PlayerGroup(WorkerGroupPath, new Vector3(34, 0, 20));
            PlayerGroup(WorkerGroupPath, new Vector3(36, 0, 24));
            PlayerGroup(WorkerGroupPath, new Vector3(34, 0, 28));
            PlayerGroup(LegionnaireGroupPath, new Vector3(30, 0, 36));
            ResourceSpots(new Vector3(46, 0, 20), new Vector3(20, 0, 46));
            Rock(new Vector3(44, 0, 34));
            ChestSpot(new Vector3(12, 0, 56));
            Enemy();
            Objectives();
            // Each group of jobs adds what only it needs from its own file (host/Level.*.cs).
            ControlsContent(tech);
            CombatContent(tech);
            EconomyContent(tech);
            ProgressContent(tech);
            EventsContent(tech);
            Events2Content(tech);
            ExtraContent(tech);

            // What the serializer gives every script of the scene.
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
                if (go.transform.parent == null) Serialized(go);
        }

        static partial void ControlsContent(GameObject tech);
        static partial void CombatContent(GameObject tech);
        static partial void EconomyContent(GameObject tech);
        static partial void ProgressContent(GameObject tech);
        static partial void EventsContent(GameObject tech);
        static partial void Events2Content(GameObject tech);
        static partial void ExtraContent(GameObject tech);

        static GameObject MainCamera()
        {
            // The camera carries the selection and the building placement (HoverEffect and BuildButtons look
            // them up on it).
            GameObject camera = Build.MainCamera(typeof(CameraBoundaries), typeof(CameraMovement), typeof(BuildingPlacement));
            UnitSelectionObject(camera);
            camera.transform.position = new Vector3(34, 30, 4);
            camera.transform.eulerAngles = new Vector3(50, 0, 0);
            camera.GetComponent<Camera>().fieldOfView = 50;
            // HUDManager plays the selected building's clip through this child.
            Build.Child(camera, "BuildingSelectedSounds", typeof(AudioSource));
            // The camera may move over the floor.
            GameObject bounds = Build.Root("CameraBounds", typeof(BoxCollider));
            bounds.layer = LayerMask.NameToLayer("Ignore Raycast");
            bounds.transform.position = new Vector3(60, -5, 60);
            bounds.GetComponent<BoxCollider>().size = new Vector3(140, 1, 140);
            Build.Set(camera.GetComponent<CameraBoundaries>(), "allowedAreas", new List<Transform> { bounds.transform });
            return camera;
        }

        /// <summary>The floor, a rock, and the A* grid laid over them (nodes raycast down to the floor; what
        /// else a node's sphere touches blocks it, except units, buildings (their grids do) and the floor).</summary>
        static void Map()
        {
            GameObject floor = Build.Root("Floor", typeof(BoxCollider));
            floor.layer = Floor;
            floor.transform.position = new Vector3(60, -0.5f, 60);
            floor.GetComponent<BoxCollider>().size = new Vector3(140, 1, 140);

            GameObject map = Build.Root("AStarMap");
            map.transform.position = new Vector3(0, 10, 0);
            var generator = map.AddComponent<AStarMapGenerator>();
            generator.X = 120;
            generator.Y = 120;
            generator.Size = new Vector3(2, 0.5f, 2);
            generator.raycastToLand = true;
            generator.raycastLayers = new List<int> { Floor };
            generator.ignoreCollisionLayers = new List<int> { Floor, UnitLayer, BuildingLayer, LayerMask.NameToLayer("Ignore Raycast"), GuiLayer, LayerMask.NameToLayer("UI") };
        }

        static void Rock(Vector3 at)
        {
            GameObject rock = Build.Root("Rock", typeof(BoxCollider));
            rock.transform.position = at + new Vector3(0, 1, 0);
            rock.GetComponent<BoxCollider>().size = new Vector3(6, 2, 6);
        }

        // ---- _Tech: managers, the HUD and the old GUI --------------------------------------------------------------

        static GameObject Tech(GameData gameData)
        {
            GameObject tech = Build.Root("_Tech");
            Build.Child(tech, "_StartLevel");

            // The atlas renderer of the old GUI (GameData's uiManager/fontManager).
            GameObject uiManagerObject = Build.Child(tech, "UIManager", typeof(UIManager));
            UIManager uiManager = uiManagerObject.GetComponent<UIManager>();
            uiManager.atlasTexture = Art<Texture2D>("GUI/hud_atlas");
            gameData.uiManagerInHierarchy = uiManager;
            gameData.fontManagerInHierarchy = uiManager;

            // The old GUI: the HUD background whose alpha the new HUD follows, and the inventory button and slots.
            GameObject guiObject = Build.Child(tech, "GUI");
            guiObject.layer = GuiLayer;
            Interface gui = OldInterface(guiObject);
            OldObject(gui, "Background");
            OldObject(gui, "InventoryButton", InterfaceType.Button);
            OldGroup(gui, "InventorySlots", "Slot");
            gameData.interfaceInHierarchy = gui;

            // The old middle panel; the new HUD reads its name tables.
            var middle = guiObject.AddComponent<MiddleInformationGUI>();
            foreach (string field in new[] { "singleSelection", "multiSelection", "hiveObjectHealth" })
                Build.Set(middle, field, OldObject(gui, field));
            foreach (string field in new[] { "hiveObjectName", "hiveObjectHealthText", "constructionText" })
                Build.Set(middle, field, OldObject(gui, field, InterfaceType.Text));
            foreach (string field in new[] { "hiveObjectHealthPieces", "constructionbarBackground", "constructionbarPieces" })
                Build.Set(middle, field, OldObject(gui, field));
            Build.Set(middle, "inventorySlots", OldGroup(gui, "EquipSlots", "Slot"));
            Build.Set(middle, "unitsInSquad", OldGroup(gui, "UnitsInSquad", "UnitIcon"));
            Build.Set(middle, "enemyStats", OldGroup(gui, "EnemyStats", "StatIcon", "Value"));
            Build.Set(middle, "constructionQueue", OldGroup(gui, "ConstructionQueue", "ConstructionIcon", "Value"));
            Build.Set(middle, "unitGroups", OldGroup(gui, "UnitGroups", "UnitIcon", "UnitCount", "Highlight"));

            // The old inventory screen (InventoryGUI hides it in Awake; SceneProgressLoader looks for it by name).
            GameObject inventoryObject = Build.Child(tech, "InventoryGUI");
            inventoryObject.layer = GuiLayer;
            Interface inventory = OldInterface(inventoryObject);
            foreach (string name in new[] { "ExitButton", "EquipButton", "DissolveButton", "DissolveTrash", "Page1", "Page2", "Page3" })
                OldObject(inventory, name, InterfaceType.Button);
            foreach (string name in new[] { "Title", "Description", "Stats", "DnaAmount" })
                OldObject(inventory, name, InterfaceType.Text);
            OldObject(inventory, "DnaIcon");
            OldObject(inventory, "GrabIcon");
            OldGroup(inventory, "Slots", "Slot");
            var inventoryGui = guiObject.AddComponent<InventoryGUI>();
            inventoryGui.gui = gui;
            inventoryGui.inventory = inventory;

            // The settings, with the key bindings as set in the inspector (Options.Awake sets the camera keys).
            var options = Build.Child(tech, "Options", typeof(Options)).GetComponent<Options>();
            options.attackMoveKey = (int)KeyCode.F;
            options.holdKey = (int)KeyCode.H;
            options.stopKey = (int)KeyCode.X;
            options.findIdleKey = (int)KeyCode.Period;
            options.retreatKey = (int)KeyCode.G;
            options.inventoryKey = (int)KeyCode.I;
            options.skipCutsceneKey = (int)KeyCode.Space;
            options.buildKey = (int)KeyCode.B;
            options.deleteUnitsKey = (int)KeyCode.Delete;
            options.nextSelectedUnitKey = (int)KeyCode.Tab;
            options.skill1Key = (int)KeyCode.Z;
            options.skill2Key = (int)KeyCode.C;
            options.skill3Key = (int)KeyCode.V;
            // The old options screen, which Options makes from its prefab and the old in-level button opens.
            options.optionsPrefab = Resources.Load<GameObject>(MenuScenes.OptionsGuiPrefab);
            CameraButton(GameObject.Find("Main Camera"), "InGameOption", 1820, 1020, typeof(InGameOption));
            // Saving (the files are written by the PermanentObject's WIPSaveGame: a second one here would take over its
            // instance and leave it dead once the level is gone), and the voices.
            Build.Child(tech, "SaveMenu", typeof(SaveMenu));
            Build.Child(tech, "UISoundSource", typeof(AudioSource));
            GameObject advisorPlayer = Build.Child(tech, "AdvisorAudioPlayer", typeof(AudioSource));
            var advisor = Build.Child(tech, "Advisor", typeof(AdvisorAudio)).GetComponent<AdvisorAudio>();
            advisor.AdvisorAudioPlayer = advisorPlayer;
            advisor.NotEnoughFood = new List<AudioClip> { Art<AudioClip>("Audio/Advisor/NotEnoughFood") };
            advisor.NotEnoughMaterials = new List<AudioClip> { Art<AudioClip>("Audio/Advisor/NotEnoughMaterials") };
            advisor.YourForcesAreUnderAttack = new List<AudioClip> { Art<AudioClip>("Audio/Advisor/UnderAttack") };
            advisor.PopulationCapReached = new List<AudioClip> { Art<AudioClip>("Audio/Advisor/PopulationCap") };
            advisor.UnableToBuild = new List<AudioClip> { Art<AudioClip>("Audio/Advisor/UnableToBuild") };

            AudioDatabaseObject(tech);
            Build.Child(tech, "MouseRay", typeof(MouseRay));
            Build.Child(tech, "Controls", typeof(Controls));
            var buttonSounds = Build.Child(tech, "UIButtonSounds", typeof(UIButtonSounds)).GetComponent<UIButtonSounds>();
            Build.Set(buttonSounds, "buildUnitSound", new[] { Art<AudioClip>("Audio/UI/BuildUnit") });
            Build.Set(buttonSounds, "buildBuildingSound", new[] { Art<AudioClip>("Audio/UI/BuildBuilding") });
            Build.Child(tech, "UpgradeButtons", typeof(UpgradeButtons));
            Build.Child(tech, "LevelupManager", typeof(LevelupManager));
            Build.Child(tech, "EquipsInventory", typeof(EquipsInventory));
            var items = Build.Child(tech, "ItemList", typeof(ItemList)).GetComponent<ItemList>();
            List<ItemStats> Tier(int tier) => new List<ItemStats> { Load<ItemStats>(LootPath(tier)) };
            items.tier1Items = Tier(0);
            items.tier2Items = Tier(1);
            items.tier3Items = Tier(2);
            items.tier4Items = Tier(3);
            items.tier5Items = Tier(4);
            var construction = Build.Child(tech, "UnitConstructionManager", typeof(UnitConstructionManager)).GetComponent<UnitConstructionManager>();
            construction.workerUnit = Prefab(WorkerGroupPath);
            construction.legionnaireUnit = Prefab(LegionnaireGroupPath);
            construction.hunterUnit = Prefab(HunterGroupPath);

            Hud(tech);
            return tech;
        }

        /// <summary>The units' sounds: for the Unit list, a sub-list per sound kind (2 attack, 3 taking damage, ...)
        /// holding a clip for each unit type.</summary>
        static void AudioDatabaseObject(GameObject tech)
        {
            var database = Build.Child(tech, "AudioDatabase", typeof(AudioDatabase)).GetComponent<AudioDatabase>();
            var kinds = new ADSubTypeList[4];
            for (int k = 0; k < kinds.Length; k++)
            {
                var types = new ADTypeList[(int)UnitTypes.Amount];
                for (int t = 0; t < types.Length; t++)
                    types[t] = new ADTypeList { Name = ((UnitTypes)t).ToString(), audioClipList = new[] { Art<AudioClip>("Audio/Units/" + (UnitTypes)t + "/" + k) } };
                kinds[k] = new ADSubTypeList { Name = "Sounds" + k, typeList = types };
            }
            database.baseLists = new[] { new ADBaseList { Name = "Unit", audioType = 0, subTypeList = kinds, typeList = new ADTypeList[0] } };
        }

        static void UnitSelectionObject(GameObject camera)
        {
            var selection = camera.AddComponent<UnitSelection>();
            selection.pileOfMinerals = Prefab(MineralPilePath);
            selection.pileOfFish = Prefab(FishPilePath);
            selection.pileOfMeat = Prefab(MeatPilePath);
            selection.salvageUnit = Prefab(SalvagePath);
            selection.shadowSalvageUnit = Prefab(SalvagePath);
            selection.hiveBuilding = Prefab(HivePath);
            selection.barracksBuilding = Prefab(BarracksPath);
            selection.workerdenBuilding = Prefab(WorkerDenPath);
            // The markers and effects it and the units spawn.
            selection.clickIndicator = Effect("ClickIndicator");
            selection.enemyClickIndicator = Effect("EnemyClickIndicator");
            selection.neutralClickIndicator = Effect("NeutralClickIndicator");
            selection.ItemClickIndicator = Effect("ItemClickIndicator");
            selection.boneDeath = Effect("BoneDeath");
            selection.bloodPool = Effect("BloodPool");
            selection.bloodSpatter = Effect("BloodSpatter");
            selection.bonedustSpatter = Effect("BonedustSpatter");
            selection.healingEffect = Effect("HealingEffect");
            selection.levelUpEffect = Effect("LevelUpEffect");
            selection.gatherMineralsEffect = Effect("GatherMineralsEffect");
            selection.gatherMeatEffect = Effect("GatherMeatEffect");
            selection.fishingEffect = Effect("FishingEffect");
            foreach (string hover in new[] { "hoverItem", "hoverEnemy", "hoverNeutral", "hoverPlayer", "hoverBuilding", "hoverEnemyBuilding" })
                Build.Set(selection, hover, Effect(char.ToUpper(hover[0]) + hover.Substring(1)));
            selection.dragWidth = 4;
            selection.dragHeight = 4;
        }

        // ---- the HUD (uGUI) -------------------------------------------------------------------------------------

        static void Hud(GameObject tech)
        {
            GameObject canvas = Build.UI(tech, "HUD", typeof(Canvas), typeof(GraphicRaycaster));

            // The tooltip panel that every ToolTipMessage registers with.
            Build.TooltipPanel(canvas);

            GameObject hudObject = Build.UI(canvas, "HUDManager");
            var hud = hudObject.AddComponent<HUDManager>();
            hudObject.AddComponent<SkillButtons>();
            hudObject.AddComponent<IconPictureReferenceBank>().Icons = new List<Sprite>();

            // The command grid: 20 slots, each the button (child 0, with its tooltip), its icon (child 1) and the
            // cooldown text (child 2) over it, which let the pointer through. The bottom right of the screen, four
            // rows of five from the top left, as the code numbers them (the skills 15-18, back 19).
            GameObject grid = Build.UI(hudObject, "ButtonGrid");
            for (int i = 0; i < 20; i++)
            {
                GameObject slot = Build.Place(Build.UI(grid, "Slot" + i), 1520 + i % 5 * 84, 160 - i / 5 * 42, 80, 40);
                Build.Place(Build.UI(slot, "Button", typeof(Image), typeof(Button), typeof(ToolTipMessage)), 0, 0, 80, 40);
                Img(slot, "Icon").raycastTarget = false;
                Text(slot, "Cooldown").raycastTarget = false;
            }
            hud.ButtonGrid = grid;
            hud.UnitGrid = Build.Place(Build.UI(hudObject, "UnitGrid"), 760, 95, 600, 170);
            Build.Grid(hud.UnitGrid, new Vector2(56, 56), Vector2.zero);
            hud.UnitImagePrefab = Resources.Load<GameObject>(UnitImagePath);

            // The middle panel, at the bottom between the portrait and the grid: one of these is shown for the selection.
            hud.SingleInfo = Build.Place(Build.UI(hudObject, "SingleInfo"), 760, 95, 600, 170);
            hud.MultiInfo = Build.Place(Build.UI(hudObject, "MultiInfo"), 760, 95, 600, 170);
            hud.BuildingInfo = Build.Place(Build.UI(hudObject, "BuildingInfo"), 760, 95, 600, 170);
            hud.TargetableInfo = Build.Place(Build.UI(hudObject, "TargetableInfo"), 760, 95, 600, 170);

            GameObject single = hud.SingleInfo;
            hud.UnitPortrait = Img(hudObject, "UnitPortrait");
            Build.Place(hud.UnitPortrait.gameObject, 330, 95, 150, 150);
            hud.SingleUnitIcons = new List<Image>();
            for (int i = 0; i < 5; i++) hud.SingleUnitIcons.Add(Img(single, "UnitIcon" + i));
            hud.MapImage = Img(hudObject, "MapImage");
            hud.HealthFill = Bar(single, "HealthBar");
            hud.ExpFill = Bar(single, "ExpBar");
            hud.ExpTooltip = Build.UI(single, "ExpTooltip", typeof(ToolTipMessage)).GetComponent<ToolTipMessage>();
            hud.UnitLifeText = Text(single, "LifeText");
            hud.UnitExpText = Text(single, "ExpText");
            hud.UnitNameText = Text(single, "NameText");
            hud.UnitLevelText = Text(single, "LevelText");
            hud.UnitAttackText = Text(single, "AttackText");
            hud.UnitDefenseText = Text(single, "DefenseText");
            hud.ItemImageContainer = Build.Place(Build.UI(single, "Items"), 70, -45, 280, 44);
            hud.WeaponImage = Img(hud.ItemImageContainer, "Weapon");
            hud.HeadgearImage = Img(hud.ItemImageContainer, "Headgear");
            hud.ArmourImage = Img(hud.ItemImageContainer, "Armour");
            hud.ShieldImage = Img(hud.ItemImageContainer, "Shield");
            hud.Trinket1Image = Img(hud.ItemImageContainer, "Trinket1");
            hud.Trinket2Image = Img(hud.ItemImageContainer, "Trinket2");
            for (int i = 0; i < 6; i++) Build.Place(hud.ItemImageContainer.transform.GetChild(i).gameObject, i * 46, 0, 44, 44).AddComponent<ToolTipMessage>();

            GameObject building = hud.BuildingInfo;
            hud.BuildingHealthFill = Bar(building, "HealthBar");
            hud.BuildProgressFill = Img(building, "BuildProgress");
            hud.InProgressUnitNameText = Text(building, "InProgressName");
            hud.BuildingName = Text(building, "Name");
            hud.BuildingHealthText = Text(building, "HealthText");
            hud.QueueExtraText = Text(building, "QueueExtra");
            hud.BuildQueueContainer = Build.Place(Build.UI(building, "Queue"), 80, -45, 230, 50);
            hud.queueImages = new HUDManager.ImageAndTooltip[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject q = Build.Place(Build.UI(hud.BuildQueueContainer, "Queue" + i, typeof(Image), typeof(ToolTipMessage)), i * 60, 0, 50, 50);
                hud.queueImages[i] = new HUDManager.ImageAndTooltip { image = q.GetComponent<Image>(), tooltip = q.GetComponent<ToolTipMessage>() };
            }
            hud.TurretInfoContainer = Build.UI(building, "TurretInfo");
            hud.TurretAttackText = Text(hud.TurretInfoContainer, "Attack");

            GameObject targetable = hud.TargetableInfo;
            hud.TargetableBarContainer = Build.UI(targetable, "BarContainer");
            hud.TargetableBarFill = Bar(hud.TargetableBarContainer, "Bar");
            hud.TargetableBarText = Text(hud.TargetableBarContainer, "BarText");
            hud.TargetableNameText = Text(targetable, "Name");
            hud.TargetableHintText = Text(targetable, "Hint");

            // The stock along the top right.
            GameObject resources = Build.Place(Build.UI(hudObject, "Resources"), 1400, 1040, 440, 40);
            hud.FoodText = Text(resources, "Food");
            hud.MineralsText = Text(resources, "Minerals");
            hud.PopulationText = Text(resources, "Population");
            hud.DnaText = Text(resources, "Dna");
            for (int i = 0; i < 4; i++) Build.Place(resources.transform.GetChild(i).gameObject, i * 110, 0, 100, 40);

            GameObject inventoryButton = Build.Place(Build.UI(hudObject, "InventoryButton", typeof(Image), typeof(Button)), 1420, 60, 60, 60);
            hud.InventoryButton = inventoryButton.GetComponent<Button>();
            hud.InventoryButton.onClick.AddListener(hud.InventoryButtonClick);

            // What the build menu places and the buildings train.
            hud.HiveBuildingPrefab = Prefab(HivePath);
            hud.BarracksBuildingPrefab = Prefab(BarracksPath);
            hud.WorkerdenBuildingPrefab = Prefab(WorkerDenPath);
            hud.TurretBuildingPrefab = Prefab(TurretPath);
            hud.BurrowBuildingPrefab = new[] { Prefab(BurrowPath), Prefab(BurrowPath), Prefab(BurrowPath), Prefab(BurrowPath) };
            hud.SpringBuildingPrefab = Prefab(SpringPath);
            hud.WorkerGroupPrefab = Prefab(WorkerGroupPath);
            hud.LegionaireGroupPrefab = Prefab(LegionnaireGroupPath);
            hud.HunterGroupPrefab = Prefab(HunterGroupPath);

            // The portrait and item icons are cut out of atlases.
            hud.portraitAtlas = AtlasRenderer(hudObject, "PortraitAtlas", new[] {
                "portraitMiner", "portraitLegionnaire", "portraitHunter", "portraitLizardman", "portraitHive", "portraitBarracks",
                "portraitWorkerden", "portraitTurret", "portraitSpring", "portrait_Mineralvein2", "portrait_Fishpool2", "chest04_portrait" });
            hud.itemAtlas = AtlasRenderer(hudObject, "ItemAtlas", ItemIcons);
            hud.WorkerIcon = Icon("Worker");
            hud.HunterIcon = Icon("Hunter");
            hud.LegionnaireIcon = Icon("Legionnaire");
        }

        /// <summary>The icon of a selected group in the HUD's unit grid, with its unit count.</summary>
        static GameObject UnitImagePrefab()
        {
            GameObject go = new GameObject("UnitImage", typeof(RectTransform), typeof(Image), typeof(UnitImageReferences));
            var refs = go.GetComponent<UnitImageReferences>();
            refs.UnitImage = go.GetComponent<Image>();
            refs.UnitCountText = Build.UI(go, "Count", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            return go;
        }

        static Image Img(GameObject parent, string name) { return Build.UI(parent, name, typeof(Image)).GetComponent<Image>(); }
        static TextMeshProUGUI Text(GameObject parent, string name) { return Build.UI(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>(); }

        static MultiLifebarLerp Bar(GameObject parent, string name)
        {
            GameObject go = Build.UI(parent, name);
            var bar = go.AddComponent<MultiLifebarLerp>();
            bar.BackgroundBar = Img(go, "Background");
            bar.Foregroundbar = Img(go, "Foreground");
            return bar;
        }

        static HUDManager.UnitImageAndGlow Icon(string unit)
        {
            return new HUDManager.UnitImageAndGlow { normal = Art<Sprite>("GUI/Icons/" + unit), glow = Art<Sprite>("GUI/Icons/" + unit + "Glow") };
        }

        /// <summary>An atlas renderer whose atlas holds an 8x8 sprite for each name, side by side.</summary>
        static InterfaceRenderer AtlasRenderer(GameObject parent, string name, string[] sprites)
        {
            GameObject go = Build.Child(parent, name, typeof(InterfaceRenderer));
            var atlas = new Atlas { name = name, type = AtlasType.SpriteAtlas, sprites = new List<AtlasSprite>() };
            atlas.atlasTexture = new Texture2D(8 * sprites.Length, 8);
            atlas.width = 8 * sprites.Length;
            atlas.height = 8;
            for (int i = 0; i < sprites.Length; i++)
                atlas.sprites.Add(new AtlasSprite { name = sprites[i], w = 8, h = 8, pos = new Vector2(8 * i, 0) });
            var renderer = go.GetComponent<InterfaceRenderer>();
            renderer.atlas = atlas;
            return renderer;
        }

        // ---- the old GUI (Interface objects) ------------------------------------------------------------------------

        static Interface OldInterface(GameObject go)
        {
            return go.AddComponent<Interface>();
        }

        internal static InterfaceObject OldObject(Interface gui, string name, InterfaceType type = InterfaceType.One)
        {
            GameObject go = Build.Child(gui.gameObject, name);
            go.layer = gui.gameObject.layer;
            var o = go.AddComponent<InterfaceObject>();
            o.name = name;
            o.Type = type;
            o.mInterface = gui;
            gui.interfaceObjects.Add(o);
            return o;
        }

        /// <summary>An old in-level button: a box in front of the main camera at a screen spot (pixels), which gets
        /// OnMouseOver while the pointer is on it; its script reads the click there.</summary>
        static GameObject CameraButton(GameObject parent, string name, float x, float y, Type script)
        {
            Camera camera = GameObject.Find("Main Camera").GetComponent<Camera>();
            GameObject go = Build.Child(parent, name, typeof(BoxCollider), script);
            go.transform.position = camera.ScreenToWorldPoint(new Vector3(x, y, 1));
            go.transform.rotation = camera.transform.rotation;
            go.GetComponent<BoxCollider>().size = new Vector3(0.08f, 0.04f, 0.01f);
            return go;
        }

        /// <summary>A group object: its template group holds an object of each given name (the copies are made by
        /// SetGroups; lists show up to 12).</summary>
        internal static InterfaceObject OldGroup(Interface gui, string name, params string[] members)
        {
            InterfaceObject o = OldObject(gui, name, InterfaceType.Group);
            GameObject templateObject = Build.Child(o.gameObject, name + "Template");
            var template = templateObject.AddComponent<InterfaceGroup>();
            template.parentInterface = o;
            template.amount = 12;
            foreach (string member in members)
            {
                GameObject memberObject = Build.Child(templateObject, member);
                memberObject.layer = gui.gameObject.layer;
                var m = memberObject.AddComponent<InterfaceObject>();
                m.name = member;
                m.Type = InterfaceType.Button;
                m.mInterface = gui;
                m.partOfGroup = true;
                m.group = template;
                template.interfaceObjects.Add(m);
            }
            o.group = template;
            return o;
        }

        // ---- cutscenes ------------------------------------------------------------------------------------------------

        /// <summary>The level's cutscenes (GameData plays the start one a second in; the skip key jumps to its end)
        /// and what they speak through: the subtitle line with the speaker's portrait, and the voice.</summary>
        static void Cutscenes(GameData gameData, GameObject tech)
        {
            GameObject dialogUi = Build.UI(tech.transform.Find("HUD").gameObject, "Dialog");
            var portraits = dialogUi.AddComponent<SpeakerPortraitManager>();
            portraits.speakerText = Text(dialogUi, "SpeakerText");
            portraits.Portrait = Img(dialogUi, "Portrait");
            Build.Set(portraits, "shadow", Img(dialogUi, "Shadow"));
            Build.Set(portraits, "corruptedAdvisor", Img(dialogUi, "CorruptedAdvisor"));
            Build.Set(portraits, "corruptedAdvisorAnimator", Build.UI(dialogUi, "CorruptedAdvisorAnimation", typeof(Animator)).GetComponent<Animator>());
            Build.Set(portraits, "advisor", Art<Sprite>("GUI/Portraits/Advisor"));
            GameObject gui = tech.transform.Find("GUI").gameObject;
            // Not under an Interface: an Interface replaces the renderers below it with its own.
            AtlasRenderer(tech, "DialogPortraitAtlasRenderer", new[] { "Advisor" });
            var subtitles = gui.AddComponent<SubtitleGUI>();
            Build.Set(subtitles, "speakersIn", new List<SpeakerGUIObject> { new SpeakerGUIObject { name = "Advisor", image = OldObject(gui.GetComponent<Interface>(), "AdvisorPortrait") } });
            Build.Child(tech, "DialogAudio", typeof(AudioSource), typeof(DialogAudio));

            GameObject cutscenes = Build.Root("_Cutscenes", typeof(CutsceneList));
            GameObject start = Build.Child(cutscenes, "StartCutscene", typeof(Cutscene));
            var cutscene = start.GetComponent<Cutscene>();
            // The cursor is locked and hidden while it plays, and given back at its end.
            cutscene.keyframes = new List<CutsceneKeyframe> { Keyframe<KFDisableMouse>(start, "MouseOff"),
                Keyframe<KFDialog>(start, "AdvisorDialog", ("map", Name), ("cutscene", "intro")), Keyframe<KFEnableMouse>(start, "MouseOn") };
            cutscene.mainCutsceneTree = true;
            // Skipping deactivates the cutscene, so what puts things right lives beside it: the cursor at once.
            cutscene.SkipScript = Build.Child(cutscenes, "StartCutsceneSkip", typeof(SkipCutscene)).GetComponent<SkipCutscene>();
            cutscene.SkipScript.subtitleGUI = subtitles;
            cutscene.SkipScript.kframes1st = new List<CutsceneKeyframe> { Keyframe<KFEnableMouse>(cutscene.SkipScript.gameObject, "MouseOn") };
            cutscenes.GetComponent<CutsceneList>().cutscenesInOrder = new List<GameObject> { start };
            gameData.startCutsceneInHierarchy = cutscene;
        }

        // ---- the player's side ------------------------------------------------------------------------------------

        /// <summary>A finished building of player 0 placed in the scene: it registers with its player and raises
        /// the population cap on Start as a loaded building does, and is listed for the selection and the HUD as a
        /// placed building is.</summary>
        static Building PlayerBuilding(string path, Vector3 at)
        {
            Building building = FinishedBuilding(path, at);
            building.Player = 0;
            UnitSelection.Buildings.Add(building);
            return building;
        }

        /// <summary>A building placed in the scene finished: it starts as a loaded one, at full life.</summary>
        static Building FinishedBuilding(string path, Vector3 at)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path), at, Quaternion.identity);
            go.name = System.IO.Path.GetFileName(path);
            Building building = go.GetComponent<Building>();
            building.active = true;
            building.loadedFromSave = true;
            building.loadedLife = building.maxLife;
            building.loadedRallyPoint = building.spawningPoint.position + new Vector3(0, 0, -3);
            building.CreatedByPlayer = false;
            return building;
        }

        static UnitGroup PlayerGroup(string path, Vector3 at)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path), at, Quaternion.identity);
            go.name = System.IO.Path.GetFileName(path);
            UnitGroup group = go.GetComponent<UnitGroup>();
            group.Player = 0;
            group.CreatedByPlayer = false;
            return group;
        }

        // ---- resources ------------------------------------------------------------------------------------------------

        /// <summary>A mineral vein and a fishing pool: each a targetable with its amount, and the spots around it
        /// where workers stand to gather (the nearest one is used).</summary>
        static void ResourceSpots(Vector3 minerals, Vector3 fish)
        {
            Resource("MineralVein", minerals, new Vector3(3, 2, 3), UnitTasks.GatherMinerals, TargetableTypes.Mineral_Vein, 200);
            Resource("FishingSpot", fish, new Vector3(4, 0.4f, 4), UnitTasks.Fishing, TargetableTypes.Fishingspot, 200);
        }

        static GameObject Resource(string name, Vector3 at, Vector3 size, UnitTasks task, TargetableTypes type, int amount)
        {
            GameObject go = Build.Root(name, typeof(BoxCollider), typeof(TargetDetails), typeof(Targetable), typeof(ResourceDistanceDefiner));
            go.layer = TargetableLayer;
            go.transform.position = at;
            var box = go.GetComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
            var details = go.GetComponent<TargetDetails>();
            details.task = task;
            details.resourceAmount = amount;
            go.GetComponent<Targetable>().TargetableType = type;
            GatherSpots(go, size.x / 2 + 1.5f);
            return go;
        }

        /// <summary>Four spots around a resource, r from its middle, where the workers stand.</summary>
        static void GatherSpots(GameObject go, float r)
        {
            var spots = go.GetComponent<ResourceDistanceDefiner>();
            spots.distance = r;
            spots.spots = new List<ResourceSpot>();
            foreach (Vector3 offset in new[] { new Vector3(-r, 0, 0), new Vector3(r, 0, 0), new Vector3(0, 0, -r), new Vector3(0, 0, r) })
            {
                GameObject spot = Build.Child(go, "Spot", typeof(ResourceSpot));
                spot.transform.localPosition = offset;
                spots.spots.Add(spot.GetComponent<ResourceSpot>());
            }
        }

        /// <summary>A chest a worker opens by gathering from it; it then drops the rolled item.</summary>
        static void ChestSpot(Vector3 at)
        {
            GameObject chest = Build.Root("Chest", typeof(BoxCollider), typeof(TargetDetails), typeof(Targetable),
                typeof(ResourceDistanceDefiner), typeof(ItemDropDefiner), typeof(HoverEffect), typeof(ItemChest), typeof(AudioSource));
            chest.layer = TargetableLayer;
            chest.transform.position = at;
            chest.GetComponent<BoxCollider>().size = new Vector3(2, 1, 1.5f);
            chest.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            GatherSpots(chest, 2.5f);
            var details = chest.GetComponent<TargetDetails>();
            details.task = UnitTasks.GatherMinerals;
            details.resourceAmount = 3;
            chest.GetComponent<Targetable>().TargetableType = TargetableTypes.Chest;
            var drops = chest.GetComponent<ItemDropDefiner>();
            drops.isChest = true;
            drops.maxDrops = 1;
            drops.itemDrop = new List<ItemDropChance>();
            var itemChest = chest.GetComponent<ItemChest>();
            itemChest.body = Build.Child(chest, "Body");
            itemChest.particleSy = Build.Child(chest, "Sparkles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            itemChest.effect = Build.Child(chest, "Glow", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            itemChest.OpenSoundSource = chest.GetComponent<AudioSource>();
            itemChest.itemSpawnSpots = new List<Transform> { Build.Child(chest, "Spot0").transform, Build.Child(chest, "Spot1").transform };
            itemChest.itemSpawnSpots[0].localPosition = new Vector3(2, 0, 0);
            itemChest.itemSpawnSpots[1].localPosition = new Vector3(-2, 0, 0);
        }

        // ---- the computer player ------------------------------------------------------------------------------------

        static void Enemy()
        {
            GameObject ai = Build.Root("EnemyAI", typeof(CampaignAI));
            var campaign = ai.GetComponent<CampaignAI>();
            Build.Set(campaign, "faction", Faction.Lizardmen);
            Build.Set(campaign, "minerals", 100);
            Build.Set(campaign, "food", 100);
            Build.Set(campaign, "PopulationCap", 20);
            campaign.index = 1;

            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(LizardmanGroupPath), new Vector3(62, 0, 46), Quaternion.identity);
            go.name = "LizardmanGroup";
            UnitGroup group = go.GetComponent<UnitGroup>();
            group.faction = Faction.Lizardmen;
            Build.Set(campaign, "PreBuiltUnitGroups", new List<UnitGroup> { group });
            Build.Set(campaign, "PreBuiltUnits", new List<Unit>());
            Build.Set(campaign, "PreBuiltBuildings", new List<Building>());
            campaign.BuildableUnitGroup = new List<Transform>();
            campaign.BuildableBuildings = new List<Transform>();
            campaign.ResourceLocators = new List<ResourceLocator>();
            campaign.BuildingLocations = new List<BuildingLocation>();
        }

        // ---- objectives ----------------------------------------------------------------------------------------------

        static void Objectives()
        {
            GameObject go = Build.Root("_Objectives", typeof(LevelObjectives));
            var objectives = go.GetComponent<LevelObjectives>();
            var food = Build.Child(go, "GatherFood", typeof(FoodGotEventCondition)).GetComponent<FoodGotEventCondition>();
            food.unitType = UnitTypes.None;
            food.countRequired = 10;
            objectives.objectives = new List<Objective>
            {
                new Objective { name = "GatherFood", description = "Gather 10 food", conditions = new List<EventConditionBase> { food } },
            };
        }

        // ==== prefabs =================================================================================================

        /// <summary>An effect prefab: a particle system with one child system (a blood pool sizes its child); those
        /// that only mark a moment remove themselves after their time.</summary>
        static GameObject EffectPrefab(string name, float lifetime)
        {
            GameObject go = new GameObject(name, typeof(ParticleSystem));
            Build.Child(go, "Particles", typeof(ParticleSystem));
            if (lifetime > 0) go.AddComponent<DestroyObjectOnTime>().time = lifetime;
            return go;
        }

        static Transform Effect(string name) { return Prefab("Prefabs/Effects/" + name); }

        static GameObject TargetCircle()
        {
            GameObject go = new GameObject("targetCircle", typeof(Projector));
            go.SetActive(false);
            return go;
        }

        /// <summary>A unit: collider on the Unit layer with a body (so trigger areas notice it; Unit removes it on
        /// death), a legacy animation per action (a clip of one second each), an A* agent, a sound source, the Unit
        /// script and the push away from touching units.</summary>
        static GameObject UnitPrefab(string name, UnitTypes type, Faction faction, UnitTasks tasks, float life, float damage, float speed, bool aggressive)
        {
            GameObject go = new GameObject(name, typeof(CapsuleCollider), typeof(Rigidbody), typeof(AudioSource), typeof(Animation), typeof(AnimationHandler), typeof(AStarPathfinding), typeof(Unit),
                typeof(UnitCollision));
            go.layer = UnitLayer;
            var capsule = go.GetComponent<CapsuleCollider>();
            capsule.height = 2;
            capsule.center = new Vector3(0, 1, 0);

            Animations(go, AnimationTypes.Idle, AnimationTypes.BattleIdle, AnimationTypes.Move, AnimationTypes.Attack, AnimationTypes.Death,
                AnimationTypes.GatherMinerals, AnimationTypes.GatherMeat, AnimationTypes.Fishing, AnimationTypes.Mine, AnimationTypes.Build,
                AnimationTypes.DigDown, AnimationTypes.DigUp, AnimationTypes.DigChest, AnimationTypes.Heal, AnimationTypes.Special);

            var unit = go.GetComponent<Unit>();
            unit.UnitType = type;
            unit.faction = faction;
            Build.Set(unit, "tasks", tasks);
            unit.Life = unit.maxLife = life;
            unit.Damage = damage;
            unit.Speed = speed;
            unit.AttackSpeed = 1.5f;
            unit.AttackDistance = 2.25f;
            unit.RangedAttackDistance = 12;
            unit.PerceptionDistance = 12;
            unit.agressive = aggressive;
            unit.fogOfWarSize = 15;
            unit.healingParticles = new ParticleSystem[0];
            unit.ResourceHoldingPosition = Build.Child(go, "ResourceHoldingPosition").transform;
            unit.ResourceHoldingPosition.localPosition = new Vector3(0, 1.5f, 0.5f);
            if (type == UnitTypes.Hunter)
            {
                // The hunter's acid shot (its hits read whether the skill is on).
                var skills = go.AddComponent<UnitSkills>();
                Build.Set(skills, "skills", Skills.Acid);
                skills.skill1Cooldown = 20;
                skills.skillDuration = 5;
                skills.skill1Ready = true;
                skills.effect = Build.Child(go, "AcidEffect", typeof(ParticleSystem));
            }
            if ((tasks & UnitTasks.RangedAttack) != 0)
            {
                unit.goProjectile = Resources.Load<GameObject>(ProjectilePath);
                unit.ProjectileDefaultPosition = Build.Child(go, "ProjectilePosition").transform;
                unit.ProjectileDefaultPosition.localPosition = new Vector3(0, 1.5f, 0.5f);
            }
            return Serialized(go);
        }

        /// <summary>The legacy animation of an object and its AnimationHandler: a clip (of one second) per action, whose
        /// effect (a hit, a gathered piece) comes at its middle.</summary>
        static AnimationHandler Animations(GameObject go, params AnimationTypes[] types)
        {
            var animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            var handler = go.GetComponent<AnimationHandler>() ?? go.AddComponent<AnimationHandler>();
            handler.animation = animation;
            handler.Animations = new List<AnimationClass>();
            foreach (AnimationTypes t in types)
            {
                var clip = new AnimationClip { name = go.name + "_" + t };
                animation.AddClip(clip, clip.name);
                handler.Animations.Add(new AnimationClass
                {
                    name = t.ToString(), type = t, state = AnimationStates.Once,
                    animations = new List<HAnimationClip> { new HAnimationClip { clip = clip, animationTime = 50 } },
                });
            }
            return handler;
        }

        static GameObject GroupPrefab(string name, UnitGroupTypes type, string unitPath, int size, int food, int minerals, float time)
        {
            GameObject go = new GameObject(name, typeof(UnitGroup));
            var group = go.GetComponent<UnitGroup>();
            Unit unit = Load<Unit>(unitPath);
            var members = new List<Unit>();
            for (int i = 0; i < size; i++) members.Add(unit);
            Build.Set(group, "GroupUnits", members);
            group.UnitGroupType = type;
            group.maxAmount = size;
            group.CostInFood = food;
            group.CostInMinerals = minerals;
            group.ConstructionTime = time;
            group.PopulationAmount = 1;
            group.faction = unit.faction;
            group.targetCircleWanted = false;
            return Serialized(go);
        }

        /// <summary>A building: a square footprint of cells of 2 units, blocked but for the middle of its front row
        /// (where workers stand to build and carriers deliver); the body, the red/green placement highlights, a
        /// spawning and a rally point, the stacks a worker den and hive keep, and the Building script.</summary>
        static GameObject BuildingPrefab(string name, BuildingTypes type, BuildingNames buildingName, int cells, float life,
            int food, int minerals, int popCap, List<UnitGroupTypes> units)
        {
            GameObject go = new GameObject(name, typeof(BoxCollider), typeof(AudioSource), typeof(BuildingGrid), typeof(WorkerBuildingStacks), typeof(Building));
            go.layer = BuildingLayer;
            float size = cells * 2;
            var box = go.GetComponent<BoxCollider>();
            box.size = new Vector3(size - 1, 4, size - 1);
            box.center = new Vector3(0, 2, 0);

            var grid = go.GetComponent<BuildingGrid>();
            grid.GridSize = new Vector2(cells, cells);
            grid.Size = new Vector3(2, 2, 2);
            grid.walkable = new List<BuildingGridTypes>();
            for (int i = 0; i < cells * cells; i++)
                grid.walkable.Add(i == cells / 2 ? BuildingGridTypes.WALKABLEIMPORTANT : BuildingGridTypes.NONWALKABLE);

            var building = go.GetComponent<Building>();
            building.buildingGrid = grid;
            building.BuildingType = type;
            building.BuildingName = buildingName;
            // The hive's own (its units leave their side's buildings alone).
            building.faction = Faction.Insectoid;
            building.Life = building.maxLife = life;
            building.CostInFood = food;
            building.CostInMinerals = minerals;
            building.PopulationCapAdd = popCap;
            building.ConstructionTime = 6;
            building.ConstructionWaitTime = 1;
            building.Height = 4;
            building.Width = size;
            building.Depth = size;
            building.fogOfWarSize = 25;
            Build.Set(building, "buildableUnits", units);
            building.upgradeableUpgrades = new List<UpgradeTypes>();
            building.buildingBody = Build.Child(go, "Body").transform;
            building.buildingHighlightRed = Build.Off(Build.Child(go, "HighlightRed")).transform;
            building.buildingHighlightGreen = Build.Off(Build.Child(go, "HighlightGreen")).transform;
            building.spawningPoint = Build.Child(go, "SpawningPoint").transform;
            building.spawningPoint.localPosition = new Vector3(0, 0, -(size / 2 + 2));
            // A building that trains units sends them to its rally point (made from this marker when it is done).
            if (units.Count > 0) building.RallyPointIndicator = Resources.Load<GameObject>("Prefabs/Effects/RallyPoint");
            building.RangedHitPosition = building.transform;

            // The stacks the resource carriers fill; nobody collects from them.
            var stacks = go.GetComponent<WorkerBuildingStacks>();
            stacks.resourceStackFood = Stack(go, "FoodStack", ResourceTypes.Food);
            stacks.resourceStackMinerals = Stack(go, "MineralStack", ResourceTypes.Gold);
            return Serialized(go);
        }

        static GameObject TurretPrefab()
        {
            GameObject go = BuildingPrefab("turret_lv3", BuildingTypes.Turret, BuildingNames.Turret, 2, 80, food: 0, minerals: 10, popCap: 0, new List<UnitGroupTypes>());
            var turret = go.GetComponent<Building>();
            Build.Set(turret, "tasks", BuildingTasks.RangedAttack);
            turret.Damage = 3;
            turret.RangedAttackDistance = 14;
            turret.RangedAttackSpeed = 1.5f;
            turret.goProjectile = Resources.Load<GameObject>(ProjectilePath);
            turret.ProjectileDefaultPosition = Build.Child(go, "ProjectilePosition").transform;
            turret.ProjectileDefaultPosition.localPosition = new Vector3(0, 3, 0);
            turret.rangeCircle = Build.Off(Build.Child(go, "RangeCircle")).transform;
            turret.rotatingPart = Build.Child(go, "Head").transform;
            turret.animationHandler = Animations(go, AnimationTypes.Idle, AnimationTypes.Attack);
            turret.attackAudio = new List<AudioClip> { Art<AudioClip>("Audio/Buildings/TurretShot") };
            return go;
        }

        static ResourceStack Stack(GameObject building, string name, ResourceTypes type)
        {
            GameObject go = Build.Child(building, name, typeof(ResourceStack));
            var stack = go.GetComponent<ResourceStack>();
            stack.type = type;
            stack.dontGather = true;
            stack.ResourceGameObjects = new List<GameObject>();
            for (int i = 0; i < 3; i++) stack.ResourceGameObjects.Add(Build.Off(Build.Child(go, "Piece" + i)));
            return stack;
        }

        /// <summary>The pile a gathering worker makes beside the resource: its pieces, the item a carrier takes
        /// home (tagged with what it is), and the effect shown when a piece is added.</summary>
        static GameObject PilePrefab(string name, ResourceTypes type, string itemTag)
        {
            GameObject go = new GameObject(name, typeof(ResourceStack), typeof(BoxCollider));
            go.layer = TargetableLayer;
            var stack = go.GetComponent<ResourceStack>();
            stack.type = type;
            stack.ResourceGameObjects = new List<GameObject>();
            for (int i = 0; i < 5; i++) stack.ResourceGameObjects.Add(Build.Off(Build.Child(go, "Piece" + i)));
            GameObject item = Build.Off(Build.Child(go, "CarriedItem"));
            item.tag = itemTag;
            stack.resourceItem = item;
            stack.ReceivedAnimation = Build.Off(Build.Child(go, "ReceivedEffect"));
            return Serialized(go);
        }

        /// <summary>The loot item of a tier (from 0); the higher the tier, the more DNA it dissolves into.</summary>
        static GameObject ItemPrefab(int tier)
        {
            var (name, fullName, type, attack, defence, health, about) = Loot[tier];
            GameObject go = new GameObject(name, typeof(BoxCollider), typeof(AudioSource), typeof(ItemStats));
            Build.Child(go, "Model");
            var item = go.GetComponent<ItemStats>();
            item.itemRarity = (ItemRarity)tier;
            item.itemType = type;
            item.itemName = fullName;
            item.itemFullName = fullName;
            item.itemDescription = about;
            item.attackplus = attack;
            item.defplus = defence;
            item.hpplus = health;
            item.itemAmount = 1;
            item.dnaAmount = 5 * (tier + 1);
            return Serialized(go);
        }

        /// <summary>A lizardman's loot: an item on its death, of a tier rolled from the chances (tier 5 up to 5 in a
        /// hundred, tier 4 to 15, tier 3 to 30, tier 2 to 60, tier 1 the rest).</summary>
        static GameObject Drops(GameObject unit)
        {
            var drops = unit.AddComponent<ItemDropDefiner>();
            drops.dropChance = 99;
            drops.t5Chance = 5;
            drops.t4Chance = 15;
            drops.t3Chance = 30;
            drops.t2Chance = 60;
            drops.itemDrop = new List<ItemDropChance>();
            return unit;
        }

        // ==== the inspector's defaults ================================================================================

        /// <summary>What the editor's serializer gives every script in a scene or prefab: no serialized string, array
        /// or list of the game's scripts is left null (it loads as empty).</summary>
        static GameObject Serialized(GameObject root)
        {
            foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
                for (Type t = script.GetType(); t != null && t.Assembly == typeof(GameData).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                        if (f.GetValue(script) != null) continue;
                        if (f.FieldType == typeof(string)) f.SetValue(script, "");
                        else if (f.FieldType.IsArray) f.SetValue(script, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                        else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(script, Activator.CreateInstance(f.FieldType));
                    }
            return root;
        }
    }
}

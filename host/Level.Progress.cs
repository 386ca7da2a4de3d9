// What the items, objectives, save and pause-menu jobs (J14, J20, J22, J23) need in map01 beyond the shared level,
// and the scene the level moves on to.
//
// Under "GenericCanvas": the pause menu (Escape; its buttons continue, restart, save, load, options, exit, in that
// order), which spawns the options-and-saves panel from its prefab into this canvas; the inventory screen (the HUD's
// inventory button opens it: a grid of item slots, each dragged onto another to move it, clicked to select and
// double-clicked or "Equip" to put on the selected group); the names over dropped items; the objective text; the end
// screen (victory, defeat and the buttons play again/exit, load, continue/restart).
// The mission result: the old win screen (its ActivateMap unlocks map02 in hive.dat when it shows) and lose screen,
// switched on by the victory and defeat cutscenes; the victory plays once the objective "gather 10 food" is done, the
// defeat once the hive is destroyed. The lizardmen are a side objective ("Defeat the lizardmen": the computer
// player's population, its placed groups' to begin with, falls to nothing).
// South of the workers lie an old key (28, 14) and a pile of gold (40, 16). The preplaced lists name the level's
// groups, chest, resources, key, gold, mine walls and the computer player's attack for the in-level save; _Tech has
// the (switched off) save cheats.
// Victory's "Continue" loads Intro02, the intro of map02: a bare level (GameData and a camera).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class LevelScene
    {
        public const string CanvasOptionsPath = "Prefabs/UI/CanvasOptions";
        public const string InventorySlotPath = "Prefabs/UI/InventorySlot";
        public const string InventoryDragPath = "Prefabs/UI/InventoryDragImage";
        public const string ItemNameLabelPath = "Prefabs/UI/ItemNameLabel";
        public const string NextLevel = "map02";

        /// <summary>The scenes after map01: its intro and a bare map02 (called from Scenes.RegisterAll).</summary>
        public static void RegisterNextLevel()
        {
            EngineLoop.RegisterScene("Intro02", () => MenuScenes.IntroScene(NextLevel, "Act 2"));
            EngineLoop.RegisterScene(NextLevel, () =>
            {
                Build.Root("GameData", typeof(GameData));
                Build.MainCamera();
            });
        }

        static partial void ProgressContent(GameObject tech)
        {
            ProgressPrefabs();
            GameObject canvas = Build.UI(null, "GenericCanvas", typeof(Canvas), typeof(GraphicRaycaster));
            PauseMenu(canvas);
            InventoryScreen(canvas);
            ItemNameLabels(tech, canvas);
            MissionEnd(canvas);
            Pickups();
            Preplaced();
            // The developer's save cheats, off as shipped.
            Build.Child(tech, "DebugSave", typeof(DebugSave));
        }

        static void ProgressPrefabs()
        {
            // The options-and-saves panel of the pause menu (the menu's own, closed by its X).
            Resources.RegisterPrefab(CanvasOptionsPath, () =>
            {
                GameObject panel = MenuScenes.OptionsAndSavePanel(null, null);
                var options = panel.GetComponent<CanvasOptions>();
                panel.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(options.CloseOptionsMenu);
                Build.Set(options, "clickSounds", new[] { Art<AudioClip>("Audio/UI/MenuClick") });
                return Serialized(panel);
            });
            // An inventory slot: child 0 the item's picture, child 1 the pulsing highlight of a selected slot.
            Resources.RegisterPrefab(InventoryDragPath, () => new GameObject("InventoryDragImage", typeof(RectTransform), typeof(Image)));
            Resources.RegisterPrefab(InventorySlotPath, () =>
            {
                GameObject go = new GameObject("InventorySlot", typeof(RectTransform), typeof(Image), typeof(Button), typeof(InventorySlot), typeof(InventorySlotDrag));
                var slot = go.GetComponent<InventorySlot>();
                slot.SlotImage = Img(go, "ItemImage");
                Build.Set(slot, "highlightObject", Build.Off(Build.UI(go, "Highlight", typeof(Image), typeof(Animator))));
                go.GetComponent<Button>().onClick.AddListener(slot.SlotPressed);
                Build.Set(go.GetComponent<InventorySlotDrag>(), "dragObjectPrefab", Resources.Load<GameObject>(InventoryDragPath));
                return Serialized(go);
            });
        }

        // ---- the pause menu -------------------------------------------------------------------------------------

        static void PauseMenu(GameObject canvas)
        {
            GameObject root = Build.UI(canvas, "PauseMenu");
            var pause = root.AddComponent<CanvasPauseMenu>();
            GameObject buttons = Build.UI(Build.UI(root, "Menu", typeof(Image)), "Buttons");
            Build.Button(buttons, "ContinueButton", "CONTINUE", pause.ContinueButton);
            Build.Button(buttons, "RestartButton", "RESTART", pause.RestartLevelButton);
            Build.Button(buttons, "SaveButton", "SAVE GAME", pause.SaveButton);
            Build.Button(buttons, "LoadButton", "LOAD GAME", pause.LoadButton);
            Build.Button(buttons, "OptionsButton", "OPTIONS", pause.OptionsButton);
            Build.Button(buttons, "ExitButton", "EXIT TO MENU", pause.ExitButton);
            // A column of buttons in the middle of the screen.
            Build.Place(root, ("Menu", 960, 540, 400, 700), ("Menu/Buttons/ContinueButton", 0, 250, 300, 60),
                ("Menu/Buttons/RestartButton", 0, 150, 300, 60), ("Menu/Buttons/SaveButton", 0, 50, 300, 60),
                ("Menu/Buttons/LoadButton", 0, -50, 300, 60), ("Menu/Buttons/OptionsButton", 0, -150, 300, 60),
                ("Menu/Buttons/ExitButton", 0, -250, 300, 60));
            Build.Set(pause, "canvasOptionsPrefab", Resources.Load<GameObject>(CanvasOptionsPath));
            Build.Set(pause, "disabledSaveColor", new Color(0.5f, 0.5f, 0.5f, 1));
        }

        // ---- the inventory screen -----------------------------------------------------------------------------------

        static void InventoryScreen(GameObject canvas)
        {
            // InventoryUIManager takes its child 1 for the panel.
            GameObject root = Build.UI(canvas, "InventoryUI", typeof(AudioSource));
            Build.UI(root, "Header");
            GameObject panel = Build.UI(root, "InventoryPanel", typeof(Image));
            var manager = root.AddComponent<InventoryUIManager>();

            var grid = Build.UI(panel, "Grid", typeof(PopulateInventoryGrid)).GetComponent<PopulateInventoryGrid>();
            grid.SlotPrefab = Resources.Load<GameObject>(InventorySlotPath);
            grid.EmptyText = Text(panel, "EmptyText").gameObject;
            grid.EmptyText.GetComponent<TextMeshProUGUI>().text = "Your inventory is empty";
            grid.itemAtlas = AtlasRenderer(root, "ItemIcons", ItemIcons);

            Build.Set(manager, "gridPopulator", grid);
            Build.Set(manager, "equipButton", Build.Button(panel, "EquipButton", "EQUIP", manager.EquipSelected));
            Build.Set(manager, "dissolveButton", Build.Button(panel, "DissolveButton", "DISSOLVE", manager.DissolveSelected));
            Build.Set(manager, "dissolveTrashButton", Build.Button(panel, "DissolveTrashButton", "DISSOLVE JUNK", manager.DissolveTrash));
            Build.Button(panel, "CloseButton", "X", manager.ToggleInventory);
            Build.Set(manager, "itemNameText", Text(panel, "ItemName"));
            Build.Set(manager, "itemDescriptionText", Text(panel, "ItemDescription"));
            Build.Set(manager, "itemStatsText", Text(panel, "ItemStats"));
            Build.Set(manager, "itemDnaText", Text(panel, "ItemDna"));
            Build.Set(manager, "dnaImage", Img(panel, "DnaIcon").gameObject);
            // The panel in the middle of the screen: the slots in rows along its top, the buttons along its bottom.
            Build.Place(root, ("InventoryPanel", 960, 560, 900, 700), ("InventoryPanel/Grid", 0, 100, 540, 200),
                ("InventoryPanel/EquipButton", -280, -280, 240, 60), ("InventoryPanel/DissolveButton", 0, -280, 240, 60),
                ("InventoryPanel/DissolveTrashButton", 280, -280, 240, 60), ("InventoryPanel/CloseButton", 420, 320, 50, 50));
            Build.Grid(grid.gameObject, new Vector2(80, 80), new Vector2(10, 10));
            Build.Set(manager, "equipSounds", new[] { Art<AudioClip>("Audio/UI/Equip") });
            Build.Set(manager, "dissolveSounds", new[] { Art<AudioClip>("Audio/UI/Dissolve") });
        }

        /// <summary>The names over dropped items: the old GUI's group of label copies (background and text) that
        /// ItemNames hands out, and the canvas labels that follow them.</summary>
        static void ItemNameLabels(GameObject tech, GameObject canvas)
        {
            Resources.RegisterPrefab(ItemNameLabelPath, () =>
            {
                GameObject go = new GameObject("ItemNameLabel", typeof(RectTransform), typeof(Image), typeof(ItemNameLink));
                go.GetComponent<ItemNameLink>().NameText = Text(go, "Name");
                return go;
            });
            Interface gui = tech.transform.Find("GUI").GetComponent<Interface>();
            var names = tech.transform.Find("GUI").gameObject.AddComponent<ItemNames>();
            names.itemNameInterfaceObject = OldGroup(gui, "ItemNames", "ItemNamesBG", "ItemNamesText");
            var labels = Build.UI(canvas, "ItemNameLabels", typeof(CanvasItemNameManager)).GetComponent<CanvasItemNameManager>();
            labels.NamePrefab = Resources.Load<GameObject>(ItemNameLabelPath);
        }

        // ---- objectives, victory and defeat ------------------------------------------------------------------------

        static void MissionEnd(GameObject canvas)
        {
            // The objective text, and the side objective: the computer player starts with the population of the groups
            // it has.
            GameObject objectives = GameObject.Find("_Objectives");
            LevelObjectives levelObjectives = objectives.GetComponent<LevelObjectives>();
            var ai = GameObject.Find("EnemyAI").GetComponent<CampaignAI>();
            int population = 0;
            foreach (UnitGroup group in (List<UnitGroup>)Build.Get(ai, "PreBuiltUnitGroups")) population += group.PopulationAmount;
            Build.Set(ai, "Population", population);
            var lizardmen = Build.Child(objectives, "DefeatLizardmen", typeof(AllPlayerUnitsDeathCondition)).GetComponent<AllPlayerUnitsDeathCondition>();
            lizardmen.PlayerNo = 1;
            levelObjectives.objectives.Add(new Objective
            {
                type = ObjectiveType.side, name = "DefeatLizardmen", description = "Defeat the lizardmen",
                conditions = new List<EventConditionBase> { lizardmen },
            });
            GameObject text = Build.UI(canvas, "ObjectiveText", typeof(ObjectiveTextScript));
            TextMeshProUGUI objectiveText = Text(text, "Text");
            objectiveText.raycastTarget = false; // the HUD's text lets clicks through
            Build.Set(text.GetComponent<ObjectiveTextScript>(), "text", objectiveText);
            objectives.AddComponent<ObjectiveGUI>().levelObjectives = levelObjectives;

            // The old result screens, in front of the camera with their old buttons (play again or restart, and exit); the
            // win screen unlocks the next level when it shows.
            GameObject mission = Build.Child(GameObject.Find("Main Camera"), "MissionCompleted", typeof(MissionCompleted));
            GameObject complete = Build.Off(Build.Child(mission, "MissionComplete", typeof(ActivateMap)));
            complete.GetComponent<ActivateMap>().map = NextLevel;
            GameObject fail = Build.Off(Build.Child(mission, "MissionFailed"));
            CameraButton(complete, "InGamePlayAgain", 860, 300, typeof(InGamePlayAgain));
            CameraButton(complete, "InGameExit", 1060, 300, typeof(InGameExit));
            CameraButton(fail, "InGameRestart", 860, 300, typeof(InGameRestart));
            CameraButton(fail, "InGameExit", 1060, 300, typeof(InGameExit));
            Build.Set(mission.GetComponent<MissionCompleted>(), "Complete", complete);
            Build.Set(mission.GetComponent<MissionCompleted>(), "Fail", fail);

            // The end screen: 0 victory, 1 defeat, 2 the border with its three buttons (a text each).
            GameObject end = Build.UI(canvas, "WinLose");
            Build.Off(Build.UI(end, "Victory", typeof(Image)));
            Build.Off(Build.UI(end, "Defeat", typeof(Image)));
            GameObject border = Build.Off(Build.UI(end, "Border", typeof(Image)));
            Build.Button(border, "ExitPlayAgainButton", "", null);
            Build.Button(border, "LoadGameButton", "LOAD GAME", null);
            Build.Button(border, "ContinueRestartButton", "", null);
            Build.Place(end, ("Victory", 960, 650, 800, 300), ("Defeat", 960, 650, 800, 300), ("Border", 960, 300, 900, 120),
                ("Border/ExitPlayAgainButton", -300, 0, 260, 60), ("Border/LoadGameButton", 0, 0, 260, 60), ("Border/ContinueRestartButton", 300, 0, 260, 60));
            var winLose = end.AddComponent<WinLose>();
            Build.Set(winLose, "oldWinScreen", complete);
            Build.Set(winLose, "oldLoseScreen", fail);

            // The cutscenes that end the mission, and what starts them.
            var trigger = Build.Child(objectives, "VictoryTrigger", typeof(ObjectiveChangedEventCondition), typeof(EventTriggerer));
            trigger.GetComponent<ObjectiveChangedEventCondition>().objectiveToFinish = levelObjectives.objectives[0];
            MissionTrigger(trigger, MissionCutscene("VictoryCutscene", 0));
            var hiveGone = Build.Child(objectives, "DefeatTrigger", typeof(GameObjectDestroyedCondition), typeof(EventTriggerer));
            hiveGone.GetComponent<GameObjectDestroyedCondition>().objecti = GameObject.Find("hive_lv3");
            MissionTrigger(hiveGone, MissionCutscene("DefeatCutscene", 1));
        }

        static Cutscene MissionCutscene(string name, int state)
        {
            GameObject cutscenes = GameObject.Find("_Cutscenes");
            GameObject go = Build.Child(cutscenes, name, typeof(Cutscene));
            var keyframe = Build.Child(go, "MissionComplete", typeof(KFMissionComplete)).GetComponent<KFMissionComplete>();
            Build.Set(keyframe, "State", state);
            var cutscene = go.GetComponent<Cutscene>();
            cutscene.keyframes = new List<CutsceneKeyframe> { keyframe };
            cutscenes.GetComponent<CutsceneList>().otherCutscenesInOrder.Add(go);
            return cutscene;
        }

        static void MissionTrigger(GameObject trigger, Cutscene cutscene)
        {
            var play = trigger.AddComponent<PlayCutsceneEvent>();
            Build.Set(play, "cutscene", cutscene);
            Build.Set(play, "playOnlyOnce", true);
            var triggerer = trigger.GetComponent<EventTriggerer>();
            triggerer.conditions = new List<EventConditionBase> { trigger.GetComponent<EventConditionBase>() };
            triggerer.fireThis = play;
        }

        // ---- things lying on the map ------------------------------------------------------------------------------

        public static readonly Vector3 KeyAt = new Vector3(28, 0, 14), GoldAt = new Vector3(40, 0, 16);

        /// <summary>An old key (a click puts it in the player's bag) and a pile of gold (right-clicked with units selected,
        /// the nearest walks to it and brings in 10 minerals), south of the workers.</summary>
        static void Pickups()
        {
            ItemBase key = Pickup("OldKey", KeyAt);
            key.name = "Old Key";
            ItemBase gold = Pickup("GoldPile", GoldAt);
            gold.name = "Gold";
            gold.Item = false;
            gold.Minerals = true;
            gold.MineralsAmount = 10;
        }

        static ItemBase Pickup(string name, Vector3 at)
        {
            GameObject go = Build.Root(name, typeof(BoxCollider), typeof(AudioSource), typeof(ItemBase));
            // Out of the A* grid's and the orders' way: only the item itself looks for clicks on it.
            go.layer = LayerMask.NameToLayer("Ignore Raycast");
            go.transform.position = at;
            go.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            return go.GetComponent<ItemBase>();
        }

        // ---- what the in-level save restores -----------------------------------------------------------------------

        static void Preplaced()
        {
            GameObject go = Build.Root("_Preplaced", typeof(PreplacedUnitsList), typeof(PreplacedUnitGroupsList), typeof(PreplacedGameobjectsList),
                typeof(PreplacedMissionItemsList), typeof(PreplacedResourcesList), typeof(PreplacedTimePastConditionsList),
                typeof(PreplacedSpawnWavesEventList), typeof(PreplacedWallNetworksList), typeof(PreplacedFishAndMineralResourcesList),
                typeof(PreplacedAIAttackTasksList), typeof(PreplacedChestsList), typeof(PreplacedBossSkillsList), typeof(PreplacedDoorsList));
            var groups = new List<UnitGroup>();
            foreach (UnitGroup group in Object.FindObjectsOfType<UnitGroup>()) groups.Add(group);
            go.GetComponent<PreplacedUnitGroupsList>().placedGroups = groups;
            go.GetComponent<PreplacedWallNetworksList>().placedWallNetworks = new List<MineWallNetwork> { GameObject.Find("MineWalls").GetComponent<MineWallNetwork>() };
            var attacks = new List<AITaskMono>();
            foreach (AITaskMono task in GameObject.Find("EnemyAI/Tasks").GetComponents<AITaskMono>())
                if (task.Task is AIAttackTask) attacks.Add(task);
            go.GetComponent<PreplacedAIAttackTasksList>().placedAIAttackTasks = attacks;
            go.GetComponent<PreplacedMissionItemsList>().placedMissionItems = new List<ItemBase> { GameObject.Find("OldKey").GetComponent<ItemBase>() };
            go.GetComponent<PreplacedResourcesList>().placedResources = new List<ItemBase> { GameObject.Find("GoldPile").GetComponent<ItemBase>() };
            go.GetComponent<PreplacedChestsList>().placedChests = new List<TargetDetails> { GameObject.Find("Chest").GetComponent<TargetDetails>() };
            go.GetComponent<PreplacedFishAndMineralResourcesList>().placedResources = new List<TargetDetails>
                { GameObject.Find("MineralVein").GetComponent<TargetDetails>(), GameObject.Find("FishingSpot").GetComponent<TargetDetails>() };
        }
    }
}

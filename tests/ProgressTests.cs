/*
 * End-to-end tests that drive the running game with scripted input and then check its state:
 * inventory, the pause menu, objectives, victory and defeat, and saving and loading. Each test
 * enters the game through Start at a named scene or NewGame from the main menu. It then feeds
 * script strings such as "wait N", "click path", "press Key", "mouse x y", "drag a | b" and
 * "down"/"up" through Play or PlayUntil. Every call collects logged errors into the shared errors
 * list, and a test that plays calls NoErrors on it at the end. The data directory is created at
 * the first start and reused by any later start in the same test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.GameRun;

/// <summary>The item record of the old game's save1.sav (BinaryFormatter), as it wrote it.</summary>
[Serializable]
public class SaveItemStats
{
    /// <summary>
    /// BinaryFormatter records the class and field names along with the values, so renaming this
    /// class or its fields changes what the written save1.sav records contain.
    /// </summary>
    public string prefabPath;
    public int itemRarity, itemType, attackPlus, defPlus, hpPlus, itemAmount, dnaAmount, slot;
}

namespace Tests
{
    // Items and inventory (J14), objectives, victory and defeat (J20), saving and loading (J22) and the pause menu (J23),
    // started from the host as the program runs them.
    public class ProgressTests
    {
        /// <summary>
        /// Filled by every Start, Play, PlayUntil and NewGame call, so one NoErrors at the end of a
        /// test covers everything the game logged while it ran.
        /// </summary>
        readonly List<string> errors = new List<string>();
        /// <summary>
        /// The game's data directory for this test. A test that needs files there before the game
        /// starts assigns it first, as the save1.sav test does, and the ?? in Start and NewGame
        /// then keeps that directory.
        /// </summary>
        string data;

        /// <summary>Starts the game at a scene with a script, collecting every error and exception logged meanwhile.</summary>
        void Start(string scene, int frames, params string[] script)
        {
            // Reusing the directory lets a later NewGame in the same test see the hive.dat that an
            // earlier menu start saved.
            data = data ?? NewDataDir("progress-tests-");
            GameRun.Start(errors, scene, data, script, frames);
        }

        /// <summary>Goes on playing with more input.</summary>
        void Play(params string[] script) { GameRun.Play(errors, script); }

        /// <summary>Plays on until the condition holds (at most max frames).</summary>
        void PlayUntil(Func<bool> done, int max) { Collect(errors, () => EngineLoop.Run(max, done)); }

        /// <summary>A new game on Normal from the main menu, through the intro into map01.</summary>
        void NewGame(bool skipIntro = true) { GameRun.NewGame(errors, data = data ?? NewDataDir("progress-tests-"), skipIntro); }

        /// <summary>
        /// Scene paths of the inventory panel and the pause menu buttons, joined with child names
        /// in the click and drag scripts.
        /// </summary>
        const string Inventory = "GenericCanvas/InventoryUI/InventoryPanel/";
        const string Pause = "GenericCanvas/PauseMenu/Menu/Buttons/";

        [Fact]
        public void J23_EscapePausesAndTheMenuContinuesOpensOptionsAndExits()
        {
            // Paused while the start cutscene plays, the menu shows the cursor.
            NewGame(skipIntro: false);
            // The mouse is centred first, and "wait 2" gives the menu frames to open before the
            // asserts.
            Play("mouse 960 540", "wait", "press Escape", "wait 2");
            Assert.True(GameData.CutSceneIsPlaying());
            // A time scale of 0 is what the asserts treat as paused, even while the cutscene runs.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GameObject.Find("GenericCanvas/PauseMenu/Menu") != null);
            Assert.True(Cursor.visible && !Screen.lockCursor);

            Play("click " + Pause + "OptionsButton", "wait 2");
            Assert.True(CanvasOptions.Instance.gameObject.activeInHierarchy);
            Assert.Equal("OPTIONS", CanvasOptions.Instance.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text);
            Play("click GenericCanvas/CanvasOptions(Clone)/CloseButton", "wait 2");
            Assert.False(CanvasOptions.Instance.gameObject.activeSelf);
            // Closing Options must return to the pause menu and not resume the game, so time stays
            // stopped.
            Assert.Equal(0f, Time.timeScale);

            Play("click " + Pause + "ContinueButton", "wait 2");
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(GameObject.Find("GenericCanvas/PauseMenu/Menu"));
            // The cutscene hides the cursor again until its end gives it back: a click then picks the key up.
            Assert.True(!Cursor.visible && Screen.lockCursor);
            // Waits at most 600 frames for the cutscene to end, then checks that the cursor is
            // given back.
            PlayUntil(() => !GameData.CutSceneIsPlaying(), 600);
            Assert.True(Cursor.visible && !Screen.lockCursor);
            // MouseAt aims at a world point half a unit above the key, and a left click there
            // picks it up.
            Play(MouseAt(Host.LevelScene.KeyAt + new Vector3(0, 0.5f, 0)), "wait", "press Mouse0", "wait 2");
            Assert.True(GameData.players[0].inventory.HasItem(GameObject.Find("OldKey").GetComponent<ItemBase>()));

            // Exiting from the pause menu must leave the time scale at 1, so the paused state does
            // not follow the player into the main menu.
            Play("press Escape", "wait 2", "click " + Pause + "ExitButton", "wait 5");
            Assert.Equal("CanvasMainMenu", Application.loadedLevelName);
            Assert.Equal(1f, Time.timeScale);
            NoErrors(errors);
        }

        [Fact]
        public void J14_AClickedKeyGoesIntoTheBagAndClickedGoldIsFetchedOnce()
        {
            // Picking up the key both sets inInventory and moves the object to the world origin,
            // as the asserts below check.
            NewGame();
            ItemBase key = GameObject.Find("OldKey").GetComponent<ItemBase>(), gold = GameObject.Find("GoldPile").GetComponent<ItemBase>();
            Play(MouseAt(Host.LevelScene.KeyAt + new Vector3(0, 0.5f, 0)), "wait", "press Mouse0", "wait 2");
            Assert.True(GameData.players[0].inventory.HasItem(key));
            Assert.True(key.inInventory);
            Assert.Equal(Vector3.zero, key.transform.position);

            Unit worker = GameData.players[0].GetUnits().First(u => u.UnitType == UnitTypes.Worker);
            // A left click above the worker selects it, and a right click on the gold pile sends
            // it there.
            Play(MouseAt(worker.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3",
                MouseAt(Host.LevelScene.GoldAt + new Vector3(0, 0.5f, 0)), "wait", "press Mouse1", "wait");
            PlayUntil(() => GameData.players[0].minerals > 0, 600);
            // After the first minerals arrive, 60 more frames show whether a second trip happens.
            // The total must stay at exactly 10, and the pile must have moved to the origin.
            Play("wait 60");
            Assert.Equal(10, GameData.players[0].minerals);
            Assert.Equal(Vector3.zero, gold.transform.position);
            NoErrors(errors);
        }

        [Fact]
        public void InventorySlots_DraggedOntoAnItemSwapAndOntoABlankSlotMoveToTheEnd()
        {
            NewGame();
            // Three identical swords through PickUp, held in the order first, second, third.
            ItemStats first = PickUp(), second = PickUp(), third = PickUp();
            Play("click _Tech/HUD/HUDManager/InventoryButton", "wait 2");
            Transform grid = GameObject.Find(Inventory + "Grid").transform;
            // Three item slots plus the row's blank slots make six children here.
            Assert.Equal(6, grid.childCount); // three items and a row's blank slots
            // Renaming gives the drop target a path no other slot shares. The drag's source is the
            // slot found by the shared clone name.
            grid.GetChild(2).name = "Third";
            Play("drag " + Inventory + "Grid/InventorySlot(Clone) | " + Inventory + "Grid/Third", "wait 2");
            // Dropping the first slot onto the third swaps those two, and the second item stays in
            // the middle.
            Assert.Equal(new[] { third, second, first }, EquipsInventory.instance.equipsInventory);

            // Child 5 is a blank slot; the grid is found again because the swap may have changed
            // its children.
            GameObject.Find(Inventory + "Grid").transform.GetChild(5).name = "Blank";
            Play("drag " + Inventory + "Grid/InventorySlot(Clone) | " + Inventory + "Grid/Blank", "wait 2");
            // Dropped on a blank slot, the item now at the front (third) moves to the end, and
            // every item's slot index is renumbered 0, 1, 2 to match the list order.
            Assert.Equal(new[] { second, first, third }, EquipsInventory.instance.equipsInventory);
            Assert.Equal(new[] { 0, 1, 2 }, EquipsInventory.instance.equipsInventory.Select(i => i.slot));
            NoErrors(errors);
        }

        [Fact]
        public void J14_AShiftClickedSlotClickedAgainIsDissolvedOnceAndTheOtherItemStays()
        {
            NewGame();
            ItemStats first = PickUp(), second = PickUp();
            // DNA before dissolving, so the gain can be checked as exactly one item's worth.
            int dna = GameData.players[0].dna;
            // The first slot is clicked, then clicked again with Shift held: it stays selected once.
            Play("click _Tech/HUD/HUDManager/InventoryButton", "wait 2", "click " + Inventory + "Grid/InventorySlot(Clone)", "wait 2",
                "down LeftShift", "click " + Inventory + "Grid/InventorySlot(Clone)", "wait 2", "up LeftShift", "wait",
                "click " + Inventory + "DissolveButton", "wait 2");
            // Only the first item is gone, and DNA rose by its dnaAmount once. A double selection
            // would have dissolved the second item too or counted the first twice.
            Assert.Same(second, Assert.Single(EquipsInventory.instance.equipsInventory));
            Assert.Equal(dna + first.dnaAmount, GameData.players[0].dna);
            NoErrors(errors);
        }

        [Fact]
        public void J23_RestartFromThePauseMenuGivesBackTheInventoryTheLevelBeganWith()
        {
            // Progress with a sword in the inventory, as a won level leaves it in hive.dat.
            Start("CanvasMainMenu", 5, "wait 3");
            // Written into the permanent inventory and saved as map01 progress before a new game,
            // so the level starts with this sword.
            PermanentInfo.instance.inventory.Add(PermanentInfo.CreateItem(
                new SaveDataStructures.PItemStats("Prefabs/ItemDrops/RustySword", 0, (int)ItemType.Weapon, 1, 0, 0, 1, 5, 0), PermanentInfo.instance.transform));
            PermanentInfo.instance.SaveToFile("map01", null);
            Play("click Canvas/MainButtons/NewGameButton", "wait 2", "click Canvas/DifficultyButtons/Normal", "wait 150", "press Return", "wait 80", "press Space", "wait 5");
            Assert.Equal("map01", Application.loadedLevelName);
            // The new game's inventory starts with the saved sword.
            Assert.Equal("RustySword", Assert.Single(EquipsInventory.instance.equipsInventory).name);

            // The sword is dissolved into DNA from the inventory screen.
            Play("click _Tech/HUD/HUDManager/InventoryButton", "wait 2", "click " + Inventory + "Grid/InventorySlot(Clone)", "wait 2",
                "click " + Inventory + "DissolveButton", "wait 2", "click " + Inventory + "CloseButton", "wait 2");
            Assert.Empty(EquipsInventory.instance.equipsInventory);
            // Dissolving left 5 DNA and an empty inventory, which is the state a restart must
            // undo.
            Assert.Equal(5, GameData.players[0].dna);

            // Restart from the pause menu reloads map01.
            Play("press Escape", "wait 2", "click " + Pause + "RestartButton", "wait 150", "press Return", "wait 5");
            Assert.Equal("map01", Application.loadedLevelName);
            Assert.Equal(1f, Time.timeScale);
            ItemStats sword = Assert.Single(EquipsInventory.instance.equipsInventory);
            Assert.Equal("RustySword", sword.name);
            Assert.Equal(1, sword.attackplus);
            // After the restart the level's inventory is the same list object as the permanent
            // one, not a copy.
            Assert.Same(PermanentInfo.instance.inventory, EquipsInventory.instance.equipsInventory);
            NoErrors(errors);
        }

        /// <summary>Sends a worker to open the chest and pick up what it drops; returns the worker.</summary>
        Unit OpenChestAndPickUp()
        {
            // Takes the first worker of player 0; the level must have one.
            Unit worker = GameData.players[0].GetUnits().First(u => u.UnitType == UnitTypes.Worker);
            Vector3 chest = GameObject.Find("Chest").transform.position;
            // Left click selects the worker; a right click half a unit above the chest sends it
            // there.
            Play(MouseAt(worker.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3",
                MouseAt(chest + new Vector3(0, 0.5f, 0)), "wait", "press Mouse1", "wait");
            // Items in the inventory sit at y -100, so the first item above -50 is one lying in
            // the level. Any item already on the ground would be found instead of the chest's
            // drop.
            Func<ItemStats> dropped = () => UnityEngine.Object.FindObjectsOfType<ItemStats>().FirstOrDefault(i => i.transform.position.y > -50);
            // Up to 1500 frames for the worker to reach the chest and the drop to appear, then up
            // to 600 for the pickup.
            PlayUntil(() => dropped() != null, 1500);
            ItemStats item = dropped();
            Play(MouseAt(item.transform.position), "wait", "press Mouse1", "wait");
            PlayUntil(() => EquipsInventory.instance.equipsInventory.Count > 0, 600);
            // Returns the worker so callers can equip the item on it and check its stats.
            return worker;
        }

        [Fact]
        public void J14_AChestItemIsPickedUpEquippedFromTheInventoryAndRaisesAttack()
        {
            NewGame();
            Unit worker = OpenChestAndPickUp();
            ItemStats sword = Assert.Single(EquipsInventory.instance.equipsInventory);
            Assert.Equal("RustySword", sword.name);
            // An item in the inventory is parked at y -100.
            Assert.Equal(-100f, sword.transform.position.y);
            // Damage before equipping, for the plus-one check below.
            float damage = worker.Damage;

            // The HUD's button opens the inventory; the slot is selected and equipped on the selected worker.
            Play("click _Tech/HUD/HUDManager/InventoryButton", "wait 2");
            Assert.True(InventoryUIManager.Instance.inventoryObject.activeSelf);
            Play("click " + Inventory + "Grid/InventorySlot(Clone)", "wait 2");
            Assert.Equal("Rusty Sword", GameObject.Find(Inventory + "ItemName").GetComponent<TextMeshProUGUI>().text);
            Play("click " + Inventory + "EquipButton", "wait 2");
            // Equipping takes the item out of the inventory and puts it in the group's equips at
            // index 3.
            Assert.Empty(EquipsInventory.instance.equipsInventory);
            Assert.Same(sword, worker.Group.equips[3]);
            Assert.Equal(damage + 1, worker.Damage);
            // Only the weapon image is shown; the shield image stays hidden.
            Assert.True(HUDManager.Instance.WeaponImage.gameObject.activeSelf); // the HUD shows it in the weapon's place
            Assert.False(HUDManager.Instance.ShieldImage.gameObject.activeSelf);
            NoErrors(errors);
        }

        [Fact]
        public void J14_KilledLizardmenDropTheItemsOfTheirRolledTiersAndOneIsPickedUp()
        {
            NewGame();
            // Player 1's axe lizardmen, each of which must die before the drops are counted.
            List<Unit> lizards = GameData.players[1].GetUnits().Where(u => u.UnitType == UnitTypes.Lizardman_Axe).ToList();
            SendLegionnairesTo(errors, lizards[0].transform.position, 0);
            // Waits at most 2000 frames for every one of them to reach zero life, then 5 more for
            // the drops.
            PlayUntil(() => lizards.All(l => l.Life <= 0), 2000);
            Play("wait 5");
            // Each dropped the item of the loot table of its tier.
            ItemStats[] drops = UnityEngine.Object.FindObjectsOfType<ItemStats>().Where(i => i.transform.position.y > -50).ToArray();
            // Exactly two drops above the -50 cut-off, one per killed lizardman here.
            Assert.Equal(2, drops.Length);
            ItemList loot = ItemList.instance;
            var tiers = new[] { loot.tier1Items, loot.tier2Items, loot.tier3Items, loot.tier4Items, loot.tier5Items };
            // itemRarity indexes the tier lists from zero, so tier2 picks tier2Items. Each list
            // must hold exactly one item whose name matches the drop.
            Assert.All(drops, item => Assert.Equal(Assert.Single(tiers[(int)item.itemRarity]).name, item.name));

            // A right click with the squad selected fetches one into the inventory.
            Play(MouseAt(drops[0].transform.position), "wait", "press Mouse1", "wait");
            PlayUntil(() => EquipsInventory.instance.equipsInventory.Count > 0, 600);
            // The picked item is the same object that lay on the ground, now in the inventory.
            Assert.Same(drops[0], Assert.Single(EquipsInventory.instance.equipsInventory));
            NoErrors(errors);
        }

        /// <summary>An item as a picked-up drop is put in the inventory.</summary>
        static ItemStats PickUp()
        {
            // Spawned at y -100, where inventory items are kept and below the -50 cut-off the drop
            // searches use.
            var item = UnityEngine.Object.Instantiate(Resources.Load<ItemStats>("Prefabs/ItemDrops/RustySword"), new Vector3(0, -100, 0), Quaternion.identity);
            // Instantiate appends "(Clone)" to the name, so the name is reset to match the name
            // asserts.
            item.name = "RustySword";
            EquipsInventory.instance.AddItem(item);
            return item;
        }

        [Fact]
        public void J20_LosingTheHiveEndsTheLevelInDefeatAndRestartPlaysItAgain()
        {
            NewGame();
            // Player 0's hive nearest the origin.
            Building hive = GameData.players[0].GetClosestBuilding(BuildingTypes.Hive, Vector3.zero, BuildingLocationMarker.Center, true);
            Unit lizardman = GameData.players[1].GetUnits()[0];
            // Damage equal to maxLife, dealt by a lizardman, destroys the hive in one hit.
            hive.TakeDamage(hive.maxLife, lizardman);
            Play("wait 10");

            // Unity's == reports a destroyed object as null, which Assert.Null would not see.
            Assert.True(hive == null);
            Assert.True(MissionCompleted.Instance.WonOrLost);
            Assert.True(GameObject.Find(End + "Defeat") != null);
            Assert.Null(GameObject.Find(End + "Victory"));
            Assert.Equal("Restart", GameObject.Find(End + "Border/ContinueRestartButton/Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Exit", GameObject.Find(End + "Border/ExitPlayAgainButton/Text").GetComponent<TextMeshProUGUI>().text);
            // A defeat leaves the saved level unchanged.
            Assert.Equal("map01", PermanentInfo.instance.savedLevel); // nothing unlocked

            // The same button that reads Restart here reloads the level, with WonOrLost cleared
            // and a hive present again.
            Play("click " + End + "Border/ContinueRestartButton", "wait 150", "press Return", "wait 5");
            Assert.Equal("map01", Application.loadedLevelName);
            Assert.False(MissionCompleted.Instance.WonOrLost);
            Assert.NotNull(GameData.players[0].GetClosestBuilding(BuildingTypes.Hive, Vector3.zero, BuildingLocationMarker.Center, true));
            NoErrors(errors);
        }

        [Fact]
        public void J20_RestartPlaysTheLevelAgainWhenItWasStartedWithoutTheMenu()
        {
            // Cleared first so the level starts without a permanent object, as the next assert
            // checks.
            PermanentInfo.instance = null; // as in a new program, not kept from an earlier test's menu
            Start("map01", 20000, SkipStartCutscene);
            Assert.Null(PermanentInfo.instance);
            Building hive = GameData.players[0].GetClosestBuilding(BuildingTypes.Hive, Vector3.zero, BuildingLocationMarker.Center, true);
            hive.TakeDamage(hive.maxLife, GameData.players[1].GetUnits()[0]);
            // Restart must still reload map01 when there is no permanent object.
            Play("wait 10", "click " + End + "Border/ContinueRestartButton", "wait 150", "press Return", "wait 5");
            Assert.Equal("map01", Application.loadedLevelName);
            Assert.False(MissionCompleted.Instance.WonOrLost);
            NoErrors(errors);
        }

        /// <summary>
        /// Path of the save list inside the options canvas that the pause menu's Save and Load
        /// buttons open.
        /// </summary>
        const string Saves = "GenericCanvas/CanvasOptions(Clone)/LoadGame/";

        [Fact]
        public void J22_AGameSavedFromThePauseMenuLoadsBackUnitsResourcesAndCamera()
        {
            NewGame();
            Play(MouseAt(Host.LevelScene.KeyAt + new Vector3(0, 0.5f, 0)), "wait", "press Mouse0", "wait 2"); // the key into the bag
            // The worker takes the chest's sword and equips it, and "empower" gives it 5000 experience.
            Unit worker = OpenChestAndPickUp();
            Play("click _Tech/HUD/HUDManager/InventoryButton", "wait 2", "click " + Inventory + "Grid/InventorySlot(Clone)", "wait 2",
                "click " + Inventory + "EquipButton", "wait 2", "click " + Inventory + "CloseButton", "wait 2",
                "press E", "wait", "press M", "wait", "press P", "wait", "press O", "wait", "press W", "wait", "press E", "wait", "press R", "wait 2");
            // Experience 5000 and damage 2 are the values the load must bring back.
            Assert.Equal((5000, 2f), (worker.Group.ExpAmount, worker.Damage));
            // The level's own hive is hit.
            Building hive = GameData.players[0].GetClosestBuilding(BuildingTypes.Hive, Vector3.zero, BuildingLocationMarker.Center, true);
            // A partly damaged hive, whose life is saved and restored.
            hive.TakeDamage(80, GameData.players[1].GetUnits()[0]);
            // The loaded game has new unit objects, so the worker's group is found again by its
            // position in placedGroups.
            int index = PreplacedUnitGroupsList.instance.placedGroups.IndexOf(worker.Group);
            Play(MouseAt(worker.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3",
                MouseAt(new Vector3(40, 0, 14)), "wait", "press Mouse1", "wait", "mouse 960 540", "press Backspace", "wait 200");
            // Life, minerals and position are read after this damage and the extra minerals, which
            // are the values to expect after the load.
            worker.TakeDamage(5, GameData.players[1].GetUnits()[0]);
            GameData.players[0].AddMinerals(25);
            float minerals = GameData.players[0].minerals;
            Vector3 at = worker.transform.position;
            float life = worker.Life;

            // Saves into a new slot through the pause menu and confirms.
            Play("mouse 960 540", "press Escape", "wait 2", "click " + Pause + "SaveButton", "wait 2",
                "click " + Saves + "ScrollView/Viewport/Content/SaveGameButtonNEW SAVE/LoadButton", "wait 2",
                "click " + Saves + "AreYouSure/OkButton", "wait 2");
            // Camera and hive life are read right after saving, as the values a load must give
            // back.
            Vector3 camera = Camera.main.transform.position;
            float hiveLife = hive.Life;
            Play("click GenericCanvas/CanvasOptions(Clone)/CloseButton", "wait 2", "click " + Pause + "ContinueButton", "wait 2");
            // The new save lands as Saves/save1.dat in the data directory.
            Assert.True(File.Exists(Path.Combine(data, "Saves", "save1.dat")));

            // Play on: the worker walks away, the stock grows, the camera moves.
            Play(MouseAt(new Vector3(30, 0, 30)), "wait", "press Mouse1", "wait", "mouse 960 1079", "wait 30", "mouse 960 540", "wait 120");
            GameData.players[0].AddMinerals(100);
            Assert.True(Vector3.Distance(worker.transform.position, at) > 3);
            Assert.NotEqual(camera, Camera.main.transform.position);

            // Loads slot 0, the save made above, and confirms.
            Play("press Escape", "wait 2", "click " + Pause + "LoadButton", "wait 2",
                "click " + Saves + "ScrollView/Viewport/Content/SaveGameButton0/LoadButton", "wait 2",
                "click " + Saves + "AreYouSure/OkButton", "wait 150", "mouse 960 540", "press Return");
            Assert.Equal("map01", Application.loadedLevelName);
            // Only one frame is stepped before the camera and hive checks. The hive gains 1 life
            // in that frame, so the expected value is hiveLife + 1.
            EngineLoop.Step(); // the level's first frame puts the camera back, and the hive's health (which regenerates 1 at once)
            Assert.Equal(hiveLife + 1, GameData.players[0].GetClosestBuilding(BuildingTypes.Hive, Vector3.zero, BuildingLocationMarker.Center, true).Life);
            Assert.True(Vector3.Distance(camera, Camera.main.transform.position) < 0.01f, "camera " + camera + ", loaded " + Camera.main.transform.position);
            Play("wait 5");
            Assert.True(PermanentInfo.instance.loadedFromSave);
            Assert.Equal(minerals, GameData.players[0].minerals);
            // The first unit of the group at the worker's old index is the loaded worker.
            Unit loaded = PreplacedUnitGroupsList.instance.placedGroups[index].Units[0];
            // A position within 0.5 units counts as restored; life must match exactly.
            Assert.True(Vector3.Distance(at, loaded.transform.position) < 0.5f, "at " + at + ", loaded at " + loaded.transform.position);
            Assert.Equal(life, loaded.Life);
            Assert.Equal("RustySword", loaded.Group.equips[3].name);
            // The equipped sword comes back on the group, not in the inventory, with the
            // experience and damage it had.
            Assert.Empty(EquipsInventory.instance.equipsInventory);
            Assert.Equal((5000, 2f), (loaded.Group.ExpAmount, loaded.Damage));
            Assert.True(GameData.players[0].inventory.HasItem(GameObject.Find("OldKey").GetComponent<ItemBase>()));
            // The progress: the start cutscene was seen, and is not played again.
            Assert.Equal(1, SaveMenu.instance.seenCutscenesAmount);
            Assert.False(GameData.CutSceneIsPlaying());
            NoErrors(errors);
        }

        [Fact]
        public void J22_ProgressKeptInHiveDatOpensTheNextActAfterGoingBackToTheMenu()
        {
            NewGame();
            // 10 food completes the level's objective, which wins it.
            GameData.players[0].AddFood(10, UnitTypes.None);
            Play("wait 10", "click " + End + "Border/ExitPlayAgainButton", "wait 150", "press Return", "wait 5");
            Assert.Equal("map01", Application.loadedLevelName); // played again
            // After the replay the level is not marked as restarted.
            Assert.False(PermanentInfo.instance.levelRestarted);

            Play("press Escape", "wait 2", "click " + Pause + "ExitButton", "wait 5",
                "click Canvas/MainButtons/ContinueButton", "wait 2", "click Canvas/DifficultyButtons/Normal", "wait 2");
            Assert.Equal("CanvasMainMenu", Application.loadedLevelName);
            // Back in the menu, Continue reads map02 from hive.dat and unlocks the Map2 button.
            Assert.Equal("map02", PermanentInfo.instance.savedLevel);
            Assert.True(GameObject.Find("Canvas/MapContainer/Maps/TopRow/Map2").GetComponent<UnityEngine.UI.Button>().interactable);
            NoErrors(errors);
        }

        [Fact]
        public void J22_AnOldSave1SavStillLoads()
        {
            // The old game's progress file: version, last level, then tagged sections up to "end".
            data = NewDataDir("progress-tests-");
            // The file sits directly in the data directory, not in the Saves folder.
            using (var file = File.Create(Path.Combine(data, "save1.sav")))
            {
                // Each Serialize call writes one separate record, so the reader must take the
                // values back in this same order.
                var writer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                foreach (object part in new object[] { 2, "map03", "stats", 2, 1, 40, "inventory", 1,
                    new SaveItemStats { prefabPath = "Prefabs/ItemDrops/RustySword", itemRarity = 1, itemType = (int)ItemType.Weapon, attackPlus = 3, itemAmount = 1, dnaAmount = 7 },
                    "end" })
                    writer.Serialize(file, part);
            }

            Start("CanvasMainMenu", 100, "wait 3", "click Canvas/MainButtons/ContinueButton", "wait 2", "click Canvas/DifficultyButtons/Normal", "wait 2");
            // The asserts check the level, the attack and defense levels, and the one item read
            // from the file.
            Assert.Equal("map03", PermanentInfo.instance.savedLevel);
            Assert.Equal(2, PermanentInfo.instance.currentAttackLvl);
            Assert.Equal(1, PermanentInfo.instance.currentDefenseLvl);
            ItemStats sword = Assert.Single(PermanentInfo.instance.inventory);
            Assert.Equal("RustySword", sword.name);
            Assert.Equal(3, sword.attackplus);
            // itemRarity 1 in the old file maps to tier2.
            Assert.Equal(ItemRarity.tier2, sword.itemRarity);
            Assert.True(GameObject.Find("Canvas/MapContainer/Maps/TopRow/Map3").GetComponent<UnityEngine.UI.Button>().interactable);
            // Map3, the saved level, is open, while Map4 after it stays locked.
            Assert.False(GameObject.Find("Canvas/MapContainer/Maps/BottomRow/Map4").GetComponent<UnityEngine.UI.Button>().interactable);
            NoErrors(errors);
        }

        [Fact]
        public void ObjectiveTimer_CountsDownOnlyOnceFiredAndInSeconds()
        {
            // Builds the objective and timer by hand on a reset engine loop, without loading a
            // scene.
            EngineLoop.Reset();
            var objectives = new GameObject("_Objectives").AddComponent<LevelObjectives>();
            objectives.objectives = new List<Objective> { new Objective { name = "Survive", description = "Survive" } };
            var timer = objectives.gameObject.AddComponent<ObjectiveTimer>();
            timer.objectives = objectives;
            timer.ObjectiveText = "Survive";
            // The time is read as seconds, so 600 is ten minutes.
            timer.time = 600;

            // Sixty frames before FireEvent must leave the description untouched.
            EngineLoop.Run(60);
            Assert.Equal("Survive", objectives.objectives[0].description); // not started yet
            timer.FireEvent();
            EngineLoop.Run(150);
            // After firing, the description shows the remaining time as m:ss after the objective's
            // name, here three seconds below 10:00.
            Assert.Equal("Survive 9:57", objectives.objectives[0].description);
        }

        /// <summary>
        /// Path of the win/lose panel, whose buttons read Continue or Restart and Exit depending on
        /// the outcome.
        /// </summary>
        const string End = "GenericCanvas/WinLose/";

        [Fact]
        public void J20_TheDoneObjectiveWinsUnlocksMap02AndContinueMovesOn()
        {
            // Progress from an earlier run in hive.dat, with the backup copy of an interrupted save still beside it.
            Start("CanvasMainMenu", 5, "wait 3");
            PermanentInfo.instance.SaveToFile("map01", null);
            // A stale backup beside hive.dat must not stop the win from saving progress.
            File.WriteAllText(Path.Combine(data, "hive.dat.bak"), "stale");
            NewGame();
            Assert.Equal("\n<i>Gather 10 food</i>\n\n", ObjectiveTextScript.Text.text);
            // The sword in the inventory must be saved with the win and carried into the next
            // level.
            ItemStats sword = PickUp();
            GameData.players[0].AddFood(10, UnitTypes.None); // what a worker's catch hands in
            Play("wait 10");

            // One objective is done and the text moves on to the next, while the win already
            // counts.
            Assert.Single(LevelObjectives.Instance.doneObjectives);
            Assert.Equal("\n<i>Defeat the lizardmen</i>\n\n", ObjectiveTextScript.Text.text);
            Assert.True(MissionCompleted.Instance.WonOrLost);
            Assert.True(GameObject.Find(End + "Victory") != null);
            Assert.Equal("Continue", GameObject.Find(End + "Border/ContinueRestartButton/Text").GetComponent<TextMeshProUGUI>().text);
            // The win unlocked the next level, in hive.dat.
            Assert.Equal("map02", PermanentInfo.instance.savedLevel);
            // Reads slot 0 of the permanent save back from disk, which must now name map02 and
            // hold the sword's prefab path.
            Assert.True(WIPSaveGame.Instance.LoadPermanent(out SaveDataStructures.PPermanentSave save, 0));
            Assert.Equal("map02", save.lastUnlockedLevel);
            Assert.Equal("Prefabs/ItemDrops/RustySword", Assert.Single(save.inventory).prefabPath);

            Play("click " + End + "Border/ContinueRestartButton", "wait 150", "press Return", "wait 5");
            Assert.Equal("map02", Application.loadedLevelName);
            // The item came along, kept under the permanent object.
            Assert.Same(sword, Assert.Single(PermanentInfo.instance.inventory));
            Assert.True(sword != null);
            NoErrors(errors);
        }
    }
}

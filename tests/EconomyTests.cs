using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    // The economy of map01 as the player runs it from the HUD: gathering (J9), building (J10), training (J11),
    // research (J12) and the HUD's panels (J17); then the rules under them.
    public class EconomyTests
    {
        readonly List<string> errors = new List<string>();

        /// <summary>Starts the scene with the script, collecting every error and exception logged meanwhile.</summary>
        void Start(string scene, string[] script)
        {
            GameRun.Start(errors, scene, NewDataDir("economy-tests-"), script, 20000);
        }

        /// <summary>map01 started directly, its start cutscene skipped.</summary>
        void StartMap01() { Start("map01", SkipStartCutscene); }

        /// <summary>map01 reached as a new game from the menu (so the progress kept between levels is there), its start
        /// cutscene skipped.</summary>
        void StartNewGame() { NewGame(errors, NewDataDir("economy-tests-")); }

        void Play(params string[] script) { GameRun.Play(errors, script); }

        static string[] Order(Vector3 world) { return new[] { MouseAt(world), "wait", "press Mouse1", "wait 3" }; }

        static Unit Worker(float z) { return GameData.players[0].GetUnits().First(u => u.UnitType == UnitTypes.Worker && Mathf.Abs(u.transform.position.z - z) < 1); }

        /// <summary>An object of the old GUI's panel T (the Interface objects the panel shows and hides).</summary>
        static InterfaceObject Old<T>(string field) where T : Component { return (InterfaceObject)Host.Build.Get(Object.FindObjectOfType<T>(), field); }

        // ---- J9: gather ------------------------------------------------------------------------------------------

        [Fact]
        public void J9_AWorkerFishesACarrierBringsTheFishHomeAndAnotherMinesTheRockAway()
        {
            StartNewGame();
            PlayerClass player = GameData.players[0];
            TargetDetails pool = GameObject.Find("FishingSpot").GetComponent<TargetDetails>();
            GameObject wall = GameObject.Find("MineWalls/WallBlock");
            int wallNode = AStarMapGenerator.GetNodeByVector(Host.LevelScene.MineWallAt);
            Assert.False(AStarMapGenerator.Nodes[wallNode].walkable);

            Play(Click(Worker(28).transform.position + Vector3.up).Concat(Order(pool.transform.position)).ToArray());
            Play("wait 30"); // (two clicks closer together would be a double click, selecting every worker)
            Play(Click(Worker(20).transform.position + Vector3.up).Concat(Order(Host.LevelScene.MineWallAt + Vector3.up * 2)).Concat(new[] { "wait 1000" }).ToArray());

            // Each fish caught is the player's: the stock, the HUD and the old GUI's counter show it.
            Assert.True(player.food >= 5, "food " + player.food);
            Assert.Equal(200 - pool.resourceAmount, (int)player.food);
            Assert.Equal(player.food.ToString(), HUDManager.Instance.FoodText.text);
            Assert.Equal(((int)player.food).ToString(), Old<ResourceGUI>("foodAmount").Text);
            // A carrier from home took fish from the pile to the nearest of the hive and the worker den.
            Assert.Contains(player.GetBuildings(), b => b.GetComponent<WorkerBuildingStacks>().resourceStackFood.resourcePiece > 0);

            // The rock was cracked and cleared: its ground can be walked.
            Assert.False(wall.activeSelf);
            Assert.True(AStarMapGenerator.Nodes[wallNode].walkable);
            NoErrors(errors);
        }

        [Fact]
        public void TwoWorkersMiningAVeinsLastMineralTogetherEmptyItAndStop()
        {
            // Two workers standing on two of the vein's spots, boxed and sent to it, swing at the same time.
            StartMap01();
            TargetDetails vein = GameObject.Find("MineralVein").GetComponent<TargetDetails>();
            vein.resourceAmount = 1;
            Unit[] workers = { Worker(20), Worker(24) };
            workers[0].Position = workers[0].transform.position = new Vector3(43, 0, 20);
            workers[1].Position = workers[1].transform.position = new Vector3(46, 0, 17);
            Play("wait 2", MouseAt(new Vector3(41, 0, 24)), "wait", "down Mouse0", "wait 2", MouseAt(new Vector3(50, 0, 15)), "wait 2", "up Mouse0", "wait 5");
            Assert.Equal(2, UnitSelection.selectedUnits.Count);
            Play(Order(vein.transform.position + Vector3.up).Concat(new[] { "wait 300" }).ToArray());

            Assert.Equal(0, vein.resourceAmount);
            Assert.All(workers, w => Assert.False(w.HasTasks()));
            NoErrors(errors);
        }

        // ---- J10: build ------------------------------------------------------------------------------------------

        [Fact]
        public void J10_ABarracksIsRefusedOnTheHivePlacedOnFreeGroundPaidBuiltAndRaisesTheCap()
        {
            StartMap01();
            PlayerClass player = GameData.players[0];
            player.AddMinerals(20);
            Unit worker = Worker(28);
            Play(Click(worker.transform.position + Vector3.up));
            Assert.True(Old<BuildingConstructionGUI>("buildButton").Active);
            Play("click " + Grid + "15/Button", "wait 2", "click " + Grid + "1/Button", "wait 40");
            Assert.True(BuildingPlacement.placementModeActive);

            // The hive's cells are taken: the barracks is not put there.
            Play(Click(new Vector3(24, 0, 24)));
            Assert.True(BuildingPlacement.placementModeActive);
            Assert.Equal(20, player.minerals);
            Assert.Empty(player.GetBuildings(BuildingTypes.Barracks));

            Play(Click(new Vector3(10, 0, 44)));
            Assert.False(BuildingPlacement.placementModeActive);
            Assert.Equal(0, player.minerals);
            Building barracks = Assert.Single(player.GetBuildings(BuildingTypes.Barracks));
            Assert.False(barracks.FullyConstructed);
            // Selected while it is being built, it has no rally point yet.
            Play(Click(barracks.transform.position + new Vector3(0, 3, 2)));
            Assert.True(barracks.Selected);

            Play("wait 900");
            Assert.True(barracks.FullyConstructed);
            Assert.Equal(barracks.maxLife, barracks.Life);
            Assert.Equal(15, player.populationCap);
            Assert.False(worker.Frozen);
            // Finished, it trains: selected, it offers its squads.
            Play(Click(barracks.transform.position + new Vector3(0, 3, 2)));
            Assert.Contains(UnitGroupTypes.LegionnaireSquad, UnitConstructionManager.Instance.GetCurrentlyBuildableUnits());
            Assert.StartsWith("Legionnaire", HUDManager.Instance.ButtonGridButtonsTooltips[0].tooltipMessage);
            NoErrors(errors);
        }

        [Fact]
        public void J10_ABarracksPutDownAfterItsMineralsAreSpentIsNotMadeAndGivesNothingBack()
        {
            StartMap01();
            PlayerClass player = GameData.players[0];
            player.AddMinerals(20);
            Play(Click(Worker(28).transform.position + Vector3.up));
            Play("click " + Grid + "15/Button", "wait 2", "click " + Grid + "1/Button", "wait 40");
            Assert.True(BuildingPlacement.placementModeActive);

            // The button checked the cost; the minerals are spent before the barracks is put down, so it is not made.
            player.RemoveMinerals(15);
            Play(Click(new Vector3(10, 0, 44)).Concat(new[] { "wait 5" }).ToArray());
            Assert.False(BuildingPlacement.placementModeActive);
            Assert.Empty(player.GetBuildings(BuildingTypes.Barracks));
            Assert.Equal(5, player.minerals);
            NoErrors(errors);
        }

        // ---- J11: train units (and the player's counts as units are paid for, made and lost) ----------------------

        [Fact]
        public void J11_QueuedWorkersArePaidForAppearUpToTheCapAndALostOneIsUncounted()
        {
            StartMap01();
            PlayerClass player = GameData.players[0];
            player.AddFood(55, UnitTypes.Worker);
            int groups = player.GetUnitGroups(UnitGroupTypes.Worker).Count, units = player.GetUnits().Count;

            // Eleven clicks on the hive's worker button: ten are paid for and queued, the eleventh finds the cap full.
            var clicks = new List<string>(Click(new Vector3(24, 2, 24)));
            for (int i = 0; i < 11; i++) clicks.AddRange(new[] { "click " + Grid + "0/Button", "wait" });
            Play(clicks.ToArray());
            Assert.Equal(5, player.food);
            Assert.Equal(10, player.population);
            Assert.Equal(10, player.unitQueue[(int)UnitGroupTypes.Worker]);
            Assert.Equal("10 / 10", HUDManager.Instance.PopulationText.text);
            Assert.True(Old<UnitConstructionGUI>("workerButton").Active);

            // The first is made at the hive's spawning point and walks to its rally point.
            Play("wait 190");
            Assert.Equal(groups + 1, player.GetUnitGroups(UnitGroupTypes.Worker).Count);
            Assert.Equal(units + 1, player.GetUnits().Count);
            Assert.Equal(9, player.unitQueue[(int)UnitGroupTypes.Worker]);
            Assert.Equal(10, player.population);
            Assert.True(Object.FindObjectOfType<GUIBar>().Value > 0);

            // Selected and deleted, it is gone from the player's units, groups and population.
            UnitGroup made = player.GetUnitGroups(UnitGroupTypes.Worker).Last();
            Unit madeWorker = made.Units[0];
            Play(Click(madeWorker.transform.position + Vector3.up).Concat(new[] { "press Delete", "wait 5" }).ToArray());
            Assert.Equal(9, player.population);
            Assert.DoesNotContain(madeWorker, player.GetUnits());
            Assert.DoesNotContain(made, player.GetUnitGroups());
            Assert.Equal(units, player.GetUnits().Count);
            NoErrors(errors);
        }

        // ---- J12: research ---------------------------------------------------------------------------------------

        [Fact]
        public void J12_AnAttackUpgradeResearchedAtTheWorkerDenIsPaidAndRaisesTheInsectoidsAttack()
        {
            StartNewGame();
            PlayerClass player = GameData.players[0];
            player.AddDna(250);
            Unit worker = player.GetUnits().First(u => u.UnitType == UnitTypes.Worker);
            Unit leader = player.GetUnitGroups(UnitGroupTypes.LegionnaireSquad)[0].Units[0];
            float workerDamage = worker.Damage, leaderDamage = leader.Damage;
            Building den = player.GetBuildings(BuildingTypes.Worker_Den)[0];

            Play(Click(den.transform.position + Vector3.up * 2));
            Assert.StartsWith("Attack Upgrade Level 1", HUDManager.Instance.ButtonGridButtonsTooltips[0].tooltipMessage);
            Assert.True(Old<UpgradesGUI>("attackUpButton").Active);
            Play("click " + Grid + "0/Button", "wait 5");
            Assert.Equal(0, player.dna);
            Assert.Equal("Attack Upgrade", HUDManager.Instance.InProgressUnitNameText.text);

            Play("wait 3620");
            Assert.Empty(den.upgradesList);
            Assert.Equal(1, UpgradeButtons.Instance.currentAttackLvl);
            Assert.Equal(1, PermanentInfo.instance.currentAttackLvl);
            Assert.Equal(workerDamage + 1, worker.Damage);
            Assert.Equal(leaderDamage + 1, leader.Damage);
            NoErrors(errors);
        }

        // ---- J17: HUD --------------------------------------------------------------------------------------------

        [Fact]
        public void J17_ThePanelsShowTheHivesQueueAButtonsTooltipAndAHurtWorkersLife()
        {
            StartMap01();
            PlayerClass player = GameData.players[0];
            player.AddFood(10, UnitTypes.Worker);
            HUDManager hud = HUDManager.Instance;

            Play(Click(new Vector3(24, 2, 24)));
            Assert.True(hud.BuildingInfo.activeSelf);
            Assert.Equal("Hive", hud.BuildingName.text);
            Assert.Equal("200 / 200", hud.BuildingHealthText.text);
            Assert.Equal("200/200", ((InterfaceObject)Host.Build.Get(MiddleInformationGUI.Instance, "hiveObjectHealthText")).Text);

            // Two workers queued: the panel names the first, shows both icons and its progress; a bar over the hive too.
            Play("click " + Grid + "0/Button", "wait 2", "click " + Grid + "0/Button", "wait 90");
            Assert.Equal("Worker", hud.InProgressUnitNameText.text);
            Assert.Equal(new[] { true, true, false, false }, hud.queueImages.Select(q => q.image.gameObject.activeSelf));
            Assert.InRange(hud.BuildProgressFill.fillAmount, 0.4f, 0.6f);
            Transform bar = GameObject.Find("_Tech/HUD/ConstructionBars").transform.GetChild(0);
            Assert.True(bar.gameObject.activeSelf);
            Assert.Equal(4, Enumerable.Range(0, 8).Count(i => bar.GetChild(0).GetChild(i).gameObject.activeSelf));
            // The pointer rests on the button just clicked: the tooltip shows its text.
            Assert.StartsWith("Worker", TooltipObjectScript.Instance.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text);

            // A worker sent against the lizardmen: its life drops in the panel and in the bar over it.
            Unit worker = Worker(28);
            Unit lizardman = GameData.players[1].GetUnits().First(u => u.UnitType == UnitTypes.Lizardman_Axe);
            Play(Click(worker.transform.position + Vector3.up).Concat(Order(lizardman.transform.position + Vector3.up)).Concat(new[] { "wait 600" }).ToArray());
            Assert.True(Old<UnitCommandsGUI>("stopButton").Active);
            Assert.InRange(worker.Life, 1, 19);
            Assert.Equal(Mathf.Round(worker.Life) + " / 20", hud.UnitLifeText.text);
            Assert.Single(HealthBars.Instance.healthBars, b => b.group == worker.Group);
            CanvasLifeBar canvasBar = GameObject.Find("_Tech/HUD/LifeBars").transform.GetChild(0).GetComponent<CanvasLifeBar>();
            Assert.True(canvasBar.gameObject.activeSelf);
            Assert.Equal(worker.Life / 20, canvasBar.Bar.FillAmount, 3);
            NoErrors(errors);
        }

        // ---- the rules under them ----------------------------------------------------------------------------------

        /// <summary>Once the mission is won every life bar stays hidden, and one shown after that (the selected hive's)
        /// still gets its bar drawn.</summary>
        [Fact]
        public void LifeBarsStayHiddenAfterVictoryWithoutFailing()
        {
            StartNewGame();
            GameData.players[0].AddFood(10, UnitTypes.None);
            Play("wait 10");
            Assert.True(MissionCompleted.Instance.WonOrLost);

            Play(Click(new Vector3(24, 2, 24)).Concat(new[] { "wait 5" }).ToArray());
            Assert.Single(HealthBars.Instance.healthBars);
            Transform bars = GameObject.Find("_Tech/HUD/LifeBars").transform;
            Assert.Equal(1, bars.childCount);
            Assert.False(bars.GetChild(0).gameObject.activeSelf);
            NoErrors(errors);
        }
    }
}

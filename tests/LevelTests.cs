using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    // The level map01 started from the host: GameData's set-up of the players and the first orders of play.
    public class LevelTests
    {
        readonly List<string> errors = new List<string>();

        /// <summary>Starts map01 with the script, collecting every error and exception logged meanwhile.</summary>
        void Start(string[] script, int frames)
        {
            GameRun.Start(errors, "map01", NewDataDir("level-tests-"), script, frames);
        }

        /// <summary>Goes on playing the started level with more input.</summary>
        void Play(params string[] script) { GameRun.Play(errors, script); }

        [Fact]
        public void Map01_LoadsAndGameDataSetsUpThePlayers()
        {
            Start(new[] { "wait 120" }, 200);

            Assert.Equal("map01", Application.loadedLevelName);
            // The human player first, the level's computer player next, the neutral side last.
            Assert.Equal(3, GameData.players.Count);
            PlayerClass human = GameData.players[0], ai = GameData.players[1], neutral = GameData.players[2];
            Assert.False(human.npc);
            Assert.NotNull(ai.AI);
            Assert.Equal(1, ai.index);
            // Its start values (100 each, cap 20) and what its hut and income task have added since.
            Assert.Equal(110, ai.minerals);
            Assert.Equal(100, ai.food);
            Assert.Equal(30, ai.populationCap);
            Assert.True(neutral.neutral && neutral.npc);
            Assert.Equal(1f, GameData.Instance.unitMaxAmounts[UnitGroupTypes.Avatar]);

            // The hive stands finished and raised the cap; the workers and legionnaires are the player's.
            Assert.NotNull(human.GetClosestBuilding(BuildingTypes.Hive, Vector3.zero, BuildingLocationMarker.Center, true));
            Assert.Equal(10, human.populationCap);
            Assert.Equal(3, human.GetUnitGroups(UnitGroupTypes.Worker).Count);
            Assert.Single(human.GetUnitGroups(UnitGroupTypes.LegionnaireSquad));
            Assert.Equal(13, human.GetUnits().Count);
            Assert.Equal(3, ai.GetUnits().Count);

            // The HUD shows the player's stock.
            Assert.Equal("0", HUDManager.Instance.MineralsText.text);
            Assert.Equal("0 / 10", HUDManager.Instance.PopulationText.text);

            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void Map01_AClickedWorkerSentToTheVeinGathersMinerals()
        {
            // The pointer starts in the middle of the screen (at an edge the camera would scroll).
            Start(new[] { "mouse 960 540", "wait 30" }, 40);
            Unit worker = GameData.players[0].GetUnits().First(u => u.UnitType == UnitTypes.Worker);
            Vector3 vein = GameObject.Find("MineralVein").transform.position;

            Play(MouseAt(worker.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3");
            Assert.Contains(worker, UnitSelection.selectedUnits);
            Assert.Equal("Worker", HUDManager.Instance.UnitNameText.text);

            Play(MouseAt(vein), "wait", "press Mouse1", "wait 900");
            Assert.True(Vector3.Distance(worker.transform.position, vein) < 5, "worker at " + worker.transform.position);
            Assert.True(GameData.players[0].minerals > 0);
            Assert.Equal(GameData.players[0].minerals.ToString(), HUDManager.Instance.MineralsText.text);

            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }
    }
}

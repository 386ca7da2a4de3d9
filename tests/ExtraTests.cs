using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Host;
using static Tests.GameRun;

namespace Tests
{
    // J13 the boss's skills and cleave and the god's special, J15 the behemoth's level-up: map01 started from the
    // host, played through its input, and the rules these rest on.
    public class ExtraTests : Map01Run
    {
        /// <summary>The pointer on the HUD's minimap over a spot of the map (160 pixels from (20, 20) for 120 x 120
        /// units; world z runs right to left, x upwards).</summary>
        static string MinimapAt(Vector3 world)
        {
            return "mouse " + (20 + 160 * (1 - world.z / 120f)) + " " + (20 + 160 * world.x / 120f);
        }

        static List<Unit> Units(int player, UnitTypes type) { return GameData.players[player].GetUnits().Where(u => u != null && u.UnitType == type).ToList(); }

        /// <summary>Starts map01 and plays past the start cutscene.</summary>
        void StartAfterCutscene() { Start(470, "mouse 960 540", "wait 470"); Assert.False(GameData.CutSceneIsPlaying()); }

        // ---- J13 the boss -----------------------------------------------------------------------------------------

        [Fact]
        public void J13_TheBossSlamsTheGroundRoundItAndCleavesTheSquadThatFightsIt()
        {
            StartAfterCutscene();
            // (Where the slams fall is random: a set seed makes the fight repeat.)
            Random.InitState(3);
            Unit crab = GameData.players[2].GetUnits().Single(u => u.UnitType == UnitTypes.Crab_Boss);
            List<Unit> legionnaires = Units(0, UnitTypes.Legionnaire);
            // The legionnaires, sent on the minimap to the crab, meet it and fight.
            Play("mouse 851 698", "wait", "press Mouse0", "wait 5", MinimapAt(crab.transform.position), "wait", "press Mouse1", "wait 2", "mouse 960 540", "wait");
            Assert.All(legionnaires, u => Assert.IsType<MoveTask>(u.CurrentTask));
            Assert.True(RunUntil(() => crab.HasTasks(), 1500), "the crab does not fight");
            float fightFrom = Time.time;

            // Three seconds into the fight it slams: three circles of 4 round it (each within 8 of it on either axis,
            // more than 8 apart) that a second and a half later hit each of the legionnaires in them for 8.
            Assert.True(RunUntil(() => Slams(crab).Count > 0, 500), "no slam");
            float cast = Time.time;
            Assert.InRange(cast - (fightFrom + 3), 0, 0.05f);
            List<AoeSkill> slams = Slams(crab);
            Assert.Equal(3, slams.Count);
            foreach (AoeSkill slam in slams)
            {
                Assert.Equal(4f, slam.GetComponentInChildren<Projector>().orthographicSize);
                Assert.True(Mathf.Abs(slam.transform.position.x - crab.transform.position.x) <= 8.5f && Mathf.Abs(slam.transform.position.z - crab.transform.position.z) <= 8.5f, "slam at " + slam.transform.position);
                Assert.All(slams.Where(other => other != slam), other => Assert.True(Flat(other.transform.position, slam.transform.position) > 8));
            }
            Dictionary<Unit, float> before = null;
            while (!slams[0].started) { before = legionnaires.ToDictionary(l => l, l => l.Life); EngineLoop.Step(); }
            Assert.InRange(Time.time - (cast + 1.5f), 0, 0.05f);
            List<Unit> underSlams = legionnaires.Where(l => slams.Any(slam => Flat(slam.transform.position, l.transform.position) <= 4)).ToList();
            Assert.NotEmpty(underSlams);
            Assert.All(underSlams, l => Assert.True(before[l] - l.Life >= 8, "a legionnaire under the slam lost " + (before[l] - l.Life)));
            // The circles go a second after they hit; the next slam comes eight seconds after the first.
            Frames(62);
            Assert.Empty(Object.FindObjectsOfType<AoeSkill>());
            Assert.True(RunUntil(() => Slams(crab).Count > 0, 500), "no second slam");
            Assert.InRange(Time.time - (cast + 8), 0, 0.05f);

            // Its second swing cleaves: the trail sweeps from one claw to the other, and each legionnaire within 9 of
            // the one it hits takes half its damage (3), the one it hits as well.
            TrailRenderer trail = crab.GetComponentInChildren<TrailRenderer>();
            Cleave cleave = crab.GetComponentInChildren<Cleave>();
            Dictionary<Unit, float> lives = null;
            Assert.True(RunUntil(() => !trail.enabled, 100)); // (one that is under way goes by)
            Assert.True(RunUntil(() => { if (trail.enabled) return true; lives = legionnaires.Where(l => l.Life > 0).ToDictionary(l => l, l => l.Life); return false; }, 1000), "no cleave");
            Assert.Equal("cb_attack02", crab.animationHandler.currAnim);
            Assert.NotEmpty(lives);
            Transform target = ((MeleeAttackTask)crab.CurrentTask).enemy;
            Assert.All(lives.Keys.Where(l => Flat(l.transform.position, target.position) <= 9), l => Assert.Equal(lives[l] - 3, l.Life));
            float sweep = Time.time;
            Assert.True(RunUntil(() => !trail.enabled, 100));
            Assert.InRange(Time.time - (sweep + 1), 0, 0.05f);
            Assert.Equal(cleave.p1.transform.position, trail.transform.position);
            NoErrors(errors);
        }

        // ---- J13 the god's special ---------------------------------------------------------------------------------

        [Fact]
        public void J13_TheGodsSpecialIsLaidOnceFromItsButtonAndHealsThePlayersUnitsInIt()
        {
            StartAfterCutscene();
            const string Button = "click _Tech/HUD/HUDManager/GodSpecialButton";
            GameObject button = GameObject.Find("_Tech/HUD/HUDManager/GodSpecialButton");
            Assert.True(button.activeSelf);
            List<Unit> legionnaires = Units(0, UnitTypes.Legionnaire);
            foreach (Unit legionnaire in legionnaires) legionnaire.Life -= 30;
            Vector3 squad = legionnaires[0].Group.GetCenterOfGroupUnits();

            // The button shows the circle of 20 under the pointer; a right click puts it off, still to be had.
            Play(Button, "wait 2", MouseAt(squad), "wait");
            Assert.True(AoeCircle.instance.circle.enabled);
            Assert.Equal(20f, AoeCircle.instance.circle.orthographicSize);
            Play("press Mouse1", "wait 2", "mouse 960 540", "wait", "press Mouse0", "wait 2");
            Assert.False(AoeCircle.instance.circle.enabled);
            Assert.Null(Object.FindObjectOfType<HealingAoe>());
            Assert.True(button.activeSelf);

            // With the camera at the map's north edge, a left click where the pointer meets no ground leaves the player
            // aiming, and the gift is still to be had.
            Play(MinimapAt(new Vector3(60, 0, 120)), "wait", "press Mouse0", "wait 3", Button, "wait 2", "mouse 960 900", "wait", "press Mouse0", "wait 2");
            Assert.Null(Object.FindObjectOfType<HealingAoe>());
            Assert.True(AoeCircle.instance.circle.enabled);
            Assert.True(UnitSkillsGUI.instance.specialAvail);
            Play("press Mouse1", "wait 2", MinimapAt(squad), "wait", "press Mouse0", "wait 3", "mouse 960 540", "wait 60");

            // Again, and a left click on the ground lays the blessing there; the gift is used up and its button goes.
            Play(Button, "wait 2", MouseAt(squad), "wait", "press Mouse0", "wait 10");
            HealingAoe blessing = Object.FindObjectOfType<HealingAoe>();
            Assert.NotNull(blessing);
            Assert.True(Flat(blessing.transform.position, squad) < 0.5f, "blessing at " + blessing.transform.position);
            Assert.False(AoeCircle.instance.circle.enabled);
            Assert.False(UnitSkillsGUI.instance.specialAvail);
            Assert.False(button.activeSelf);

            // It gives the legionnaires in it back their life, 5 a second each.
            Dictionary<Unit, float> lives = legionnaires.ToDictionary(l => l, l => l.Life);
            Frames(61);
            Assert.All(legionnaires, l => { Assert.True(l.inHealing); Assert.True(l.Life >= lives[l] + 5, "life " + lives[l] + " to " + l.Life); });
            Assert.True(RunUntil(() => legionnaires.All(l => l.Life >= l.maxLife), 500), "lives: " + string.Join(", ", legionnaires.Select(l => l.Life)));
            NoErrors(errors);
        }

        // ---- J15 the behemoth -------------------------------------------------------------------------------------

        [Fact]
        public void J15_TheBehemothsNestlingsKillTheLizardmenAndItLevelsUpByItsOwnRow()
        {
            StartAfterCutscene();
            Unit behemoth = Units(0, UnitTypes.Behemoth)[0];
            BehemothStatus back = behemoth.BehemothStatus;
            List<Unit> lizards = Units(1, UnitTypes.Lizardman_Axe);
            int population = GameData.players[0].population;
            Assert.Equal(6, back.SpawnPoints.Length);
            Assert.Equal(0, back.CountFreeSpots());

            // Sent at the lizardmen, it walks into range and each attack launches two nestlings from its back, which fly
            // at the lizardman and spit at it.
            Play(MouseAt(behemoth.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3",
                MouseAt(lizards[0].transform.position + Vector3.up), "wait", "press Mouse1", "wait 2", "mouse 960 540", "wait");
            Assert.IsType<RangedAttackTask>(behemoth.CurrentTask);
            Assert.True(RunUntil(() => Units(0, UnitTypes.Nestling).Count > 0, 900), "no nestling flew");
            List<Unit> nestlings = Units(0, UnitTypes.Nestling);
            Assert.Equal(2, nestlings.Count);
            Assert.Equal(2, back.CountFreeSpots());
            Assert.All(nestlings, n => Assert.Same(behemoth, n.GetComponent<NestlingStatus>().OriginBehemoth));
            Assert.All(back.SpawnPoints.Where(p => !p.Filled), p => Assert.False(p.transform.GetChild(0).gameObject.activeSelf));

            // The lizardmen die (each kill gives the groups near it 50 experience): the behemoth reaches level 2, where
            // its own row gives it 20% more life, not the generic +5 life and +1 attack.
            Assert.True(RunUntil(() => lizards.All(l => l.Life <= 0), 1500), "lizardmen left: " + string.Join(", ", lizards.Select(l => l.Life)));
            Frames(2);
            Assert.Equal(2, behemoth.Group.CurrentLevel);
            Assert.Equal(2, behemoth.CurrentLevel);
            Assert.Equal(120f, behemoth.maxLife, 3);
            Assert.Equal(5f, behemoth.Damage);
            // The HUD's experience tooltip for it reads its own rows: what it has, and what level 3 brings.
            Frames(2);
            Assert.Contains("Current level: <color=#FFFFFF>2</color>", HUDManager.Instance.ExpTooltip.tooltipMessage);
            Assert.Contains("Health <color=#FFFFFF>+20%</color>", HUDManager.Instance.ExpTooltip.tooltipMessage);
            Assert.Contains("Next Level: <color=#FFFFFF>3</color>", HUDManager.Instance.ExpTooltip.tooltipMessage2);
            Assert.Contains("Attack <color=#FFFFFF>+2</color>", HUDManager.Instance.ExpTooltip.tooltipMessage2);

            // Its nestlings, their work done, fly back and land on its back again.
            Assert.True(RunUntil(() => Units(0, UnitTypes.Nestling).Count == 0, 900), "nestlings still out");
            Assert.Equal(0, back.CountFreeSpots());
            Assert.All(back.SpawnPoints, p => Assert.True(p.transform.GetChild(0).gameObject.activeSelf));
            // They counted for no population, coming or going.
            Assert.Equal(population, GameData.players[0].population);
            NoErrors(errors);
        }

        [Fact]
        public void TheBehemothsSkills_ItsKeySwapsItToMelee_ANestlingMoreCostsTenFoodAndOnlyFillsAFreeSpot()
        {
            StartAfterCutscene();
            Unit behemoth = Units(0, UnitTypes.Behemoth)[0];
            BehemothStatus back = behemoth.BehemothStatus;
            PlayerClass player = GameData.players[0];
            string key = "press " + ((KeyCode)global::Options.instance.skill2Key);
            Play(MouseAt(behemoth.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3");
            Assert.Contains(behemoth, UnitSelection.selectedUnits);

            // Skill 1 swaps its nestlings for its own jaws and back; its HUD button shows which ("R" or "M").
            var swapLetter = HUDManager.Instance.ButtonGrid.transform.Find("Slot" + SkillButtons.Instance.skill1Index + "/Cooldown").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.Equal("R", swapLetter.text);
            Play("press " + ((KeyCode)global::Options.instance.skill1Key), "wait 2");
            Assert.True(behemoth.CanDoTask(UnitTasks.Attack) && !behemoth.CanDoTask(UnitTasks.RangedAttack));
            Assert.Equal("M", swapLetter.text);
            Play("click " + Grid + SkillButtons.Instance.skill1Index + "/Button", "wait 2");
            Assert.True(behemoth.CanDoTask(UnitTasks.RangedAttack) && !behemoth.CanDoTask(UnitTasks.Attack));
            Assert.Equal("R", swapLetter.text);
            player.food += 25; // (not AddFood: food gathered would complete the objective)

            // Its back full, the skill takes nothing.
            Play(key, "wait 2");
            Assert.Equal(25f, player.food);
            // Two nestlings out (as an attack sends them): each use fills the first free spot (shown again) for 10.
            back.SpawnPoints[1].Filled = back.SpawnPoints[4].Filled = false;
            Play(key, "wait 2");
            Assert.Equal(15f, player.food);
            Assert.True(back.SpawnPoints[1].Filled && back.SpawnPoints[1].transform.GetChild(0).gameObject.activeSelf);
            Assert.False(back.SpawnPoints[4].Filled);
            Play(key, "wait 2");
            Assert.Equal(5f, player.food);
            Assert.Equal(0, back.CountFreeSpots());
            // Without 10 food the spot stays free and the advisor says so.
            back.SpawnPoints[0].Filled = false;
            Play(key, "wait 2");
            Assert.Equal(5f, player.food);
            Assert.Equal(1, back.CountFreeSpots());
            Assert.True(GameObject.Find("_Tech/AdvisorAudioPlayer").GetComponent<AudioSource>().isPlaying);
            NoErrors(errors);
        }

        static List<AoeSkill> Slams(Unit crab) { return Object.FindObjectsOfType<AoeSkill>().Where(a => a.user == crab && !a.started).ToList(); }
    }
}

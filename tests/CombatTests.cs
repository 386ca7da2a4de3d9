using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Host;
using UnityEngine.UI;
using static Tests.GameRun;

namespace Tests
{
    // J8 fight, J13 skills and effects, J15 level-up, J21 the computer player: map01 started from the host, played
    // through its input, and the rules these rest on.
    public class CombatTests : Map01Run
    {
        static List<Unit> Units(int player, UnitTypes type) { return GameData.players[player].GetUnits().Where(u => u.UnitType == type).ToList(); }

        /// <summary>Starts map01 and plays past the start cutscene (the HUD's skill display is off while it plays).</summary>
        void StartAfterCutscene() { Start(470, "mouse 960 540", "wait 470"); Assert.False(GameData.CutSceneIsPlaying()); }

        /// <summary>Clicks the first unit of a group (selecting the group), then right-clicks the target.</summary>
        void Order(Unit unit, Vector3 target)
        {
            Play(MouseAt(unit.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3");
            Assert.Contains(unit, UnitSelection.selectedUnits);
            // (The pointer goes back to the middle: at or past the screen's edge it would scroll the camera.)
            Play(MouseAt(target + Vector3.up), "wait", "press Mouse1", "wait 2", "mouse 960 540", "wait");
        }

        static string Key(int code) { return ((KeyCode)code).ToString(); }

        // ---- J8 fight ---------------------------------------------------------------------------------------------

        [Fact]
        public void J8_HunterShotsFlyFrameByFrameToTheLizardmenAndEachHitTakesItsDamage()
        {
            StartAfterCutscene();
            Unit hunter = Units(0, UnitTypes.Hunter)[0];
            List<Unit> lizards = Units(1, UnitTypes.Lizardman_Axe);
            Assert.Equal(2, lizards.Count);
            Order(hunter, lizards[0].transform.position);
            Assert.All(Units(0, UnitTypes.Hunter), h => Assert.IsType<RangedAttackTask>(h.CurrentTask));

            // The squad walks into range and shoots: the shots (the Spit prefab) appear at the hunters.
            Assert.True(RunUntil(() => Object.FindObjectsOfType<ProjectileScript>().Length > 0, 600), "no shot was fired");
            float lifeBefore = lizards.Sum(l => l.Life);
            var flying = Object.FindObjectsOfType<ProjectileScript>().ToDictionary(p => p, p => Vector3.Distance(p.transform.position, p.enemy.position));
            int landed = 0;
            for (int frame = 0; frame < 200 && flying.Count > 0; frame++)
            {
                // While a shot flies it nears its target each fixed step and has hurt nobody yet.
                Assert.Equal(lifeBefore - 3 * landed, lizards.Sum(l => l.Life));
                EngineLoop.Step();
                foreach (ProjectileScript shot in flying.Keys.ToList())
                {
                    if (shot == null) { flying.Remove(shot); landed++; continue; }
                    float distance = Vector3.Distance(shot.transform.position, shot.enemy.position);
                    Assert.True(distance <= flying[shot], "the shot went away: " + distance + " after " + flying[shot]);
                    flying[shot] = distance;
                }
            }
            Assert.True(landed > 0 && flying.Count == 0, landed + " shots landed, " + flying.Count + " still flying");
            // Each shot, on reaching its target, took the hunter's damage (3, no defence) and removed itself.
            Assert.Equal(lifeBefore - 3 * landed, lizards.Sum(l => l.Life));
            NoErrors(errors);
        }

        [Fact]
        public void J8_LegionnairesKillTheLizardmenWhoAreRemovedAndCounted()
        {
            StartAfterCutscene();
            Unit legionnaire = Units(0, UnitTypes.Legionnaire)[0];
            List<Unit> lizards = Units(1, UnitTypes.Lizardman_Axe);
            UnitGroup lizardGroup = lizards[0].Group;
            var deaths = new List<Unit>();
            GameData.players[1].UnitDestroyed += (unit, reason) => deaths.Add(unit);

            Order(legionnaire, lizards[0].transform.position);
            Assert.All(Units(0, UnitTypes.Legionnaire), l => Assert.IsType<MeleeAttackTask>(l.CurrentTask));
            Assert.True(RunUntil(() => lizards.All(l => l.Life <= 0), 2000), "lizardmen left: " + string.Join(", ", lizards.Select(l => l.Life)));
            Frames(5);

            // Blows were traded: the lizardmen fought back.
            Assert.Contains(Units(0, UnitTypes.Legionnaire), l => l.Life < l.maxLife);
            // The dead are counted once each, leave their player, the selectable units and their group (which is
            // gone), lose their collider and become targetables (corpses).
            Assert.Equal(lizards.OrderBy(l => l.GetInstanceID()), deaths.OrderBy(l => l.GetInstanceID()));
            Assert.Empty(Units(1, UnitTypes.Lizardman_Axe));
            Assert.True(lizardGroup == null, "the lizardmen's group is still there");
            foreach (Unit lizard in lizards)
            {
                Assert.DoesNotContain(lizard, UnitSelection.Units);
                Assert.Contains(lizard, UnitSelection.Targetables);
                Assert.Null(lizard.GetComponent<Collider>());
                Assert.False(lizard.Selectable);
            }
            NoErrors(errors);
        }

        [Fact]
        public void TheTurretShootsAnEnemyThatComesInRange()
        {
            StartAfterCutscene();
            Building turret = GameData.players[0].GetBuildings(BuildingTypes.Turret)[0];
            Unit lizard = Units(1, UnitTypes.Lizardman_Axe)[0];
            Assert.Null(turret.CurrentTask);
            // A lizardman strays within the turret's 14 units (east of it, where no other unit of the player is).
            lizard.transform.position = turret.transform.position + new Vector3(10, 0, -4);
            Assert.True(RunUntil(() => turret.CurrentTask is BuildingsAttackTask, 60), "the turret did not take aim");
            Assert.True(RunUntil(() => Object.FindObjectsOfType<ProjectileScript>().Any(p => p.thisBuilding == turret), 300), "the turret did not fire");
            float life = lizard.Life;
            Assert.True(RunUntil(() => lizard.Life < life, 120), "the shot did not hit");
            // The tower's shot takes its damage (3, no defence) and counts as the turret's.
            Assert.Equal(life - 3, lizard.Life);
            Assert.Equal(3f, GameData.Instance.turretDmg);
            NoErrors(errors);
        }

        // ---- J15 level-up -----------------------------------------------------------------------------------------

        [Fact]
        public void J15_KillsEarnTheHuntersExperienceAndALevelThatRaisesTheirStats()
        {
            StartAfterCutscene();
            List<Unit> hunters = Units(0, UnitTypes.Hunter);
            List<Unit> lizards = Units(1, UnitTypes.Lizardman_Axe);
            UnitGroup squad = hunters[0].Group;
            Assert.Equal(1, squad.CurrentLevel);
            Order(hunters[0], lizards[0].transform.position);
            Assert.True(RunUntil(() => lizards[0].Life <= 0, 2000), "the first lizardman lives");
            Frames(2);
            // A kill gives the groups near it its experience (50 of the 100 a level needs).
            Assert.Equal(50, squad.ExpAmount);
            Assert.Equal(1, squad.CurrentLevel);
            Assert.True(RunUntil(() => lizards[1].Life <= 0, 2000), "the second lizardman lives");
            Frames(2);

            // The second kill levels the squad: every hunter gets the table's +5 life and +1 attack.
            Assert.Equal(2, squad.CurrentLevel);
            Assert.Equal(0, squad.ExpAmount);
            // (A hunter may have fallen: the lizardmen fight back.)
            hunters = hunters.Where(h => h.Life > 0).ToList();
            Assert.NotEmpty(hunters);
            Assert.All(hunters, h => { Assert.Equal(2, h.CurrentLevel); Assert.Equal(4f, h.Damage); Assert.Equal(30f, h.maxLife); });
            // The HUD shows the selected squad's level, experience and attack.
            Frames(2);
            Assert.Equal("Level 2", HUDManager.Instance.UnitLevelText.text);
            Assert.Equal("0 / 100", HUDManager.Instance.UnitExpText.text);
            Assert.Equal("4", HUDManager.Instance.UnitAttackText.text);
            NoErrors(errors);
        }

        // ---- J13 skills and effects -------------------------------------------------------------------------------

        [Fact]
        public void J13_TheQueenCallsAWorkerForFoodThenCoolsDownAndTheMedicHeals()
        {
            StartAfterCutscene();
            Unit queen = Units(0, UnitTypes.HiveQueen)[0];
            var skills = queen.GetComponent<UnitSkills>();
            PlayerClass player = GameData.players[0];
            Play(MouseAt(queen.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3");
            Button callWorker = HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index];
            Assert.True(callWorker.gameObject.activeSelf && callWorker.interactable);

            // Without 10 food the skill key does nothing but make the advisor say so.
            Play("press " + Key(global::Options.instance.skill1Key), "wait 2");
            Assert.False(AoeCircle.instance.circle.enabled);
            Assert.True(GameObject.Find("_Tech/AdvisorAudioPlayer").GetComponent<AudioSource>().isPlaying);

            // With food, the key shows the circle and a click on free ground casts: 10 food and a place of
            // population are paid at once, a worker digs up there a second later, and the skill cools down.
            player.food += 15; // (not AddFood: food gathered would complete the objective)
            int workers = Units(0, UnitTypes.Worker).Count;
            Play("press " + Key(global::Options.instance.skill1Key), "wait 2");
            Assert.True(AoeCircle.instance.circle.enabled);
            Vector3 spot = queen.transform.position + new Vector3(4, 0, -4);
            Play(MouseAt(spot), "wait", "press Mouse0", "wait 2");
            Assert.Equal(5f, player.food);
            Assert.Equal(1, player.population);
            Assert.False(skills.skill1Ready);
            Frames(70);
            List<Unit> now = Units(0, UnitTypes.Worker);
            Assert.Equal(workers + 1, now.Count);
            Assert.True(now.Any(w => Vector3.Distance(w.transform.position, spot) < 1.5f), "no worker at " + spot);
            Assert.Equal("5m", callWorker.transform.parent.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.False(callWorker.interactable);

            // Cooling down, neither the key nor the HUD button starts it again, and nothing more is paid.
            player.food += 10;
            Play("press " + Key(global::Options.instance.skill1Key), "wait 2", "click " + Grid + SkillButtons.Instance.skill1Index + "/Button", "wait 2",
                "mouse 960 540", "wait"); // (the pointer off the button and the screen's edge again)
            Assert.False(AoeCircle.instance.circle.enabled);
            Assert.Equal(15f, player.food);

            // Healing: the medic's HUD button and a click on wounded legionnaires lay a healing circle that gives
            // them back their life (the medic also walks up and heals them herself); the selected legionnaire's buff
            // row shows it.
            List<Unit> legionnaires = Units(0, UnitTypes.Legionnaire);
            foreach (Unit legionnaire in legionnaires) legionnaire.Life -= 30;
            Unit medic = Units(0, UnitTypes.Medic)[0];
            Play(MouseAt(medic.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3",
                "click " + Grid + SkillButtons.Instance.skill1Index + "/Button", "wait 2",
                MouseAt(legionnaires[0].Group.GetCenterOfGroupUnits()), "wait", "press Mouse0", "wait 3");
            Assert.NotNull(Object.FindObjectOfType<HealingAoe>());
            Assert.False(medic.GetComponent<UnitSkills>().skill1Ready);
            Play(MouseAt(legionnaires[0].transform.position + Vector3.up), "wait", "press Mouse0", "wait 3");
            Assert.Equal("healing", BuffIconGUI.instance.buffIcons.groups[0].interfaceObjectsByName["Buff"].tooltip);
            Assert.True(RunUntil(() => legionnaires.All(l => l.Life >= l.maxLife), 600), "lives: " + string.Join(", ", legionnaires.Select(l => l.Life)));
            NoErrors(errors);
        }

        [Fact]
        public void J13_TheMedicFollowsAWoundedAllyWalkingAwayUntilSheHealsIt()
        {
            StartAfterCutscene();
            Unit medic = Units(0, UnitTypes.Medic)[0];
            Unit ally = Units(0, UnitTypes.Legionnaire)[0];
            Order(ally, new Vector3(50, 0, 30));
            Frames(40);
            Play(MouseAt(medic.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3");
            Assert.Contains(medic, UnitSelection.selectedUnits);

            // A right click on the wounded legionnaire, still walking away out of her reach, sends the medic after
            // it: she keeps following through her new paths until she has healed it.
            ally.Life -= 30;
            Play(MouseAt(ally.transform.position + Vector3.up), "wait", "press Mouse1", "wait 2");
            Assert.IsType<HealTask>(medic.CurrentTask);
            RunUntil(() => medic.amountHealed > 0 || !(medic.CurrentTask is HealTask), 900);
            Assert.True(medic.amountHealed > 0, "the medic gave up with " + medic.CurrentTask + " to " + (medic.CurrentTask as MoveTask)?.Position);
            NoErrors(errors);
        }

        [Fact]
        public void HuntersAcidLowersTheTargetsArmourOnlyWhileItLasts()
        {
            StartAfterCutscene();
            UpgradeButtons.Instance.acidGot = true; // researched
            Unit hunter = Units(0, UnitTypes.Hunter)[0];
            Unit lizard = Units(1, UnitTypes.Lizardman_Axe)[0];
            var acid = hunter.GetComponent<UnitSkills>();
            Assert.Equal(0f, lizard.defense);

            // The skill key turns the squad leader's acid on for its duration and starts the cooldown.
            Play(MouseAt(hunter.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3",
                "press " + Key(global::Options.instance.skill1Key), "wait 2");
            Assert.True(acid.skillActive);
            Assert.False(acid.skill1Ready);
            Play(MouseAt(lizard.transform.position + Vector3.up), "wait", "press Mouse1", "wait 2");

            // An acid shot eats 0.2 of the lizardman's armour a hit.
            Assert.True(RunUntil(() => lizard.effects.Any(e => e.effectType == EffectType.armorAcid), 600), "no acid landed");
            UnitEffects effect = lizard.effects.First(e => e.effectType == EffectType.armorAcid);
            Assert.Equal(-0.2f * effect.stacks, lizard.defense, 3);

            // Once the acid wears off the armour is what it was, whatever the number of stacks.
            Assert.True(RunUntil(() => !acid.skillActive, 600));
            Assert.True(RunUntil(() => !lizard.effects.Any(e => e.effectType == EffectType.armorAcid), 600), "the acid stays");
            Assert.Equal(0f, lizard.defense, 3);
            NoErrors(errors);
        }

        [Fact]
        public void InfestorsCirclesKeepAlliesAliveAndEnrageThemAndEachCoolsDownForItsOwnTime()
        {
            StartAfterCutscene();
            Unit infestor = Units(0, UnitTypes.Infestor)[0];
            Unit lizard = Units(1, UnitTypes.Lizardman_Axe)[0];
            List<Unit> legionnaires = Units(0, UnitTypes.Legionnaire);
            Vector3 squad = legionnaires[0].Group.GetCenterOfGroupUnits();
            var skills = infestor.GetComponent<UnitSkills>();
            string slot = "click " + Grid;
            Play(MouseAt(infestor.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3");

            // The HUD's undying button, then a click on the legionnaires, lays the undying circle over them.
            Play(slot + SkillButtons.Instance.skill2Index + "/Button", "wait 2", MouseAt(squad), "wait", "press Mouse0", "wait 10");
            Assert.All(legionnaires, l => Assert.True(l.Undying));
            // The rage button likewise enrages them.
            Play(slot + SkillButtons.Instance.skill3Index + "/Button", "wait 2", MouseAt(squad), "wait", "press Mouse0", "wait 10");
            Assert.All(legionnaires, l => Assert.True(l.Enraged));
            Assert.False(skills.skill2Ready || skills.skill3Ready);
            // Each skill cools down for its own time (undying 30 s, rage 40 s), shown on its button.
            Transform grid = HUDManager.Instance.ButtonGrid.transform;
            Assert.Equal("30", grid.Find("Slot" + SkillButtons.Instance.skill2Index + "/Cooldown").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("40", grid.Find("Slot" + SkillButtons.Instance.skill3Index + "/Cooldown").GetComponent<TMPro.TextMeshProUGUI>().text);

            // An enraged legionnaire takes half as much again (3 becomes 4.5); an undying one keeps 1 life.
            Unit legionnaire = legionnaires[0];
            float life = legionnaire.Life;
            legionnaire.TakeDamage(3, lizard, true);
            Assert.Equal(life - 4.5f, legionnaire.Life, 3);
            legionnaire.TakeDamage(100, lizard, true);
            Assert.Equal(1f, legionnaire.Life);
            NoErrors(errors);
        }

        [Fact]
        public void TwoBuffAurasApartEachBuffTheUnitsRoundThem()
        {
            StartAfterCutscene();
            Unit infestor = Units(0, UnitTypes.Infestor)[0], medic = Units(0, UnitTypes.Medic)[0];
            Unit far = Units(0, UnitTypes.Legionnaire)[0], near = Units(0, UnitTypes.Legionnaire)[1];
            Build.Set(infestor.GetComponent<UnitSkills>(), "skills", Skills.BuffAura);
            Build.Set(medic.GetComponent<UnitSkills>(), "skills", Skills.BuffAura);
            infestor.Position = infestor.transform.position = new Vector3(100, 0, 100);
            far.Position = far.transform.position = new Vector3(102, 0, 100);
            medic.Position = medic.transform.position = near.transform.position + new Vector3(2, 0, 0);
            float damage = near.Damage;
            Frames(5);
            Assert.True(far.buffedByAura && near.buffedByAura, "buffed: far " + far.buffedByAura + ", near " + near.buffedByAura);
            Assert.Equal(damage + 1, near.Damage);
            NoErrors(errors);
        }

        [Fact]
        public void InfestorsPlagueKillsTheWeakestEnemyAndSpreadsFromItsCorpse()
        {
            StartAfterCutscene();
            Unit infestor = Units(0, UnitTypes.Infestor)[0];
            List<Unit> lizards = Units(1, UnitTypes.Lizardman_Axe);
            lizards[1].Life = 20; // the weaker one
            Play(MouseAt(infestor.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3",
                "click " + Grid + SkillButtons.Instance.skill1Index + "/Button", "wait 2",
                MouseAt(lizards[0].transform.position), "wait", "press Mouse0", "wait 2");
            // Out of range, the infestor walks nearer and casts on arrival: the plague seeds in the weaker lizardman.
            Assert.True(RunUntil(() => Object.FindObjectOfType<PlagueAoE>() != null, 900), "the plague was not cast");
            Assert.False(infestor.GetComponent<UnitSkills>().skill1Ready);
            Frames(2);
            Assert.Contains(lizards[1].effects, e => e.effectType == EffectType.poison);
            Assert.DoesNotContain(lizards[0].effects, e => e.effectType == EffectType.poison);
            // 5 a second kills it in four seconds, and the plague passes to the lizardman beside it.
            Assert.True(RunUntil(() => lizards[1].Life <= 0, 300), "the poisoned one lives: " + lizards[1].Life);
            Frames(2);
            Assert.Contains(lizards[0].effects, e => e.effectType == EffectType.poison);
            float life = lizards[0].Life;
            Frames(130);
            Assert.True(lizards[0].Life <= life - 10, "no poison damage: " + lizards[0].Life);
            NoErrors(errors);
        }

        // ---- J21 the computer player ------------------------------------------------------------------------------

        [Fact]
        public void TheComputerPlayerSendsAnIdleWorkerToTheNearestFreeVein()
        {
            Start(3, "wait 3");
            // Its worker at (92, 50): the vein at (112, 40) is 22 away, the one at (94, 80) 30 (though nearer on x).
            Unit worker = Units(1, UnitTypes.Chalatoi_Worker)[0];
            Assert.True(RunUntil(() => worker.CurrentTask is ResourceGatherTask, 10), "the worker was not sent to gather");
            Assert.Equal("LizardmanVein", ((ResourceGatherTask)worker.CurrentTask).resourceSpot.name);
            NoErrors(errors);
        }

        [Fact]
        public void J21_TheComputerPlayerGathersBuildsTrainsDefendsAndAttacks()
        {
            Start(10, "mouse 960 540", "wait 10");
            PlayerClass ai = GameData.players[1];
            CampaignAI campaign = ai.AI;
            BuildingLocation place = campaign.BuildingLocations[0];
            TargetDetails vein = GameObject.Find("LizardmanVein").GetComponent<TargetDetails>();
            UnitGroup lizardmen = Units(1, UnitTypes.Lizardman_Axe)[0].Group;
            Vector3 rally = GameObject.Find("AttackRallyPoint").transform.position;
            Assert.True((bool)Build.Get(campaign.GetComponentInChildren<AIEventTrigger>(), "eventFired"), "the hut-ready trigger did not fire");

            // It trains a second worker (its first one gathers), builds barracks with it at its building place,
            // trains an axe squad there and sends it to guard the hut.
            Assert.True(RunUntil(() => ai.GetUnitGroups(UnitGroupTypes.Chalatoi_Axe).Count > 0, 2000), "no axe squad was trained");
            Assert.True(ai.GetUnitGroups(UnitGroupTypes.Chalatoi_Worker).Count >= 2, "no worker was trained");
            Assert.True(place.building != null && place.building.FullyConstructed && place.building.Player == ai.index);
            Assert.True(vein.resourceAmount < 200, "nothing was mined");
            UnitGroup guards = ai.GetUnitGroups(UnitGroupTypes.Chalatoi_Axe)[0];
            Assert.True(RunUntil(() => guards.partOfAITask != null && !guards.HasTasks(), 600), "the guards did not take their post");
            Assert.IsType<AIDefendBaseTask>(guards.partOfAITask);
            Vector3 guardPost = GameObject.Find("DefendPoint").transform.position;
            Assert.True(Vector3.Distance(guards.GetCenterOfGroupUnits(), guardPost) < 6, "the guards stand at " + guards.GetCenterOfGroupUnits());
            Assert.True(ai.minerals > 100 - 20, "its stock: " + ai.minerals);

            // Defending: the player's hunters (going round the lizardmen's camp by the north) shoot the hut, and the
            // guards go for them.
            Unit hunter = Units(0, UnitTypes.Hunter)[0];
            Vector3 north = new Vector3(62, 0, 70);
            Order(hunter, north);
            Assert.True(RunUntil(() => Vector3.Distance(hunter.transform.position, north) < 4, 600), "the hunters did not go round");
            Order(hunter, GameObject.Find("LizardmanHut").transform.position);
            Assert.True(RunUntil(() => guards.Units.Any(u => u.CurrentTask is AttackTask), 1500), "the guards did not defend the hut");

            // Attacking: a minute in, its lizardmen march from their camp to the rally point by the player's turret.
            Vector3 camp = lizardmen.GetCenterOfGroupUnits();
            Assert.True(RunUntil(() => Time.fixedTime > 62, 4000));
            Assert.True(lizardmen.HasTasks() && Vector3.Distance(lizardmen.GetCenterOfGroupUnits(), camp) > 1, "the lizardmen stay in camp");
            Assert.True(RunUntil(() => lizardmen == null || Vector3.Distance(lizardmen.GetCenterOfGroupUnits(), rally) < 10, 900), "the lizardmen did not reach the rally point: " + (lizardmen == null ? "" : lizardmen.GetCenterOfGroupUnits() + " " + string.Join(",", lizardmen.Units.Select(u => u.Life + " " + u.CurrentTask + " " + u.InBattle))) + " hunters " + string.Join(",", Units(0, UnitTypes.Hunter).Select(h => h.Position + " " + h.Life + " " + h.CurrentTask)));
            NoErrors(errors);
        }
    }
}

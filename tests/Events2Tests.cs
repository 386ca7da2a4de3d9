/*
 * Drives map01 through scripted input and checks the scripted events, the end-game achievements
 * and the event conditions and triggers, each test working against a live scene. Each test calls
 * Start or NewGame before any Play; every later Play call goes on from the scene that start left.
 * The errors list and the data path are shared by one test's calls. Start fills data, and J24
 * reads the stats file the game writes there. Conditions and events are added as components to new
 * GameObjects in the running level and then polled through IsOk or checked by their effects. Every
 * test ends by asserting that nothing was logged to errors.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    // More of map01's scripted events (J18: the lever's blade trap, the lair's beast) and the end-of-game achievements
    // (J24), started from the host and played through input; then the rules of the level events' conditions, events
    // and triggers, each set up in the running level.
    public class Events2Tests
    {
        /// <summary>
        /// GameRun fills this list during Start and every Play, so one test's errors come from its
        /// whole run; NoErrors checks it last.
        /// </summary>
        readonly List<string> errors = new List<string>();
        /// <summary>
        /// The data directory of the current run, kept so a test can open files the game wrote
        /// there (J24 reads steam_stats.txt from it).
        /// </summary>
        string data;

        /// <summary>Starts the scene with the script, collecting every error and exception logged meanwhile.</summary>
        void Start(string scene, string[] script)
        {
            // The path is stored before the start, so it is already set when the game begins
            // writing to it.
            data = NewDataDir("events2-tests-");
            GameRun.Start(errors, scene, data, script, 20000);
        }

        /// <summary>Goes on playing with more input.</summary>
        void Play(params string[] script) { GameRun.Play(errors, script); }

        /// <summary>Starts map01 and skips its start cutscene with the skip key.</summary>
        void StartLevel() { Start("map01", SkipStartCutscene); }

        // ---- J18: scripted level events ------------------------------------------------------------------------

        [Fact]
        public void J18_TheLeverArmsTheBladeWheelThatRollsThroughTheLizardmenUntilItsTimerDisarmsIt()
        {
            StartLevel();
            // The wheel's Rotate component carries the trap's state (trapActive, moving); the
            // winch is a Rotate on the lever's child "Winch".
            GameObject wheel = GameObject.Find("BladeWheel"), lever = GameObject.Find("TrapLever");
            Rotate trap = wheel.GetComponent<Rotate>(), winch = lever.transform.Find("Winch").GetComponent<Rotate>();
            // Units of every player are searched, not only player 0's, and exactly two lizardmen
            // are required, so later life checks cover the whole camp.
            List<Unit> lizardmen = GameData.players.SelectMany(p => p.GetUnits()).Where(u => u.UnitType == UnitTypes.Lizardman_Axe).ToList();
            Assert.Equal(2, lizardmen.Count);
            Play("wait 30");
            // Before the pull, the blades' collider is off and both lizardmen are unhurt, so any
            // damage seen later comes after the pull.
            Assert.False(wheel.GetComponent<BoxCollider>().enabled);
            Assert.All(lizardmen, l => Assert.Equal(l.maxLife, l.Life));

            // The pull: its animation and creak, the trap armed, the winch turning.
            Play(MouseAt(Host.LevelScene.LeverAt + Vector3.up), "wait", "press Mouse0", "wait 2");
            // The pull is seen in three places: the "LeverPull" clip, the lever's AudioSource, and
            // both trap flags on the wheel.
            Assert.True(lever.GetComponent<Animation>().IsPlaying("LeverPull"));
            Assert.True(lever.GetComponent<AudioSource>().isPlaying);
            Assert.True(trap.trapActive && trap.moving);
            Assert.True(wheel.GetComponent<BoxCollider>().enabled);
            Assert.True(winch.enabled);

            // The wheel spins up and rolls through the camp, killing both lizardmen; the timer disarms the trap on the way
            // (the winch stops), so the wheel ends its run, spins down at the lane's end and its blades go harmless.
            Play("wait 200");
            // Life <= 0 rather than == 0, because a hit can take life below zero.
            Assert.All(lizardmen, l => Assert.True(l.Life <= 0));
            Assert.False(trap.trapActive || trap.moving);
            Assert.False(winch.enabled);
            // The wheel must end within 1.01 units of WheelTo; the collider being off again is
            // what makes its blades harmless.
            Assert.True(Vector3.Distance(wheel.transform.position, Host.LevelScene.WheelTo) <= 1.01f);
            Assert.False(wheel.GetComponent<BoxCollider>().enabled);

            // The next pull rolls it back.
            Play(MouseAt(Host.LevelScene.LeverAt + Vector3.up), "wait", "press Mouse0", "wait 200");
            // The same lever, pulled a second time, brings the wheel back to within 1.01 of
            // WheelFrom.
            Assert.True(Vector3.Distance(wheel.transform.position, Host.LevelScene.WheelFrom) <= 1.01f);
            NoErrors(errors);
        }

        [Fact]
        public void J18_IntrudersInTheThornsWakeTheBeastWhoseFirstWoundAndHalfLifeBringItsTailSweepAndBrood()
        {
            StartLevel();
            Unit beast = GameObject.Find("RhinoBeetle").GetComponent<Unit>();
            // The tail-sweep wave is the first entry of the private "objects" list of the
            // ActivateGameObjectEvent on BeastFirstBlood, read through Host.Build.Get; it is a
            // TriggerDamage that records whom it hit.
            var wave = ((List<GameObject>)Host.Build.Get(GameObject.Find("BeastFirstBlood").GetComponent<ActivateGameObjectEvent>(), "objects"))[0].GetComponent<TriggerDamage>();
            List<Unit> legionnaires = GameData.players[0].GetUnits().Where(u => u.UnitType == UnitTypes.Legionnaire).ToList();
            Play("wait 30");
            // Dormant state: neutral, not killable, not aggressive, and with no task.
            Assert.True(beast.neutral && !beast.killable && !beast.agressive);
            Assert.Null(beast.CurrentTask);
            Assert.False(wave.gameObject.activeSelf);
            // The beast's stats are saved here, so the buffs on waking can be checked as
            // differences from them.
            float damage = beast.Damage, attackSpeed = beast.AttackSpeed, perception = beast.PerceptionDistance;

            // The squad marches into the thorns: each is pricked, the first wakes the beast.
            SendLegionnairesTo(errors, Host.LevelScene.ThornsAt, 0);
            // A set, so each legionnaire counts once, however many frames it shows the wound;
            // "pricked" means at least five below max life.
            var pricked = new HashSet<Unit>();
            // At most 600 waits, stopping at the first frame the beast is no longer neutral.
            for (int frame = 0; frame < 600 && beast.neutral; frame++)
            {
                Play("wait");
                pricked.UnionWith(legionnaires.Where(l => l.Life <= l.maxLife - 5));
            }
            Assert.False(beast.neutral);
            Assert.NotEmpty(pricked);
            // Awake: it roars, is fiercer, hostile and killable, and steps out to its lair's mouth.
            AudioSource roar = beast.GetComponent<AudioSource>();
            Assert.True(roar.isPlaying);
            Assert.Equal("BeastRoar", roar.clip.name);
            // One tuple checks all three buffs at once: damage +2, attack speed -0.5, perception
            // +6.
            Assert.Equal((damage + 2, attackSpeed - 0.5f, perception + 6), (beast.Damage, beast.AttackSpeed, beast.PerceptionDistance));
            Assert.True(beast.agressive && beast.killable);
            Assert.IsType<MoveTask>(beast.CurrentTask);
            // 40 is its full life here; the hatching check below expects it at or under half of
            // that.
            Assert.Equal(40, beast.Life);
            // A further 120 waits give the rest of the squad time to reach the thorns and the
            // beast time to walk to the lair's mouth.
            for (int frame = 0; frame < 120; frame++)
            {
                Play("wait");
                pricked.UnionWith(legionnaires.Where(l => l.Life <= l.maxLife - 5));
            }
            // All three legionnaires end up pricked, not only the one that woke the beast.
            Assert.Equal(3, pricked.Count);
            Assert.True(Vector3.Distance(beast.transform.position, Host.LevelScene.LairMouthAt) < 2);
            // The wave is still inactive, so waking and walking out do not count as its first
            // wound.
            Assert.False(wave.gameObject.activeSelf);

            // The fight: the first wound sweeps its tail (each legionnaire before the mouth hurt once); at half its life
            // its brood hatches, once.
            float lifeAtHatching = -1;
            // The loop runs until a Broodling first exists and records the beast's life at that
            // frame; -1 marks that none has hatched yet.
            for (int frame = 0; frame < 900 && lifeAtHatching < 0; frame++)
            {
                Play("wait");
                if (Object.FindObjectsOfType<Unit>().Any(u => u.name.StartsWith("Broodling"))) lifeAtHatching = beast.Life;
            }
            // Both lists are ordered by instance ID before being compared, so the wave must have
            // hurt each legionnaire exactly once, with no repeats and no one missed.
            Assert.Equal(legionnaires.OrderBy(l => l.GetInstanceID()), wave.damagedUnits.OrderBy(l => l.GetInstanceID()));
            Assert.False(wave.gameObject.activeSelf);
            Assert.Equal(11, wave.transform.localScale.z);
            // The beast is alive (above 0.01) and at or below 20, half of its 40, when the brood
            // hatches.
            Assert.InRange(lifeAtHatching, 0.01f, 20);
            List<Unit> brood = Object.FindObjectsOfType<Unit>().Where(u => u.name.StartsWith("Broodling")).ToList();
            Assert.Equal(2, brood.Count);
            Assert.All(brood, b => Assert.True(b.createdByScript));
            Transform nest = GameObject.Find("BroodNest").transform;
            // Positions are sorted by x on both sides, so the two broodlings may stand on the
            // nest's first two children in either order.
            Assert.Equal(new[] { nest.GetChild(0).position, nest.GetChild(1).position }.OrderBy(p => p.x), brood.Select(b => b.transform.position).OrderBy(p => p.x));
            Assert.All(nest.GetComponentsInChildren<ParticleSystem>(), p => Assert.True(p.isPlaying));
            Play("wait 60");
            // After 60 more waits there are still only two broodlings, so the hatching does not
            // repeat.
            Assert.Equal(2, Object.FindObjectsOfType<Unit>().Count(u => u.name.StartsWith("Broodling")));
            NoErrors(errors);
        }

        // ---- J24: achievements ------------------------------------------------------------------------------------

        [Fact]
        public void J24_TheEndOfTheGameAwardsItsDifficultysAndTheStorysLastAchievements()
        {
            // A new game on Normal (the Steam stats live on the object kept from the menu), its last mission won: the
            // mission-complete screen, then Space, moves on to the thank-you scene.
            NewGame(errors, data = NewDataDir("events2-tests-"));
            // The mission is won by firing a MissionCompletedEvent on a new object, instead of
            // playing the last mission through.
            var completed = new GameObject("MissionCompleted").AddComponent<MissionCompletedEvent>();
            completed.FireEvent();
            Play("wait 5", "press Space", "wait 10");
            Assert.Equal("ThankYou", Application.loadedLevelName);

            // steam_stats.txt lives in this run's data directory, one tab-separated line per stat,
            // such as "achievement", a name and 1.
            string[] stored = File.ReadAllLines(Path.Combine(data, "steam_stats.txt"));
            Assert.Contains("achievement\tA_COMP_NORMAL\t1", stored);
            Assert.Contains("achievement\tA_SUN\t1", stored);
            // The game was started on Normal, so the Hard completion must not be awarded.
            Assert.DoesNotContain("achievement\tA_COMP_HARD\t1", stored);
            NoErrors(errors);
        }

        // ---- the rules of the level events --------------------------------------------------------------------------

        static T Condition<T>(GameObject on, System.Action<T> set = null) where T : EventConditionBase
        {
            // In Unity, AddComponent on an active object runs Awake and OnEnable at once, so the
            // fields set after it are not yet set during those calls.
            var condition = on.AddComponent<T>();
            // set is optional; a condition with no setter keeps its default fields.
            set?.Invoke(condition);
            return condition;
        }

        [Fact]
        public void TheCountingConditionsFollowThePlayersUnitsGroupsFoodAndBuildings()
        {
            StartLevel();
            PlayerClass player = GameData.players[0];
            var go = new GameObject("Counts");
            // NoneType with countRequired 2 counts units of any type; BasicUnit counts fighters
            // only; a count left at its default is used where none is set.
            var workers = Condition<UnitCreatedEventCondition>(go, c => { c.unitType = UnitTypes.Worker; c.countRequired = 2; });
            var anyUnits = Condition<UnitCreatedEventCondition>(go, c => { c.unitType = UnitTypes.NoneType; c.countRequired = 2; });
            var fighters = Condition<UnitCreatedEventCondition>(go, c => c.unitType = UnitTypes.BasicUnit);
            var groups = Condition<UnitGroupCreatedCond>(go, c => { c.unitType = UnitGroupTypes.NoneType; c.countRequired = 2; });
            var food = Condition<FoodUsedEventCondition>(go, c => c.countRequired = 10);
            var lost = Condition<UnitDestroyedEventCondition>(go, c => c.unitType = UnitTypes.Worker);
            // placed counts a barracks as soon as it is put down; built keeps the default, which
            // waits for FullyConstructed.
            var placed = Condition<BuildingCreatedEventCondition>(go, c => { c.buildingType = BuildingTypes.Barracks; c.requireFullyConstructed = false; });
            var built = Condition<BuildingCreatedEventCondition>(go, c => c.buildingType = BuildingTypes.Barracks);
            var razed = Condition<BuildingDestroyedEventCondition>(go, c => c.buildingType = BuildingTypes.Barracks);
            var all = new EventConditionBase[] { workers, anyUnits, fighters, groups, food, lost, placed, built, razed };
            // All nine start false, even though workers, groups and buildings already exist, so
            // the conditions count only what happens after they are added.
            Assert.All(all, c => Assert.False(c.IsOk()));

            // Two workers trained at the hive (5 food each), and a barracks placed by a worker from the build menu.
            player.AddFood(10, UnitTypes.Worker);
            // 10 food pays for two workers at 5 each; 20 minerals pay for the barracks.
            player.AddMinerals(20);
            Unit builder = player.GetUnits().First(u => u.UnitType == UnitTypes.Worker && Mathf.Abs(u.transform.position.z - 28) < 1);
            Play(Click(builder.transform.position + Vector3.up));
            // The build-menu button is grid slot 15, and the barracks is slot 1 of the menu it
            // opens; the 40 waits let placement mode begin.
            Play("click " + Grid + "15/Button", "wait 2", "click " + Grid + "1/Button", "wait 40");
            Play(Click(new Vector3(10, 0, 44)));
            // Two clicks on the hive's worker button, slot 0, queue and pay for two workers.
            Play(Click(new Vector3(24, 2, 24)).Concat(new[] { "click " + Grid + "0/Button", "wait", "click " + Grid + "0/Button", "wait" }).ToArray());
            // The food condition holds as soon as the food is spent, before either worker is
            // trained.
            Assert.True(food.IsOk());
            Building barracks = Assert.Single(player.GetBuildings(BuildingTypes.Barracks));
            Assert.True(placed.IsOk());
            Assert.False(built.IsOk());

            // 900 waits are enough for both the barracks and the two workers to finish.
            Play("wait 900");
            Assert.True(barracks.FullyConstructed);
            Assert.True(built.IsOk());
            Assert.True(workers.IsOk() && anyUnits.IsOk() && groups.IsOk());
            // Workers are no fighters.
            Assert.False(fighters.IsOk());

            // A trained worker lost, the barracks razed.
            player.GetUnits().Last(u => u.UnitType == UnitTypes.Worker).Life = 0;
            // Lives are set to 0 directly, and the 5 waits let the game handle the losses before
            // the checks.
            barracks.Life = 0;
            Play("wait 5");
            Assert.True(lost.IsOk());
            Assert.True(razed.IsOk());
            NoErrors(errors);
        }

        [Fact]
        public void TheStateConditionsFollowCutscenesClicksAGearAnAreaAndAFight()
        {
            StartLevel();
            var go = new GameObject("States");
            // The scene's CutsceneList gives the cutscenes in order: the first is the intro, which
            // the start skipped, and the second is the gate's.
            List<GameObject> cutscenes = GameObject.Find("_Cutscenes").GetComponent<CutsceneList>().cutscenesInOrder;
            Cutscene intro = cutscenes[0].GetComponent<Cutscene>(), gate = cutscenes[1].GetComponent<Cutscene>();
            // The fields are private and set through Host.Build.Set; ifActiveConditionTrue makes
            // the condition hold while the object is active, and left unset it holds while the
            // object is inactive.
            var introShown = Condition<ObjectActiveEventCondition>(go, c => { Host.Build.Set(c, "gObject", intro.gameObject); Host.Build.Set(c, "ifActiveConditionTrue", true); });
            var introHidden = Condition<ObjectActiveEventCondition>(go, c => Host.Build.Set(c, "gObject", intro.gameObject));
            var introUnseen = Condition<CutsceneNotPlayedEventCondition>(go, c => Host.Build.Set(c, "cutscene", intro));
            var gateUnseen = Condition<CutsceneNotPlayedEventCondition>(go, c => Host.Build.Set(c, "cutscene", gate));
            // The skipped intro is hidden and counts as seen; the gate's cutscene is still to come.
            Assert.Equal((false, true, false, true), (introShown.IsOk(), introHidden.IsOk(), introUnseen.IsOk(), gateUnseen.IsOk()));

            // A click on the hive: it holds from then on, the hive deselected (a worker clicked) or not.
            Building hive = GameData.players[0].GetBuildings().First(b => b.BuildingType == BuildingTypes.Hive);
            // Testi is the object whose click is watched.
            var hiveClicked = Condition<ClickedEventCondition>(go, c => c.Testi = hive);
            Assert.False(hiveClicked.IsOk());
            Play(Click(new Vector3(24, 2, 24)));
            Assert.True(hive.Selected);
            Assert.True(hiveClicked.IsOk());
            Unit worker = GameData.players[0].GetUnits().First(u => u.UnitType == UnitTypes.Worker);
            Play(Click(worker.transform.position + Vector3.up));
            Assert.False(hive.Selected);
            // Still true after the hive was deselected, so the condition latches at the first
            // click.
            Assert.True(hiveClicked.IsOk());

            // A gear set right holds after a second at its angle, and no longer once turned off it.
            var gearObject = new GameObject("Gear");
            var gear = Condition<GearEventCondition>(gearObject, c => c.targetAngle = 90);
            // 0.3 degrees off still counts as at the angle, while 91 below counts as off it.
            gearObject.transform.eulerAngles = new Vector3(0, 90.3f, 0);
            Play("wait 30");
            // 30 waits is not yet long enough at the angle; after 70 in all it holds.
            Assert.False(gear.IsOk());
            Play("wait 40");
            Assert.True(gear.IsOk());
            gearObject.transform.eulerAngles = new Vector3(0, 91, 0);
            Play("wait");
            Assert.False(gear.IsOk());

            // An area round the legionnaires: hit once for good, or (several hits) for a second at a time.
            var area = new GameObject("Area", typeof(BoxCollider));
            area.transform.position = new Vector3(30, 0, 36);
            area.GetComponent<BoxCollider>().isTrigger = true;
            area.GetComponent<BoxCollider>().size = new Vector3(6, 2, 6);
            // once latches at the first entry; again, with severalHits, resets timeToResetTrigger
            // (1) after a hit.
            var once = Condition<CollideEventCondition>(area);
            var again = Condition<CollideEventCondition>(area, c => { c.severalHits = true; c.timeToResetTrigger = 1; });
            Play("wait 2");
            Assert.True(once.IsOk() && again.IsOk());
            Play("wait 70");
            Assert.True(once.IsOk());
            // After 70 waits again is false even though the legionnaires still stand in the box,
            // so it reacts to entering and not to presence.
            Assert.False(again.IsOk());

            // The fight: a legionnaire attacking, one hurt, a lizardman dead, then both.
            List<Unit> legionnaires = GameData.players[0].GetUnits().Where(u => u.UnitType == UnitTypes.Legionnaire).ToList();
            List<Unit> lizardmen = GameData.players.SelectMany(p => p.GetUnits()).Where(u => u.UnitType == UnitTypes.Lizardman_Axe).ToList();
            // One UnitAttacks per legionnaire, all on one object, with unit set just after the
            // component is added.
            var attacking = legionnaires.Select(l => Condition<UnitAttacks>(go, c => c.unit = l)).ToList();
            // (Woken with their units set, as a scene's would be.)
            var wounds = new GameObject("Wounds");
            // The object is inactive while the conditions are added, so their Awake runs at
            // SetActive(true), when unit is already set.
            wounds.SetActive(false);
            var hurt = legionnaires.Select(l => Condition<TakeDamageCondition>(wounds, c => c.unit = l)).ToList();
            wounds.SetActive(true);
            // DeathEventCondition is put on the lizardman's own object and needs no fields.
            var firstDead = Condition<DeathEventCondition>(lizardmen[0].gameObject);
            // Kuolevat lists the units that must all be dead.
            var allDead = Condition<MultipleDeathEventCondition>(go, c => c.Kuolevat = lizardmen);
            Assert.DoesNotContain(attacking, c => c.IsOk());
            Assert.DoesNotContain(hurt, c => c.IsOk());
            Assert.False(firstDead.IsOk() || allDead.IsOk());

            Play(Click(legionnaires[0].transform.position + Vector3.up));
            Play(MouseAt(lizardmen[0].transform.position + Vector3.up), "wait", "press Mouse1", "wait");
            bool sawAttack = false, sawHurt = false, sawOneDead = false;
            // Up to 2000 waits, ending once every lizardman is dead.
            for (int frame = 0; frame < 2000 && !allDead.IsOk(); frame++)
            {
                Play("wait");
                // The loop covers three legionnaires, the squad size checked in the beast test.
                for (int i = 0; i < 3; i++)
                {
                    // Each frame, every condition must match the live state exactly, so none of
                    // these latch: attacking follows the current AttackTask, and hurt follows any
                    // gap from max life.
                    Assert.Equal(legionnaires[i].CurrentTask is AttackTask, attacking[i].IsOk());
                    Assert.Equal(legionnaires[i].Life != legionnaires[i].maxLife, hurt[i].IsOk());
                }
                sawAttack |= attacking.Any(c => c.IsOk());
                sawHurt |= hurt.Any(c => c.IsOk());
                Assert.Equal(lizardmen[0].Life <= 0, firstDead.IsOk());
                // This records a frame in which exactly one lizardman is dead while allDead is
                // still false, which proves allDead waits for the whole list.
                sawOneDead |= lizardmen.Count(l => l.Life <= 0) == 1 && !allDead.IsOk();
            }
            Assert.True(sawAttack && sawHurt && sawOneDead);
            Assert.True(allDead.IsOk());
            Assert.All(lizardmen, l => Assert.True(l.Life <= 0));
            NoErrors(errors);
        }

        [Fact]
        public void TheEventsOfATriggerEachDoTheirPartWhenItFires()
        {
            StartLevel();
            // What a bagged key sets off: a broodling spawned far to the east, rubble cleared, the vein no longer to be
            // targeted, a fountain run dry, a glow brightened, a chest opened, a torch lit and a pool drained.
            var go = new GameObject("Props");
            ItemBase key = GameObject.Find("OldKey").GetComponent<ItemBase>();
            // HasItemEventCondition's private item field is set to the key lying in the level.
            var hasKey = Condition<HasItemEventCondition>(go, c => Host.Build.Set(c, "item", key));

            var spot = new GameObject("SpawnSpot");
            spot.transform.position = new Vector3(110, 0, 110);
            var spawn = go.AddComponent<SpawnEvent>();
            // Tyyppi is the prefab to spawn, loaded from Resources; SpawnPosition is the spot far
            // to the east.
            spawn.Tyyppi = Resources.Load<GameObject>(Host.LevelScene.BroodlingPath);
            spawn.SpawnPosition = spot;
            // A DestroyEvent on the Rubble object itself; after the key, GameObject.Find no longer
            // finds Rubble.
            var rubble = new GameObject("Rubble", typeof(DestroyEvent));
            var vein = GameObject.Find("MineralVein").GetComponent<TargetDetails>();
            var untargetable = go.AddComponent<ToggleTargetableEvent>();
            untargetable.targetDetails = vein;
            var fountain = new GameObject("Fountain", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            var dry = go.AddComponent<ParticleEmitterEvent>();
            dry.particleEffect = fountain;
            var glowObject = new GameObject("Glow", typeof(MeshRenderer));
            // The material uses the Standard shader so that it has the _EmissionColor property
            // read at the end.
            glowObject.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            var glow = go.AddComponent<ChangeEmissionEvent>();
            Host.Build.Set(glow, "targetObject", glowObject);
            Host.Build.Set(glow, "endColor", Color.red);
            // The expected emission is endColor times endIntensity, which is Color.red * 2.
            Host.Build.Set(glow, "endIntensity", 2f);

            // A chest is built by hand: its AnimationHandler gets Open and Close entries, each
            // wrapping an empty clip added to the Animation, so opening has an Open clip to play.
            var chestObject = new GameObject("OldChest", typeof(Animation), typeof(AnimationHandler), typeof(Chest));
            var chest = chestObject.GetComponent<Chest>();
            chest.targetCircleWanted = false;
            chest.animationHandler = chestObject.GetComponent<AnimationHandler>();
            chest.animationHandler.animation = chestObject.GetComponent<Animation>();
            chest.animationHandler.Animations = new List<AnimationClass>();
            foreach (AnimationTypes t in new[] { AnimationTypes.Open, AnimationTypes.Close })
            {
                var clip = new AnimationClip { name = "Chest_" + t };
                chest.animationHandler.animation.AddClip(clip, clip.name);
                chest.animationHandler.Animations.Add(new AnimationClass { name = t.ToString(), type = t, state = AnimationStates.Once,
                    animations = new List<HAnimationClip> { new HAnimationClip { clip = clip, animationTime = 50 } } });
            }
            var open = go.AddComponent<ChestOpen>();
            open.chest.Add(chest);

            var torchObject = new GameObject("OldTorch", typeof(AudioSource));
            var torch = torchObject.AddComponent<Torch>();
            torch.targetCircleWanted = false;
            // The same transform serves as both the spawning point and the light's position; the
            // clip is played by the object's AudioSource when the torch is lit.
            torch.spawningPoint = torch.lightPosition = torchObject.transform;
            torch.lightaudioclip = Resources.Load<AudioClip>("Audio/Events/TorchLit");
            var light = go.AddComponent<TorchOn>();
            light.soihtu.Add(torch);

            var pool = new GameObject("Pool");
            var water = new GameObject("Water");
            // The water starts at y 15 and must sink to WaterLowPosition 14, checked to three
            // decimals after 60 more waits.
            water.transform.position = new Vector3(0, 15, 0);
            var level = pool.AddComponent<WaterLowerRise>();
            level.targetCircleWanted = false;
            level.Water = water;
            level.WaterLowPosition = 14;
            level.LowerAmount = 100;
            var drain = pool.AddComponent<ChangeWaterLevelEvent>();

            // One condition, the key, fires all eight events in the order listed.
            var triggerer = go.AddComponent<MultiEventTriggerer>();
            triggerer.conditions = new List<EventConditionBase> { hasKey };
            triggerer.fireThese = new List<EventBase> { spawn, rubble.GetComponent<DestroyEvent>(), untargetable, dry, glow, open, light, drain };
            Play("wait 5");
            Assert.False(hasKey.IsOk());
            // Before the key is taken, nothing has fired yet: no broodling, and the rubble is
            // still there.
            Assert.Null(GameObject.Find("Broodling(Clone)"));
            Assert.NotNull(GameObject.Find("Rubble"));

            // The key clicked into the bag.
            Play(MouseAt(Host.LevelScene.KeyAt + new Vector3(0, 0.5f, 0)), "wait", "press Mouse0", "wait 2");
            Assert.True(hasKey.IsOk());
            // Single proves exactly one broodling was spawned, and it must stand on the spawn
            // spot.
            Unit broodling = Object.FindObjectsOfType<Unit>().Single(u => u.name.StartsWith("Broodling"));
            Assert.Equal(spot.transform.position, broodling.transform.position);
            Assert.Null(GameObject.Find("Rubble"));
            Assert.False(vein.Targetable);
            Assert.False(fountain.loop);
            Assert.True(chest.ChestOpened);
            Assert.False(chest.Selectable);
            Assert.Equal(AnimationTypes.Open, chest.animationHandler.CurrentlyPlayingType);
            Assert.True(torch.FireOn);
            Assert.False(torch.Selectable);
            Assert.True(torchObject.GetComponent<AudioSource>().isPlaying);
            Assert.NotNull(GameObject.Find("The Light"));

            // The glow and the water change over time, so they are checked only after another 60
            // waits.
            Play("wait 60");
            Material glowing = glowObject.GetComponent<MeshRenderer>().material;
            Assert.Equal(Color.red * 2f, glowing.GetColor("_EmissionColor"));
            Assert.Equal(14, water.transform.position.y, 3);
            NoErrors(errors);
        }

        /// <summary>
        /// Builds a 4×4 trigger box with an EventTrigger; Events is the flag it sets and Conditions
        /// the flags that must already be set, both written to private fields, while compare and
        /// presence go to public ones.
        /// </summary>
        static EventTrigger FlagArea(Vector3 at, EventPossibilities events, EventPossibilities conditions, bool compare, bool presence)
        {
            var go = new GameObject("FlagArea", typeof(BoxCollider));
            go.transform.position = at;
            go.GetComponent<BoxCollider>().isTrigger = true;
            go.GetComponent<BoxCollider>().size = new Vector3(4, 2, 4);
            var trigger = go.AddComponent<EventTrigger>();
            Host.Build.Set(trigger, "Events", events);
            Host.Build.Set(trigger, "Conditions", conditions);
            trigger.CompareConditions = compare;
            trigger.RequirePresence = presence;
            return trigger;
        }

        [Fact]
        public void TheFlagAreasSetTheirFlagsAfterTheirConditionsAndClearThemWhenLeftWithPresenceRequired()
        {
            StartLevel();
            // EventsTriggered is static, so it is cleared first, and flags left over from an
            // earlier run in the same process cannot leak in.
            EventTrigger.EventsTriggered = 0;
            // Where the legionnaires stand: the Attack flag, once the Move flag is set.
            FlagArea(new Vector3(30, 0, 36), EventPossibilities.Attack, EventPossibilities.Move, compare: true, presence: false);
            Play("wait 5");
            // Legionnaires stand in the Attack area, but Move is not yet set, so no flag is set.
            Assert.Equal((EventPossibilities)0, EventTrigger.EventsTriggered);

            // Where a worker stands: the Move flag, while someone is there.
            Unit worker = GameData.players[0].GetUnits().First(u => u.UnitType == UnitTypes.Worker && Mathf.Abs(u.transform.position.z - 20) < 1);
            // Conditions are 0, so only presence matters: the Move flag is set while a unit is
            // inside.
            FlagArea(worker.transform.position, EventPossibilities.Move, 0, compare: false, presence: true);
            Play("wait 3");
            // Attack is now set as well, while the legionnaires are still in its box, so that area
            // checks its condition again after they entered.
            Assert.Equal(EventPossibilities.Move | EventPossibilities.Attack, EventTrigger.EventsTriggered);

            // The worker walks off: five seconds after it left, the Move flag is cleared; the Attack flag stays.
            Play(Click(worker.transform.position + Vector3.up));
            Play(MouseAt(new Vector3(40, 0, 14)), "wait", "press Mouse1", "wait 150");
            // 150 waits after the order, Move is still set.
            Assert.Equal(EventPossibilities.Move | EventPossibilities.Attack, EventTrigger.EventsTriggered);
            Play("wait 300");
            // After 300 more waits Move is cleared, while Attack, whose area does not require
            // presence, stays set.
            Assert.Equal(EventPossibilities.Attack, EventTrigger.EventsTriggered);
            NoErrors(errors);
        }
    }
}

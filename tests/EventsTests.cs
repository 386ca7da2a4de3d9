using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    // map01's scripted events, cutscenes, achievements, cheats, sounds and screenshot (J18, J19, J24-J27), started
    // from the host and played through the input script.
    public class EventsTests
    {
        readonly List<string> errors = new List<string>();
        string data;

        /// <summary>Starts the scene with the script, collecting every error and exception logged meanwhile.</summary>
        void Start(string scene, string[] script, int frames = 20000, string options = null)
        {
            data = NewDataDir("events-tests-");
            if (options != null) File.WriteAllText(Path.Combine(data, "options.ini"), options);
            GameRun.Start(errors, scene, data, script, frames);
        }

        /// <summary>Goes on playing with more input.</summary>
        void Play(params string[] script) { GameRun.Play(errors, script); }

        /// <summary>Types a word as the keyboard does: a key a frame.</summary>
        static string[] TypeWord(string word)
        {
            return word.SelectMany(c => new[] { "press " + char.ToUpperInvariant(c), "wait" }).ToArray();
        }

        static Cutscene StartCutscene => GameObject.Find("_Cutscenes/StartCutscene").GetComponent<Cutscene>();

        /// <summary>Starts map01 and skips its start cutscene with the skip key.</summary>
        void StartLevelSkippingIntro()
        {
            Start("map01", SkipStartCutscene);
        }

        /// <summary>Starts a new game from the main menu (host/scripts/newgame.txt) and skips map01's start cutscene.</summary>
        void StartNewGameSkippingIntro() { NewGame(errors, data = NewDataDir("events-tests-")); }

        // ---- J18: scripted level events ------------------------------------------------------------------------

        [Fact]
        public void J18_APlateOpensTheGateAndATimedTriggerBringsAWave()
        {
            StartLevelSkippingIntro();
            GameObject gate = GameObject.Find("Gate");
            var block = gate.GetComponent<AStarObstacle>();
            Assert.NotEmpty(block.nodes);
            Assert.All(block.nodes, n => Assert.False(AStarMapGenerator.Nodes[n].walkable));

            SendLegionnairesTo(errors, Host.LevelScene.PlateAt, 400);

            // The plate opened the gate (the squad, pushed apart on it, may have left it off again): its handle shows, its
            // Open clip plays, its dust rose and the nodes it blocked are free.
            Assert.True(gate.transform.Find("Handle").gameObject.activeSelf);
            Assert.Equal(AnimationTypes.Open, gate.GetComponent<AnimationHandler>().CurrentlyPlayingType);
            Assert.False(gate.GetComponent<Door>().DoorPositionBottom);
            Assert.All(block.nodes, n => Assert.True(AStarMapGenerator.Nodes[n].walkable));
            Assert.True(GameObject.Find("_Cutscenes/GateCutscene").GetComponent<Cutscene>().IsPlaying);

            // The wave: twenty seconds after the start cutscene was seen, two raiders of the computer player.
            Play("wait 1200");
            List<Unit> raiders = GameData.players[1].GetUnits().Where(u => u.name.StartsWith("lizardman_raider")).ToList();
            Assert.Equal(2, raiders.Count);
            Assert.All(raiders, r => Assert.True(Vector3.Distance(r.transform.position, new Vector3(105, 0, 100)) < 4));
            NoErrors(errors);
        }

        // ---- J19: cutscenes and dialog -------------------------------------------------------------------------

        [Fact]
        public void J19_TheIntroIsSkippedAndTheGateCutscenePlaysItsKeyframesInOrder()
        {
            // The skip key ends the start cutscene at once: hidden, its line cleared, counted as seen.
            Start("map01", new[] { "mouse 960 540", "wait 100" });
            Cutscene intro = StartCutscene;
            Assert.True(intro.IsPlaying);
            Assert.Contains("The hive is awake", SpeakerPortraitManager.Instance.speakerText.text);
            Play("press Space", "wait 5");
            Assert.False(intro.gameObject.activeSelf);
            Assert.True(intro.skipped);
            Assert.Equal("", SpeakerPortraitManager.Instance.speakerText.text);
            Assert.Equal(1, SaveMenu.instance.seenCutscenesAmount);

            // The gate cutscene, watched frame by frame.
            var cutscene = GameObject.Find("_Cutscenes/GateCutscene").GetComponent<Cutscene>();
            Transform camera = Camera.main.transform, view = cutscene.transform.Find("GateView"), home = cutscene.transform.Find("CameraHome");
            InterfaceObject hud = GameObject.Find("_Tech/GUI/Background").GetComponent<InterfaceObject>();
            SendLegionnairesTo(errors, Host.LevelScene.PlateAt, 0);
            var order = new List<string>();
            void Mark(string what, bool now) { if (now && !order.Contains(what)) order.Add(what); }
            for (int frame = 0; frame < 2000 && !(order.Contains("started") && !cutscene.IsPlaying); frame++)
            {
                Play("wait");
                Mark("started", cutscene.IsPlaying);
                Mark("control off", !UnitSelection.Instance.allowUserInteraction);
                Mark("hud out", hud.Color.a < 0.01f);
                Mark("camera at gate", Vector3.Distance(camera.position, view.position) < 0.1f);
                Mark("line 1", SpeakerPortraitManager.Instance.speakerText.text.Contains("The old gate is open, my queen."));
                Mark("line 2", SpeakerPortraitManager.Instance.speakerText.text.Contains("Something stirs in the shrine beyond."));
                Mark("camera home", order.Contains("camera at gate") && Vector3.Distance(camera.position, home.position) < 0.1f);
                Mark("hud in", order.Contains("hud out") && hud.Color.a > 0.99f);
                Mark("control on", order.Contains("control off") && UnitSelection.Instance.allowUserInteraction);
            }
            Assert.Equal(new[] { "started", "control off", "hud out", "camera at gate", "line 1", "line 2", "camera home", "hud in", "control on" }, order);
            Assert.False(cutscene.IsPlaying);
            Assert.Equal(1, cutscene.PlayedCount);
            Assert.Equal(2, SaveMenu.instance.seenCutscenesAmount);
            // The listener muted for the sting is heard again.
            Assert.Equal(Options.instance.volume, AudioListener.volume);
            NoErrors(errors);
        }

        [Fact]
        public void SkippingPutsEachSubjectOnItsOwnTargetThoughAnEarlierSubjectIsGone()
        {
            Start("map01", new[] { "mouse 960 540", "wait 100" });
            SkipCutscene skip = StartCutscene.SkipScript;
            GameObject gone = new GameObject("Gone");
            Unit worker = GameData.players[0].GetUnits().First(u => u.UnitType == UnitTypes.Worker);
            Transform first = new GameObject("FirstTarget").transform, second = new GameObject("SecondTarget").transform;
            first.position = new Vector3(60, 0, 60);
            second.position = new Vector3(40, 0, 30);
            skip.subjectsToMove = new List<Transform> { gone.transform, worker.transform };
            skip.targetPositions = new List<Transform> { first, second };
            skip.targetRotations = new List<Vector3> { Vector3.zero, Vector3.zero };
            Object.Destroy(gone);
            Play("wait", "press Space", "wait");
            Assert.Equal(second.position, worker.transform.position);
            NoErrors(errors);
        }

        [Fact]
        public void DialogLengthsAreReadWithADecimalPointInAnyCultureAndAnUnreadableOneKeepsTheDefault()
        {
            Resources.Register("Dialog/test/lines/data", new TextAsset("|Advisor|2.5\n|Advisor|soon"));
            Resources.Register("Dialog/test/lines/subtitles-en", new TextAsset("One\nTwo"));
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
                Assert.Equal(new[] { 2.5f, 5f }, Dialog.Load("test/lines").Select(d => d.length));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        // ---- J24: achievements and stats ---------------------------------------------------------------------

        [Fact]
        public void J24_SkippingTheAdvisorAndTheGateCutsceneRaiseStatsAndUnlockAnAchievementOnSteam()
        {
            // A new game from the menu (the Steam stats live on the object kept over scene loads).
            StartNewGameSkippingIntro();
            // The gate cutscene is skipped too: its skip still unlocks the achievement (and gives the cursor back).
            var gate = GameObject.Find("_Cutscenes/GateCutscene").GetComponent<Cutscene>();
            SendLegionnairesTo(errors, Host.LevelScene.PlateAt, 0);
            Assert.True(RunUntil(errors, () => gate.IsPlaying, 900));
            Play("wait 30", "press Space", "wait 100");
            Assert.True(gate.skipped);
            Assert.Equal(0, gate.PlayedCount);
            Assert.False(Screen.lockCursor);

            string[] stored = File.ReadAllLines(Path.Combine(data, "steam_stats.txt"));
            Assert.Contains("achievement\tA_ORB\t1", stored);
            Assert.Contains("int\tadvisor\t2", stored);
            Assert.DoesNotContain("achievement\tA_SKIP_ADVISOR\t1", stored);
            NoErrors(errors);
        }

        // ---- J25: cheats ---------------------------------------------------------------------------------------

        [Fact]
        public void J25_TypedCheatsGiveResourcesExperienceClearFogAndWin()
        {
            StartNewGameSkippingIntro();
            PlayerClass player = GameData.players[0];
            float food = player.food, minerals = player.minerals, dna = player.dna;
            Play(TypeWord("moneytree"));
            Assert.Equal((food + 300, minerals + 300, dna + 300), (player.food, player.minerals, player.dna));

            // Experience for the selected squad: the HUD shows it.
            Unit legionnaire = player.GetUnits().First(u => u.UnitType == UnitTypes.Legionnaire);
            Play("wait 60");
            Play(MouseAt(legionnaire.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3");
            Assert.Contains(legionnaire.Group, UnitSelection.selectedGroups);
            Play(TypeWord("empower"));
            Play("wait 2");
            Assert.Equal(5000, legionnaire.Group.ExpAmount);
            Assert.Equal("5000 / " + LevelupManager.Instance.xpRequirement, HUDManager.Instance.UnitExpText.text);

            // A wrong letter between keys is passed over; a pause of a second forgets the letters typed.
            Play(TypeWord("eyes").Concat(new[] { "wait 70" }).Concat(TypeWord("open")).ToArray());
            Assert.False(FogOfWarGenerator.Instance.fogOfWarDisabled);
            Play(TypeWord("eyeszopen"));
            Assert.True(FogOfWarGenerator.Instance.fogOfWarDisabled && FogOfWarGenerator.Instance.showAllUnits);

            Play(TypeWord("kudos"));
            Assert.True(MissionCompleted.Instance.WonOrLost);
            NoErrors(errors);
        }

        // ---- J26: sound and music ------------------------------------------------------------------------------

        [Fact]
        public void J26_GatheringTheGateTheShrineAndItsTorchPlayTheirClipsAtTheOptionsVolumes()
        {
            Start("map01", SkipStartCutscene, options: "volume=0.8\nmusicvolume=0.5\nunitvolume=0.5\nadvisorvolume=1\n");
            Assert.Equal(0.8f, AudioListener.volume);
            Assert.Equal(0.5f, AudioDatabase.Instance.masterVolume);

            // A worker mining the vein: its spot plays one of its mining clips.
            Unit worker = GameData.players[0].GetUnits().First(u => u.UnitType == UnitTypes.Worker);
            Play(MouseAt(worker.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3");
            Play(MouseAt(GameObject.Find("MineralVein").transform.position), "wait", "press Mouse1", "wait 600");
            GatherSound mining = GameObject.Find("MineralVein").GetComponent<GatherSound>();
            Assert.True(GameData.players[0].minerals > 0);
            Assert.StartsWith("Mining", mining.source.clip.name);

            // Through the gate (its cutscene speaks at the advisor volume) to the shrine: the music changes, the shrine
            // plays the lizardman's clip from the audio database and its torch the blessing, each at its options volume.
            SendLegionnairesTo(errors, Host.LevelScene.PlateAt, 900);
            Assert.Equal(0.8f, DialogAudio.instance.GetComponent<AudioSource>().volume, 3);
            Assert.Equal(0.8f, AudioListener.volume);
            SendLegionnairesTo(errors, Host.LevelScene.ShrineAreaAt, 400);
            AudioSource music = Camera.main.GetComponent<AudioSource>();
            Assert.Equal("Shrine", music.clip.name);
            Assert.True(music.isPlaying);
            Assert.Equal(0.5f * 0.8f, music.volume, 3);
            GameObject shrine = GameObject.Find("Shrine");
            Assert.NotNull(shrine);
            AudioSource shrineSound = shrine.GetComponent<AudioSource>();
            ADTypeList lizardman = AudioDatabase.Instance.baseLists[0].subTypeList[0].typeList[(int)UnitTypes.Lizardman_Axe];
            Assert.Same(lizardman.audioClipList[0], shrineSound.clip);
            Assert.Equal(0.8f * 0.5f, shrineSound.volume, 3);

            // The torch there, lit with a click, sounds the blessing at the music volume.
            var torch = GameObject.Find("ShrineTorch").GetComponent<TorchNew>();
            Play(MouseAt(Host.LevelScene.ShrineTorchAt + Vector3.up), "wait", "press Mouse0", "wait 3");
            Assert.True(torch.FireOn);
            AudioSource blessing = torch.transform.Find("Blessing").GetComponent<AudioSource>();
            Assert.True(blessing.isPlaying);
            Assert.Equal(0.5f * 0.8f, blessing.volume, 3);
            NoErrors(errors);
        }

        // ---- J27: screenshot ------------------------------------------------------------------------------------

        [Fact]
        public void J27_AltPWritesAPngUnderScreenshots()
        {
            Start("map01", new[] { "mouse 960 540", "wait 5", "down LeftAlt", "wait", "press P", "wait", "up LeftAlt", "wait" });
            string[] shots = Directory.GetFiles(Path.Combine(data, "Screenshots"), "screen_3840x2160_*.png");
            Assert.Single(shots);
            NoErrors(errors);
        }

        // ---- the rules they rest on -----------------------------------------------------------------------------

        [Fact]
        public void KFStopAllAudio_StopsEverySourceSoundingWhenItRuns()
        {
            Start("map01", new[] { "wait 5" });
            AudioClip clip = Resources.Load<AudioClip>("Audio/Music/Shrine");
            AudioSource music = Camera.main.GetComponent<AudioSource>();
            music.clip = clip;
            music.loop = true;
            music.Play();
            AudioSource gate = GameObject.Find("Gate").GetComponent<AudioSource>();
            gate.PlayOneShot(clip);

            var go = new GameObject("Silence", typeof(Cutscene), typeof(KFStopAllAudio));
            var cutscene = go.GetComponent<Cutscene>();
            cutscene.keyframes = new List<CutsceneKeyframe> { go.GetComponent<KFStopAllAudio>() };
            cutscene.Play();
            Play("wait 2");
            Assert.Equal(1, cutscene.PlayedCount);
            Assert.False(music.isPlaying);
            Assert.False(gate.isPlaying);
            NoErrors(errors);
        }
    }
}

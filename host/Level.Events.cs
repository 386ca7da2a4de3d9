// map01's scripted events, second cutscene, cheats, easter eggs, sounds and screenshot key (jobs J18, J19, J24-J27):
// what their scripts look up, as the level's scene file would hold it.
//
// North of the legionnaires a pressure plate (34, 50) lies before a sealed gate (34, 58). A worker or legionnaire
// stepping on it opens the gate (its animation, sound and dust; the A* nodes it blocked become walkable) and plays
// the gate cutscene (unit control and the camera's own movement off, the HUD fades out, the camera flies to the
// gate, the gate rumbles, the advisor speaks Resources/Dialog/map01/gate, the camera flies back, all is handed
// back, the story achievement "Orb" is unlocked). Behind the gate a trigger area (34, 64) reveals a shrine (which
// plays its sound from the audio database), changes the music and makes the shrine's torch (40, 62) lightable: lit
// with a click, it sounds the blessing. Twenty seconds after the start cutscene was seen, a wave of two lizardmen
// of the computer player appears far to the east (104, 100). The mineral vein and the fishing pool sound while
// workers gather. _Tech holds the cheats (typed: moneytree, kudos, empower, eyesopen), the A-S-D-F easter egg and
// the screenshot key (Alt+P); a barrel south-west of the hive floats away after six quick clicks.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class LevelScene
    {
        public const string RaiderPath = "Prefabs/Enemies/lizardman_raider";
        public static readonly Vector3 PlateAt = new Vector3(34, 0, 50), GateAt = new Vector3(34, 0, 58), ShrineAreaAt = new Vector3(34, 0, 64);
        public static readonly Vector3 ShrineTorchAt = new Vector3(40, 0, 62), BarrelAt = new Vector3(14, 0, 16);

        static partial void EventsContent(GameObject tech)
        {
            // The lizardmen a wave brings: the computer player's (index 1 after GameData's and the AI's set-up).
            Resources.RegisterPrefab(RaiderPath, () =>
            {
                GameObject raider = Drops(UnitPrefab("lizardman_raider", UnitTypes.Lizardman_Axe, Faction.Lizardmen, UnitTasks.Move | UnitTasks.Attack,
                    life: 30, damage: 3, speed: 0.1f, aggressive: true));
                raider.GetComponent<Unit>().Player = 1;
                return raider;
            });
            // The dust a door raises (UnitSelection holds it for the doors).
            Resources.RegisterPrefab("Prefabs/Effects/DoorDust", () => EffectPrefab("DoorDust", 2f));
            GameObject camera = GameObject.Find("Main Camera");
            camera.GetComponent<UnitSelection>().doorDust = Effect("DoorDust");

            GameObject gate = Gate();
            Cutscene gateCutscene = GateCutscene(camera, gate);
            Plate(gate, gateCutscene);
            ShrineArea(camera);
            Wave();
            GatherSounds();
            Barrel();

            // Cheats, the easter egg and the screenshot key.
            Cheats(tech);
            Build.Child(tech, "HIVEEasterEgg", typeof(HIVEEasterEgg));
            Build.Set(Build.Child(tech, "ScreenShot", typeof(ScreenShotScript)).GetComponent<ScreenShotScript>(), "camera", camera.GetComponent<Camera>());
        }

        /// <summary>The gate: a door with its open/close animation, the handle shown once open, the spot its dust rises
        /// from and its sound; the A* nodes under it are blocked until it opens.</summary>
        static GameObject Gate()
        {
            GameObject gate = Build.Root("Gate", typeof(BoxCollider), typeof(AudioSource), typeof(Door), typeof(AStarObstacle), typeof(DoorOpenEvent), typeof(ToggleWalkableEvent));
            gate.layer = LayerMask.NameToLayer("Ignore Raycast");
            gate.transform.position = GateAt;
            var box = gate.GetComponent<BoxCollider>();
            box.size = new Vector3(8, 4, 1);
            box.center = new Vector3(0, 2, 0);
            gate.GetComponent<AudioSource>().playOnAwake = false;
            AnimationHandler animations = Animations(gate, AnimationTypes.Open, AnimationTypes.Close);
            var door = gate.GetComponent<Door>();
            door.animationHandler = animations;
            door.spawningPoint = Build.Child(gate, "DustPoint").transform;
            door.DoorPositionBottom = true;
            door.targetCircleWanted = false;
            var block = gate.GetComponent<AStarObstacle>();
            block.width = 2;
            block.height = 0;
            block.walkable = false;
            var open = gate.GetComponent<DoorOpenEvent>();
            open.animationHandler = animations;
            open.DoorHandle = Build.Off(Build.Child(gate, "Handle"));
            open.spawningPoint = door.spawningPoint;
            open.CliptoPlay = Art<AudioClip>("Audio/Events/GateOpen");
            open.openOnlyOnce = true;
            Build.Set(gate.GetComponent<ToggleWalkableEvent>(), "block", block);
            return gate;
        }

        /// <summary>The plate before the gate: a worker or legionnaire on it opens the gate and plays its cutscene.</summary>
        static void Plate(GameObject gate, Cutscene gateCutscene)
        {
            GameObject plate = Build.Root("PressurePlate", typeof(BoxCollider), typeof(AudioSource), typeof(PressurePlateCondition), typeof(MultiEventTriggerer));
            var box = Build.TriggerArea(plate, PlateAt, new Vector3(3, 1, 3), new Vector3(0, 0.5f, 0));
            var source = plate.GetComponent<AudioSource>();
            source.playOnAwake = false;
            source.clip = Art<AudioClip>("Audio/Events/PlateClick");
            var condition = plate.GetComponent<PressurePlateCondition>();
            condition.worker = true;
            condition.lego = true;
            condition.trigger = box;
            condition.effect = Build.Child(plate, "Glow", typeof(ParticleSystem));

            GameObject cutsceneEvent = Build.Child(plate, "PlayGateCutscene", typeof(PlayCutsceneEvent));
            Build.Set(cutsceneEvent.GetComponent<PlayCutsceneEvent>(), "cutscene", gateCutscene);
            Build.Set(cutsceneEvent.GetComponent<PlayCutsceneEvent>(), "playOnlyOnce", true);
            var triggerer = plate.GetComponent<MultiEventTriggerer>();
            triggerer.whatDoesThisDo = "Opens the gate when a unit stands on the plate";
            triggerer.conditions = new List<EventConditionBase> { condition };
            triggerer.fireThese = new List<EventBase> { gate.GetComponent<DoorOpenEvent>(), gate.GetComponent<ToggleWalkableEvent>(), cutsceneEvent.GetComponent<PlayCutsceneEvent>() };
        }

        /// <summary>The gate cutscene (second in the level's order) and what skipping it puts right.</summary>
        static Cutscene GateCutscene(GameObject camera, GameObject gate)
        {
            GameObject cutscenes = GameObject.Find("_Cutscenes");
            GameObject go = Build.Child(cutscenes, "GateCutscene", typeof(Cutscene));
            GameObject home = Build.Child(go, "CameraHome");
            home.transform.position = camera.transform.position;
            home.transform.rotation = camera.transform.rotation;
            GameObject view = Build.Child(go, "GateView");
            view.transform.position = GateAt + new Vector3(0, 16, -16);
            view.transform.eulerAngles = new Vector3(45, 0, 0);
            InterfaceObject hud = GameObject.Find("_Tech/GUI/Background").GetComponent<InterfaceObject>();
            // The camera is held still while the cutscene moves it.
            var movement = camera.GetComponent<CameraMovement>();

            // The sting the cutscene plays alone (the listener muted), on the camera's source.
            GameObject sting = Build.Child(go, "Sting", typeof(AudioChangeEvent));
            sting.GetComponent<AudioChangeEvent>().EventMusic = Art<AudioClip>("Audio/Events/GateSting");
            sting.GetComponent<AudioChangeEvent>().Audiolistener = camera;
            GameObject soundOn = Build.Child(go, "SoundOn", typeof(AudioOnEvent));

            var keyframes = new List<CutsceneKeyframe>
            {
                Keyframe<KFDisableMouse>(go, "MouseOff"),
                Keyframe<KFActivateUnitControl>(go, "UnitControlOff", ("deactivate", true)),
                Keyframe<KFActivateComponents>(go, "CameraLock", ("components", new[] { movement }), ("deactivate", true)),
                Keyframe<KFInterfaceFade>(go, "HudOut", ("interfaceObjects", new[] { hud }), ("time", 0.5f), ("fadeOut", true)),
                Keyframe<KFEvent>(go, "PlaySting", ("eventToFire", sting.GetComponent<AudioChangeEvent>())),
                Keyframe<KFMoveTo>(go, "CameraToGate", ("subject", camera.transform), ("target", view.transform), ("length", 1.5f), ("closeEnough", 0.05f)),
                Keyframe<KFPlaySound>(go, "GateRumble", ("sound", Art<AudioClip>("Audio/Events/GateRumble")), ("audioSource", gate.GetComponent<AudioSource>())),
                Keyframe<KFDialog>(go, "AdvisorDialog", ("map", Name), ("cutscene", "gate")),
                Keyframe<KFMoveTo>(go, "CameraBack", ("subject", camera.transform), ("target", home.transform), ("length", 1.5f), ("closeEnough", 0.05f)),
                Keyframe<KFActivateComponents>(go, "CameraFree", ("components", new[] { movement }), ("deactivate", false)),
                Keyframe<KFEvent>(go, "SoundBack", ("eventToFire", soundOn.GetComponent<AudioOnEvent>())),
                Keyframe<KFInterfaceFade>(go, "HudIn", ("interfaceObjects", new[] { hud }), ("time", 0.5f), ("fadeOut", false)),
                Keyframe<KFActivateUnitControl>(go, "UnitControlOn", ("deactivate", false)),
                Keyframe<KFUnlockAchi>(go, "OrbAchievement", ("Achi", AchiToUnlock.Orb)),
                Keyframe<KFEnableMouse>(go, "MouseOn"),
            };
            var cutscene = go.GetComponent<Cutscene>();
            cutscene.keyframes = keyframes;
            cutscene.mainCutsceneTree = true;
            foreach (string line in new[] { "gate1", "gate2" })
                Resources.Register("Dialog/" + Name + "/gate/Audio-en/" + line, Art<AudioClip>("Dialog/" + Name + "/gate/Audio-en/" + line));

            // Skipping deactivates the cutscene, so what puts things right lives beside it: control at once, the camera
            // back home half a second later, then the camera's movement, the sound, the HUD, the achievement and the
            // cursor.
            GameObject skip = Build.Child(cutscenes, "GateCutsceneSkip", typeof(SkipCutscene));
            var skipScript = skip.GetComponent<SkipCutscene>();
            skipScript.subtitleGUI = Object.FindObjectOfType<SubtitleGUI>();
            skipScript.kframes1st = new List<CutsceneKeyframe>
            {
                Keyframe<KFActivateUnitControl>(skip, "UnitControlOn", ("deactivate", false)),
                Keyframe<KFSetGameCameraPosition>(skip, "CameraHome", ("target", home.transform)),
            };
            skipScript.kframes2nd = new List<CutsceneKeyframe>
            {
                Keyframe<KFActivateComponents>(skip, "CameraFree", ("components", new[] { movement }), ("deactivate", false)),
                Keyframe<KFEvent>(skip, "SoundBack", ("eventToFire", soundOn.GetComponent<AudioOnEvent>())),
                Keyframe<KFInterfaceFade>(skip, "HudIn", ("interfaceObjects", new[] { hud }), ("fadeOut", false), ("fadeInstantly", true)),
                Keyframe<KFUnlockAchi>(skip, "OrbAchievement", ("Achi", AchiToUnlock.Orb)),
                Keyframe<KFEnableMouse>(skip, "MouseOn"),
            };
            cutscene.SkipScript = skipScript;

            cutscenes.GetComponent<CutsceneList>().cutscenesInOrder.Add(go);
            return cutscene;
        }

        static T Keyframe<T>(GameObject parent, string name, params (string field, object value)[] fields) where T : Component
        {
            var keyframe = Build.Child(parent, name, typeof(T)).GetComponent<T>();
            foreach (var (field, value) in fields) Build.Set(keyframe, field, value);
            return keyframe;
        }

        /// <summary>Behind the gate: the first unit in the area reveals the shrine, changes the music and lets the torch
        /// be lit.</summary>
        static void ShrineArea(GameObject camera)
        {
            GameObject shrine = Build.Off(Build.Root("Shrine", typeof(AudioSource), typeof(AudioPlayer)));
            shrine.transform.position = ShrineAreaAt + new Vector3(0, 0, 4);
            shrine.GetComponent<AudioSource>().playOnAwake = false;
            var player = shrine.GetComponent<AudioPlayer>();
            player.audioName = UnitTypes.Lizardman_Axe.ToString();
            player.volume = 0.8f;
            player.playAtStart = true;

            GameObject area = Build.Root("ShrineArea", typeof(BoxCollider), typeof(TriggerEvents), typeof(ActivateGameObjectEvent), typeof(MusicChangeEvent));
            Build.TriggerArea(area, ShrineAreaAt, new Vector3(8, 2, 4), new Vector3(0, 1, 0));
            Build.Set(area.GetComponent<ActivateGameObjectEvent>(), "objects", new List<GameObject> { shrine });
            var music = area.GetComponent<MusicChangeEvent>();
            music.EventMusic = Art<AudioClip>("Audio/Music/Shrine");
            // The camera's source plays the level's music, looping.
            music.audioSource = camera.GetComponent<AudioSource>();
            music.audioSource.loop = true;
            area.GetComponent<TriggerEvents>().events = new List<EventBase> { area.GetComponent<ActivateGameObjectEvent>(), music, ShrineTorch(area) };
        }

        /// <summary>The shrine's torch: lightable once the area is reached; lit with a click, it sounds the blessing.</summary>
        static EventBase ShrineTorch(GameObject area)
        {
            // The flame and the dying fire a torch spawns (UnitSelection holds them for the torches).
            Resources.RegisterPrefab("Prefabs/Effects/Flame", () => EffectPrefab("Flame", 0));
            Resources.RegisterPrefab("Prefabs/Effects/FireDying", () => EffectPrefab("FireDying", 2f));
            var selection = GameObject.Find("Main Camera").GetComponent<UnitSelection>();
            selection.flame = Effect("Flame");
            selection.fireDying = Effect("FireDying");

            GameObject go = Build.Root("ShrineTorch", typeof(BoxCollider), typeof(AudioSource), typeof(TorchNew), typeof(TorchEventCondition), typeof(EventTriggerer));
            go.layer = LayerMask.NameToLayer("Ignore Raycast");
            go.transform.position = ShrineTorchAt;
            var box = go.GetComponent<BoxCollider>();
            box.size = new Vector3(0.6f, 2, 0.6f);
            box.center = new Vector3(0, 1, 0);
            var burning = go.GetComponent<AudioSource>();
            burning.playOnAwake = false;
            burning.loop = true;
            burning.clip = Art<AudioClip>("Audio/Events/TorchBurning");
            var torch = go.GetComponent<TorchNew>();
            torch.spawningPoint = Build.Child(go, "FlamePoint").transform;
            torch.spawningPoint.localPosition = new Vector3(0, 2, 0);
            torch.lightPosition = Build.Child(go, "LightPoint").transform;
            torch.lightPosition.localPosition = new Vector3(0, 2.5f, 0);
            torch.Firelighting = Art<AudioClip>("Audio/Events/TorchLit");

            GameObject blessing = Build.Child(go, "Blessing", typeof(AudioSource), typeof(PlaySoundEvent));
            blessing.GetComponent<AudioSource>().playOnAwake = false;
            Build.Set(blessing.GetComponent<PlaySoundEvent>(), "sound", Art<AudioClip>("Audio/Events/Blessing"));
            Build.Set(blessing.GetComponent<PlaySoundEvent>(), "audioSource", blessing.GetComponent<AudioSource>());
            var triggerer = go.GetComponent<EventTriggerer>();
            triggerer.whatDoesThisDo = "The blessing sounds when the torch is lit";
            triggerer.conditions = new List<EventConditionBase> { go.GetComponent<TorchEventCondition>() };
            triggerer.fireThis = blessing.GetComponent<PlaySoundEvent>();

            var lightable = area.AddComponent<TorchLightableEvent>();
            lightable.soihdut = new List<TorchNew> { torch };
            return lightable;
        }

        /// <summary>Twenty seconds after the start cutscene was seen (played or skipped), two raiders appear.</summary>
        static void Wave()
        {
            GameObject go = Build.Root("RaiderWave", typeof(CutscenePlayedEventCondition), typeof(TimedEventTriggerer), typeof(SpawnMultipleWavesEvent));
            var seen = go.GetComponent<CutscenePlayedEventCondition>();
            Build.Set(seen, "cutscene", GameObject.Find("_Cutscenes/StartCutscene").GetComponent<Cutscene>());
            Build.Set(seen, "setCutsceneAsPlayedIfLoaded", true);
            var spots = new List<GameObject>();
            for (int i = 0; i < 2; i++)
            {
                GameObject spot = Build.Child(go, "SpawnSpot" + i);
                spot.transform.position = new Vector3(104 + 3 * i, 0, 100);
                spots.Add(spot);
            }
            var spawn = go.GetComponent<SpawnMultipleWavesEvent>();
            GameObject raider = Resources.Load<GameObject>(RaiderPath);
            spawn.ListOfUnits = new List<SpawnMultipleWavesEvent.ListOfUnitsClass> { new SpawnMultipleWavesEvent.ListOfUnitsClass { units = new List<GameObject> { raider, raider } } };
            spawn.ListOfSpawnspots = new List<SpawnMultipleWavesEvent.ListOfSpawnSpots> { new SpawnMultipleWavesEvent.ListOfSpawnSpots { SpawnPositions = spots } };
            var timed = go.GetComponent<TimedEventTriggerer>();
            timed.conditions = new List<EventConditionBase> { seen };
            timed.timeBetweentriggers = 20;
            timed.fireThis = spawn;
        }

        /// <summary>The mineral vein and the fishing pool sound while workers gather there.</summary>
        static void GatherSounds()
        {
            foreach (var (name, type) in new[] { ("MineralVein", GatherSoundTypes.Mining), ("FishingSpot", GatherSoundTypes.Fishing) })
            {
                GameObject resource = GameObject.Find(name);
                resource.AddComponent<AudioSource>().playOnAwake = false;
                var sound = resource.AddComponent<GatherSound>();
                sound.type = type;
                Build.Set(sound, "gatherSounds", new[] { Art<AudioClip>("Audio/Gather/" + type + "0"), Art<AudioClip>("Audio/Gather/" + type + "1") });
            }
        }

        /// <summary>A barrel that floats away when clicked six times within three seconds.</summary>
        static void Barrel()
        {
            GameObject barrel = Build.Root("Barrel", typeof(BoxCollider), typeof(Rigidbody), typeof(ClickFloatEasterEgg));
            barrel.layer = LayerMask.NameToLayer("Ignore Raycast");
            barrel.transform.position = BarrelAt;
            var box = barrel.GetComponent<BoxCollider>();
            box.size = new Vector3(1, 1.5f, 1);
            box.center = new Vector3(0, 0.75f, 0);
            barrel.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            barrel.GetComponent<ClickFloatEasterEgg>().ParticlePrefab = new List<GameObject> { Resources.Load<GameObject>("Prefabs/Effects/BloodSpatter") };
        }

        /// <summary>The typed cheats: each code fires its event.</summary>
        static void Cheats(GameObject tech)
        {
            GameObject go = Build.Child(tech, "Cheats", typeof(Cheats), typeof(CheatResourcesEvent), typeof(CheatVictoryEvent), typeof(CheatLevelUpSelectedEvent), typeof(CheatDisableFog));
            go.GetComponent<Cheats>().cheatCodes = new[]
            {
                new Cheats.cheat { cheatCode = "moneytree", fireThis = go.GetComponent<CheatResourcesEvent>() },
                new Cheats.cheat { cheatCode = "kudos", fireThis = go.GetComponent<CheatVictoryEvent>() },
                new Cheats.cheat { cheatCode = "empower", fireThis = go.GetComponent<CheatLevelUpSelectedEvent>() },
                new Cheats.cheat { cheatCode = "eyesopen", fireThis = go.GetComponent<CheatDisableFog>() },
            };
        }
    }
}

// More of map01's scripted events (J18): a trap worked by a lever with a timer, and a lair whose beast wakes.
//
// The blade trap, east: a lever (56, 40) that, clicked, plays its pull animation and creak, arms a blade wheel and sets
// its winch turning, and starts a two-second timer; the armed wheel spins up and rolls from (62, 38) through the
// lizardmen's camp towards (62, 54), killing every unit in its lane. When the timer runs out the trap is disarmed and
// the winch stops: the wheel ends its run, spins down at the far end and its blades go harmless (armed longer, it
// would roll back and forth). Each later pull (two seconds apart at least) rolls it back the other way.
// The lair, north-west: a rhino beetle sleeps at (4, 72), neutral and not to be killed. A thorn hedge (6, 61) before its
// lair pricks every unit entering it (5 life); the first to enter wakes the beast: it roars, grows fiercer (+2
// attack, quicker blows, sees farther), turns hostile and killable and steps out to the lair's mouth (6, 67). The
// first blow it takes sweeps its tail: a wave growing south from the mouth hurts each of the player's units in it
// once (5 life). Brought to half its life, it calls its brood: a broodling hatches from each of two eggs beside it.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class LevelScene
    {
        public const string BeastPath = "Prefabs/Neutral/RhinoBeetle";
        public const string BroodlingPath = "Prefabs/Neutral/Broodling";
        public static readonly Vector3 LeverAt = new Vector3(56, 0, 40), WheelFrom = new Vector3(62, 0, 38), WheelTo = new Vector3(62, 0, 54);
        public static readonly Vector3 BeastAt = new Vector3(4, 0, 72), ThornsAt = new Vector3(6, 0, 61), LairMouthAt = new Vector3(6, 0, 67);

        static partial void Events2Content(GameObject tech)
        {
            BladeTrap();
            Lair();
        }

        // ---- the blade trap ---------------------------------------------------------------------------------------

        static void BladeTrap()
        {
            // The wheel: its blades (a trigger, off until armed) roll along the lane while the wheel turns.
            GameObject end = Build.Root("BladeWheelEnd");
            end.transform.position = WheelTo;
            GameObject wheel = Build.Root("BladeWheel", typeof(BoxCollider), typeof(Rotate));
            Build.TriggerArea(wheel, WheelFrom, new Vector3(4, 3, 2), new Vector3(0, 1.5f, 0)).enabled = false;
            var trap = wheel.GetComponent<Rotate>();
            trap.isDeathSpinWheel = true;
            trap.target = end.transform;
            trap.wheel = Build.Child(wheel, "Wheel").transform;
            trap.maxSpeed = 720;
            trap.accelerationSpeed = 1440;
            trap.moveSpeed = 8;

            // The lever, its winch (turning only while the trap is armed), its pull and creak.
            GameObject lever = Build.Root("TrapLever", typeof(BoxCollider), typeof(AudioSource), typeof(Animation), typeof(mouseClickEventCondition),
                typeof(MultiEventTriggerer), typeof(PlayAnimation02Event), typeof(PlayAudioEvent), typeof(ToggleTrapEvent), typeof(SetTimeEvent), typeof(ActivateComponentEvent));
            lever.transform.position = LeverAt;
            var box = lever.GetComponent<BoxCollider>();
            box.size = new Vector3(0.8f, 2, 0.8f);
            box.center = new Vector3(0, 1, 0);
            lever.GetComponent<AudioSource>().playOnAwake = false;
            var pull = new AnimationClip { name = "LeverPull" };
            lever.GetComponent<Animation>().AddClip(pull, pull.name);
            Build.Set(lever.GetComponent<PlayAnimation02Event>(), "ObjectToAnimate", lever);
            Build.Set(lever.GetComponent<PlayAnimation02Event>(), "animType", pull.name);
            lever.GetComponent<PlayAudioEvent>().CliptoPlay = Art<AudioClip>("Audio/Events/LeverCreak");
            Build.Set(lever.GetComponent<ToggleTrapEvent>(), "trapScripts", new List<Rotate> { trap });
            lever.GetComponent<ToggleTrapEvent>().active = true;
            GameObject winch = Build.Child(lever, "Winch", typeof(Rotate));
            winch.transform.localPosition = new Vector3(0, 1.5f, 0);
            var turning = winch.GetComponent<Rotate>();
            turning.speed = 180;
            turning.enabled = false;
            Build.Set(lever.GetComponent<ActivateComponentEvent>(), "components", new List<Behaviour> { turning });

            // The timer the pull starts, and what its end puts back.
            GameObject disarm = Build.Child(lever, "Disarm", typeof(TimePastCondition), typeof(MultiEventTriggerer), typeof(ToggleTrapEvent), typeof(ActivateComponentEvent));
            var timer = disarm.GetComponent<TimePastCondition>();
            timer.TimeRequiredToTrigger = 2;
            lever.GetComponent<SetTimeEvent>().timer = timer;
            Build.Set(disarm.GetComponent<ToggleTrapEvent>(), "trapScripts", new List<Rotate> { trap });
            Build.Set(disarm.GetComponent<ActivateComponentEvent>(), "components", new List<Behaviour> { turning });
            Build.Set(disarm.GetComponent<ActivateComponentEvent>(), "deactivate", true);
            var disarming = disarm.GetComponent<MultiEventTriggerer>();
            disarming.whatDoesThisDo = "Disarms the blade trap when its timer runs out";
            disarming.conditions = new List<EventConditionBase> { timer };
            disarming.fireThese = new List<EventBase> { disarm.GetComponent<ToggleTrapEvent>(), disarm.GetComponent<ActivateComponentEvent>() };
            disarming.multipleFires = true;

            var pulling = lever.GetComponent<MultiEventTriggerer>();
            pulling.whatDoesThisDo = "The lever arms the blade trap for a while";
            pulling.conditions = new List<EventConditionBase> { lever.GetComponent<mouseClickEventCondition>() };
            pulling.fireThese = new List<EventBase> { lever.GetComponent<PlayAnimation02Event>(), lever.GetComponent<PlayAudioEvent>(),
                lever.GetComponent<ToggleTrapEvent>(), lever.GetComponent<ActivateComponentEvent>(), lever.GetComponent<SetTimeEvent>() };
            pulling.multipleFires = true;
        }

        // ---- the lair -------------------------------------------------------------------------------------------------

        static void Lair()
        {
            Resources.RegisterPrefab(BeastPath, () =>
            {
                GameObject go = UnitPrefab("RhinoBeetle", UnitTypes.Rhino, Faction.Infected, UnitTasks.Move | UnitTasks.Attack, life: 40, damage: 4, speed: 0.1f, aggressive: false);
                Unit unit = go.GetComponent<Unit>();
                unit.neutral = true;
                unit.killable = false;
                unit.Player = -1;
                return go;
            });
            Resources.RegisterPrefab(BroodlingPath, () =>
            {
                GameObject go = UnitPrefab("Broodling", UnitTypes.Dimetrodon, Faction.Infected, UnitTasks.Move | UnitTasks.Attack, life: 15, damage: 2, speed: 0.12f, aggressive: true);
                go.GetComponent<Unit>().Player = -1;
                return go;
            });

            // The beast, sleeping; what waking does to it acts on it from its own object.
            GameObject beastObject = Object.Instantiate(Resources.Load<GameObject>(BeastPath), BeastAt, Quaternion.identity);
            beastObject.name = "RhinoBeetle";
            Unit beast = beastObject.GetComponent<Unit>();
            var fiercer = beastObject.AddComponent<ChangeStatsEvent>();
            fiercer.cDamage = 2;
            fiercer.cAttackSpeed = -0.5f;
            fiercer.cPerceptionDistance = 6;
            beastObject.AddComponent<PlayAudioEvent>().CliptoPlay = Art<AudioClip>("Audio/Events/BeastRoar");

            GameObject mouth = Build.Root("LairMouth");
            mouth.transform.position = LairMouthAt;

            // The thorn hedge: it pricks whoever enters, and the first to enter wakes the beast. Its glint fades five
            // seconds in.
            GameObject thorns = Build.Root("LairThorns", typeof(BoxCollider), typeof(CollideEventCondition), typeof(KillUnitsTrap), typeof(MultiEventTriggerer));
            Build.TriggerArea(thorns, ThornsAt, new Vector3(6, 2, 6), new Vector3(0, 1, 0));
            var prick = thorns.GetComponent<KillUnitsTrap>();
            prick.dmgAmount = 5;
            prick.DeActivatedObjects = new List<GameObject> { Build.Child(thorns, "Glint", typeof(ParticleSystem)) };
            GameObject wake = Build.Child(thorns, "Wake", typeof(ChangeAgressiveEvent), typeof(GiveTaskEvent));
            Build.Set(wake.GetComponent<ChangeAgressiveEvent>(), "targetUnits", new List<Unit> { beast });
            Build.Set(wake.GetComponent<ChangeAgressiveEvent>(), "Agressive", true);
            Build.Set(wake.GetComponent<ChangeAgressiveEvent>(), "Killable", true);
            var stepOut = wake.GetComponent<GiveTaskEvent>();
            stepOut.Units = new List<Unit> { beast };
            stepOut.moveTask = true;
            stepOut.MoveTaskPosition = mouth;
            var waking = thorns.GetComponent<MultiEventTriggerer>();
            waking.whatDoesThisDo = "The first unit in the thorns wakes the beast";
            waking.conditions = new List<EventConditionBase> { thorns.GetComponent<CollideEventCondition>() };
            waking.fireThese = new List<EventBase> { beastObject.GetComponent<PlayAudioEvent>(), fiercer, wake.GetComponent<ChangeAgressiveEvent>(), stepOut };

            // Its tail sweep on the first blow it takes: a wave growing south from the lair's mouth.
            GameObject wave = Build.Off(Build.Root("TailSweep", typeof(BoxCollider), typeof(TriggerDamage)));
            Build.TriggerArea(wave, LairMouthAt, new Vector3(8, 2, 1), new Vector3(0, 1, 0.5f));
            wave.transform.eulerAngles = new Vector3(0, 180, 0);
            GameObject firstBlood = Build.Root("BeastFirstBlood", typeof(TakeDamageCondition), typeof(EventTriggerer), typeof(ActivateGameObjectEvent));
            firstBlood.GetComponent<TakeDamageCondition>().unit = beast;
            Build.Set(firstBlood.GetComponent<ActivateGameObjectEvent>(), "objects", new List<GameObject> { wave });
            var sweeping = firstBlood.GetComponent<EventTriggerer>();
            sweeping.whatDoesThisDo = "The beast sweeps its tail when first hurt";
            sweeping.conditions = new List<EventConditionBase> { firstBlood.GetComponent<TakeDamageCondition>() };
            sweeping.fireThis = firstBlood.GetComponent<ActivateGameObjectEvent>();

            // Its brood: two eggs that hatch (with a burst) when it is brought to half its life.
            GameObject nest = Build.Root("BroodNest", typeof(SpawnAdds));
            Unit broodling = Load<Unit>(BroodlingPath);
            var adds = nest.GetComponent<SpawnAdds>();
            adds.SkeletonKing = beast;
            adds.spawnableUnits = new List<Unit> { broodling, broodling };
            foreach (Vector3 at in new[] { new Vector3(2, 0, 70), new Vector3(7, 0, 71) })
            {
                GameObject egg = Build.Child(nest, "Egg", typeof(ParticleSystem));
                egg.transform.position = at;
                Build.Child(egg, "Burst", typeof(ParticleSystem));
            }
        }
    }
}

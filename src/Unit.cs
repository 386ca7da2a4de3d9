/*
 * Runs one game unit: its health, combat stats, status effects, order queue, automatic targeting,
 * healing, fog-of-war visibility and death. Unity drives it through Awake, Start, Update and
 * FixedUpdate, plus coroutines started in Start (regeneration, target and heal scans, fog checks)
 * and a HealThisUnit call repeated every second. FixedUpdate calls CheckStatus on each physics
 * step. CheckStatus refreshes the health bar and, once Life reaches zero, runs the death sequence
 * a single time, guarded by deathHandled. Orders are UnitTask objects held in taskList: only the
 * first one runs on each step, and ended ones are removed. Damage enters through TakeDamage, which
 * can also queue retaliation tasks for the unit or its group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;

using SaveDataStructures;

using Random = UnityEngine.Random;

/// <summary>
/// Selected, Player, faction, the fog-of-war fields, targetCircle, createdByScript and the
/// OnSelected/OnDeselected hooks are not declared here, so they come from HiveObject.
/// </summary>
public class Unit : HiveObject
{
    /// <summary>
    /// Not read or written anywhere in this class.
    /// </summary>
    [NonSerialized] public bool saveSkipped;

    /// <summary>
    /// When set, CheckStatus skips the death clip even if unitDeath has entries.
    /// </summary>
    [NonSerialized] public bool noDeathSound;

    /// <summary>
    /// Awake sets this to true for every unit.
    /// </summary>
    [System.NonSerialized]
    public bool saveable;
    /// <summary>
    /// The order queue. Index 0 is the task being run, and the later entries wait their turn. Awake
    /// replaces it with a fresh list.
    /// </summary>
    private List<UnitTask> taskList = new List<UnitTask>();

    /// <summary>
    /// Capability bit flags. CanDoTask tests them and ToggleTask flips them. These are what the
    /// unit may do, not what it is doing now.
    /// </summary>
    [SerializeField]
    [EnumFlags]
    private UnitTasks tasks;

    /// <summary>
    /// Drives many type-specific branches below. It is also cast to UnitGroupTypes in Start, which
    /// relies on the two enums sharing values.
    /// </summary>
    public UnitTypes UnitType;     
    private Transform skelDeath;
    private Transform bloodSpatter;
    private Transform bonedustSpatter;
    private Transform bloodPool;
    /// <summary>
    /// Copied onto the auto-created group in Start as dontDecreasePopulation.
    /// </summary>
    public bool dontCountForPopulation = false;
    /// <summary>
    /// The owning group. Start creates a one-unit group when none was assigned, so this is expected
    /// to be non-null after Start.
    /// </summary>
    public UnitGroup Group
    {
        get { return _group; }
        set { _group = value; }
    }

    /// <summary>
    /// Reads through Group, so it needs a group to be assigned.
    /// </summary>
    public Waypoints waypoints
    {
        get { return Group.waypoints;}

    }

    /// <summary>
    /// True only while the unit is alive and inside the five-second window that TakeDamage opens.
    /// Example: a hit from a non-neutral group at fixedTime 100 sets InBattleEndTime to 105.
    /// </summary>
    public bool InBattle
    {
        get { return Life > 0 && Time.fixedTime < InBattleEndTime; }
    }

    /// <summary>
    /// The enemy group last recorded by TakeDamage. CheckForTarget uses it to pull group mates into
    /// the same fight.
    /// </summary>
    public UnitGroup InBattleWith
    {
        get { return InBattleWithUnitGroup; }
        set { InBattleWithUnitGroup = value; }
    }

    [Header("Group")]
    private UnitGroup _group;

    [Space]
    public bool dontReward;

    [Header("Basic stats")]
    public string Name = "";
    /// <summary>
    /// Radius around this unit within which player 0's groups receive ExpToGive when it dies.
    /// </summary>
    public float ExpDistance = 30f;
    public float MaxAngleSpeed = 9.0f;
    /// <summary>
    /// Current health. Zero or below is treated as dead everywhere in this class. Awake raises
    /// maxLife to match if Life starts higher.
    /// </summary>
    public float Life = 5f;
    public float maxLife = 5;
    public float Damage = 0.5f;
    public float AttackDistance = 2.25f;
    public float AttackTargetPriority = 10;
    /// <summary>
    /// A world-position cache that FixedUpdate syncs from Body and writes back after snapping to
    /// the ground.
    /// </summary>
    public Vector3 Position;
    public float Angle;
    public float Speed;
    /// <summary>
    /// The ground probe starts two units above Position and casts down toward it.
    /// </summary>
    Vector3 rayOffset = new Vector3(0f, 2f, 0f);
    /// <summary>
    /// Seconds between ground probes. Awake lowers it to 0.02 in the two menu scenes it names.
    /// </summary>
    private float raycastDelay = 0.066f;
    /// <summary>
    /// Baseline speed recorded in Awake and restored when a retreat ends.
    /// </summary>
    public float SpeedCopy;
    /// <summary>
    /// Flat damage reduction applied in TakeDamage, unless the attacker's armorPierce matches or
    /// exceeds it.
    /// </summary>
    public float defense;
    public int armorPierce;
    /// <summary>
    /// Percentages out of 100, each compared against a Random.Range(0, 100) roll in TakeDamage.
    /// lifeLeech instead scales healing.
    /// </summary>
    public int lifeLeech;
    public int critChance;
    public int poisonChance;
    public int maimChance;
    public int cleaveChance;
    public int dodgeChance;
    /// <summary>
    /// Subtracted from a hit on a fixed 35 percent roll.
    /// </summary>
    public int blockAmount;
    /// <summary>
    /// Flat damage dealt back to a unit attacker on every hit it lands.
    /// </summary>
    public int thornsAmount;
    /// <summary>
    /// Health added once per second by Regenerate while not in battle.
    /// </summary>
    public float regen;
    public float AttackSpeed;
    public float NextAttack;
    public float RangedAttackSpeed = 1.633f;
    public float RangedAttackDistance = 12;
    public float PerceptionDistance = 12;
    public float UnitSize = 1.0f;
    public int ExpToGive = 50;
    /// <summary>
    /// Seconds a dead non-edible, non-boss unit lies before Disappear starts sinking it.
    /// </summary>
    private float TimeToDisappear = 60f;
    public float HealDistance = 5f;

    private bool deathHandled;  // Tarkistetaan onko unit jo käsitelty kertaalleen kuolleeksi (ei tuplaräjäytyksiä)
    private bool disappearing;

    [Header("Level system")]
    public int CurrentLevel = 1;
    public int MaxLevel = 3;
    /// <summary>
    /// The class keeps no per-unit exp. GiveExp uses the group's ExpAmount together with
    /// LevelupManager's xpRequirement.
    /// </summary>
    public int LevelExpRequirement = 500;
    public float LvmaxLife = 5;             //jokakierroksella kasvava max hp
    public float LvDamage = 0.5f;           //jokakierroksella kasvava dmg

    [Header("Projectiles")]
    public ProjectileScript projectile;
    public GameObject goProjectile;
    public GameObject specialProj;
    public GameObject projectileImpact;
    public Transform ProjectileDefaultPosition;
    public Transform secondProjPosition;
    public Transform RangedHitPosition;
    [HideInInspector]
    public BehemothStatus BehemothStatus;
    [Header("Rewards")]
    public Transform ResourceHoldingPosition;
    public ParticleSystem particle1;
    public ParticleSystem particle2;
    /// <summary>
    /// Edible corpses keep their collider, move to the Targetable layer and only vanish once
    /// FoodAmount reaches zero.
    /// </summary>
    public bool Edible;
    public int FoodAmount;      //For resources
    private Transform Healing; //HealingEffect;
    private Building HealHive;  //for deciding where to heal, etc.
    private Unit HealMedic; //for Medic's healing
    private float bloodPoolTime; //for removing blood pool after some time
    public int ExpAmount;       //For resources

    [Header("Healing")]
    public bool unHealable;
    public float HealAmount;
    public float HealingSpeed;
    public ParticleSystem[] healingParticles;

    /// <summary>
    /// Combat and state flags shared between TakeDamage, the scan coroutines and CheckStatus.
    /// </summary>
    [Header("What.")]
    public float InBattleEndTime;
    private UnitGroup InBattleWithUnitGroup;
    /// <summary>
    /// Boss corpses never start Disappear.
    /// </summary>
    public bool boss;       //cant disappear
    /// <summary>
    /// TakeDamage returns at once while this is set.
    /// </summary>
    public bool Invulnerable; //cant take damage
    public bool BurnCondition;
    /// <summary>
    /// Set while a Burning coroutine is pending, so FixedUpdate starts at most one at a time.
    /// </summary>
    private bool waitingBurn;
    public float BurnDmgPerSec = 1.0f;
    /// <summary>
    /// When non-null, GetViableTarget and GetViableTargetBuilding return nothing.
    /// </summary>
    public Transform enemy;
    public Transform Body;
    public AnimationHandler animationHandler;
    public Vector3 Rotation = Vector3.zero;
    /// <summary>
    /// A frozen unit is skipped by the target and heal scans, does not flee, and hides its health
    /// bar.
    /// </summary>
    public bool Frozen;
    /// <summary>
    /// While set, FixedUpdate returns before doing any work.
    /// </summary>
    private bool SuperFrozen;
    public bool building;
    public bool Bone;
    /// <summary>
    /// Start launches CheckForTarget when this is set. Update starts it later if the flag is
    /// switched on at runtime.
    /// </summary>
    public bool agressive = true;
    public bool noBlood = false;
    public AStarPathfinding pathfindingAgent;
    private HealthBarGUI healthBar;
    public bool alwaysShowBars;
    /// <summary>
    /// The baseline perception distance. Hold, Stop and the end of a retreat restore
    /// PerceptionDistance from it after it has been set to 0.
    /// </summary>
    public float PerceptionCopy;
    /// <summary>
    /// Set on the whole group by BackToHive and cleared in FixedUpdate once the unit is near the
    /// hive. While set, hits cost 80 percent of trueDamage.
    /// </summary>
    public bool retreating = false;
    /// <summary>
    /// Neutral units never count as targets or heal targets. Once seen through fog, they stay
    /// visible.
    /// </summary>
    public bool neutral;
    public bool movingToTarget = false;
    public float offsetMovementTime;
    public bool offsetMovement = true;
    /// <summary>
    /// True until the first idle frame, which plays idle with its offset flag and the idle clip.
    /// Leaving idle sets it back to true.
    /// </summary>
    public bool offsetIdle = true;
    /// <summary>
    /// Life is clamped to at least 1 after every hit.
    /// </summary>
    public bool Undying;
    /// <summary>
    /// Each enraged side adds EnrageDamageMultiplier to the hit. With 0.5 and both sides enraged,
    /// 10 damage becomes 10 × 1.5 × 1.5 = 22.5.
    /// </summary>
    public bool Enraged;
    [HideInInspector]
    public float EnrageDamageMultiplier = 0.5f;
    /// <summary>
    /// The time of the last medic heal. Update stops the healing particles 3 seconds after it while
    /// medicHealing is set.
    /// </summary>
    private float healtime;
    private bool medicHealing;
    private bool hasHealingParticles;
    /// <summary>
    /// Units with this cleared are skipped by GetViableTarget.
    /// </summary>
    public bool killable = true; //autos cant kill this unit if == false
    public float mass = 5;
    public bool forceSoundEffect;
    public float tauntedTime;
    /// <summary>
    /// Mirrors whether tauntedTime is still in the future; Update refreshes it.
    /// </summary>
    public bool taunted;
    public bool maimed;
    public bool protection;
    [HideInInspector]
    public Vector3 movePos;
    public bool inPowerfield;
    public float hpBarOffset;
    public bool customCollider;
    public bool attackAnything;
    public bool onScreen;
    /// <summary>
    /// Multiplies each Poisoned tick. It goes back to 1 when the poison ends.
    /// </summary>
    [HideInInspector]
    public int necroCount;
    [HideInInspector]
    public float poisonStacks = 1;
    private bool beingAggressive;
    public List<UnitEffects> effects = new List<UnitEffects>();
    /// <summary>
    /// When an attack task interrupts a move, the move's destination is stored in attackMovePos.
    /// </summary>
    public bool attackMoveOn;
    public bool caughtUp;
    public Vector3 attackMovePos;
    /// <summary>
    /// Baselines set in Awake. Level-ups, upgrades and aura buffs change them together with the
    /// live stats so they stay in step.
    /// </summary>
    [HideInInspector]
    public float defaultDamage;
    [HideInInspector]
    public float defaultLife;
    [HideInInspector]
    public float defaultDefense;
    [HideInInspector]
    public int defaultPierce;
    /// <summary>
    /// Something outside this class is expected to set this each frame. Update clears it after use.
    /// </summary>
    [HideInInspector]
    public bool inAura;
    [HideInInspector]
    public bool buffedByAura;
    [HideInInspector]
    public bool inHealing;
    [HideInInspector]
    public bool isPoisoned;
    [HideInInspector]
    public float poisonedTime;
    [HideInInspector]
    public float poisonedTimeLeft;
    /// <summary>
    /// A timed defense bonus. Update removes it from defense and defaultDefense once bonusTime has
    /// passed.
    /// </summary>
    [HideInInspector]
    public float bonusDefense;
    [HideInInspector]
    public float bonusTime;
    [NonSerialized] [HideInInspector]
    public Vector3 loadedResourceGatherTask = Vector3.zero;

    /// <summary>
    /// Played in a loop by FixedUpdate while AllowAnimationOverride is set, unless it is Idle or
    /// None.
    /// </summary>
    public AnimationTypes forcedAnimation = AnimationTypes.Idle;

    [Header("Audio")]
    public List<AudioClip> unitIdle = new List<AudioClip>();
    public List<AudioClip> unitAcknowledge = new List<AudioClip>();
    public List<AudioClip> unitDeath = new List<AudioClip>();
    public List<AudioClip> unitTakeDmg = new List<AudioClip>();
    public List<AudioClip> unitAttack = new List<AudioClip>();
    public List<AudioClip> unitMove = new List<AudioClip>();
    public List<AudioClip> unitRangedAttack = new List<AudioClip>();
    public List<AudioClip> unitHeal = new List<AudioClip>();

	[Header("Achievements")]
	public int achiFailed = 0; // 0  = true, 1 = false
	/// <summary>
	/// A non-zero value is reported to MonsterHuntDone when this unit dies.
	/// </summary>
	public int huntTag; // monster's tag for monster hunter achievements
	/// <summary>
	/// Update reports the Medic and Queen achievements once these totals exceed 1000 healed or 4
	/// spawned.
	/// </summary>
	public float amountHealed;
	public float amountSpawned;
	public bool achiChecked;
	public bool hasFished;
	public bool hasOpenedChest;
	public bool hasBuilt;
	public bool hasGatheredMeat;
	public bool hasMined;


    /// <summary>
    /// While true, FixedUpdate plays forcedAnimation and skips the idle animation. OnEnable and
    /// UnFreeze toggle it for Tentacle and Drowned_God.
    /// </summary>
    public bool AllowAnimationOverride { get;set; }

    /// <summary>
    /// XOR flips the given bits: toggling Attack on a unit that has it removes it, and toggling
    /// again restores it.
    /// </summary>
    public void ToggleTask(UnitTasks task)
    {
        tasks ^= task;
    }

    /// <summary>
    /// Deselecting any unit deselects its whole group.
    /// </summary>
    public override void Deselect()
    {
        if (Selected)
        {
            OnDeselected();
            if (Group != null)
            {
                Group.Deselect();
            }
        }
    }

    /// <summary>
    /// Applies one hit from `from`: dodge, on-hit effects, block, enrage, defense and a 30 percent
    /// floor, then thorns, leech, Undying, armour acid, battle state, optional retaliation, blood
    /// and sound. Example: 10 damage against defense 3 with pierce 1 gives trueDamage 7, which is
    /// above the floor of 3, so Life drops by 7. Against defense 9, trueDamage is 1, so the floor
    /// of 3 applies instead. When unit is true, `from` must be a Unit, because its Group is read
    /// without a check.
    /// </summary>
    public void TakeDamage(float originalAmount, HiveObject from, bool unit = true)
    {
        // Dead, invulnerable or zero-damage hits stop here, before any effect, sound or
        // retaliation.
        if (Life <= 0) { return; }
        if (Invulnerable) { return; }
        if (originalAmount == 0) { return; }
        // Nestling hits are credited to their origin Behemoth, which is then the one that takes
        // thorns, gains leech and gets targeted.
        if (from is Unit && (from as Unit).UnitType == UnitTypes.Nestling)
            from = from.GetComponent<NestlingStatus>().OriginBehemoth;

        // Any hit from a non-worker unit or from a building spoils this unit's achievement flag,
        // which CheckStatus checks at death.
        if ((this.faction == Faction.Chalatoi) && (this.UnitType != UnitTypes.Turtle) && (this.UnitType != UnitTypes.Scorpion))
        {
            if (from is Unit)
            {
                if ((from as Unit).UnitType != UnitTypes.Worker)
                    achiFailed = 1;
            }
            else if (from is Building)
                achiFailed = 1;
        }

        if(UnitType == UnitTypes.Wraith)
        {
            achiFailed = 1;
        }

        Unit fromUnit = from is Unit ? from as Unit : null;

        float trueDamage = 0f;

        if (fromUnit != null)
        {
            // Example: dodgeChance 15 means a 15 percent chance that the hit is ignored
            // completely, with no effects, blood or sound.
            if (Random.Range(0f, 100f) < dodgeChance)
                return;

            if (Random.Range(0f, 100f) < fromUnit.poisonChance)
            {
                // Poison is applied as a separate UnitEffect prefab lasting 4 seconds, with a
                // tenth of the attacker's Damage passed as its amount.
                GameObject unitEffect = Instantiate(Resources.Load("Prefabs/UnitEffect")) as GameObject;
                unitEffect.GetComponent<UnitEffects>().Initialize(EffectType.poison, 4f, (fromUnit.Damage / 10f), fromUnit, this);
            }

            if (Random.Range(0f,100f) < fromUnit.maimChance)
            {
                bool maim = false;
                // An existing maim is refreshed to full duration rather than stacked. Only when
                // none is found is a new 6-second maim created.
                foreach(UnitEffects f in effects)
                {
                    if(f.effectType == EffectType.maim)
                    {
                        f.durationRemaining = f.durationMax;
                        maim = true;
                        break;
                    }
                }
                if(maim == false)
                {
                    GameObject unitEffect = Instantiate(Resources.Load("Prefabs/UnitEffect")) as GameObject;
                    unitEffect.GetComponent<UnitEffects>().Initialize(EffectType.maim, 6f, 0, fromUnit, this);
                }
            }

            // Example: blockAmount 4 on a hit of 3 ends the hit entirely. On a hit of 10, it
            // leaves 6 before enrage and defense are applied.
            if (Random.Range(0f, 100f) < 35 && blockAmount > 0)
            {
                originalAmount -= blockAmount;
                if (originalAmount <= 0)
                    return;
            }

            if (Enraged)
                originalAmount *= (1f + EnrageDamageMultiplier);
            if (fromUnit.Enraged)
                originalAmount *= (1f + EnrageDamageMultiplier);
            // Defense is all-or-nothing: if it exceeds the attacker's pierce, all of it is
            // subtracted, otherwise none. Hits from non-units always subtract it.
            trueDamage = defense - fromUnit.armorPierce > 0 ? originalAmount - defense : originalAmount;
        }
        else
            trueDamage = originalAmount - defense;

        // Retreating units take 80 percent of trueDamage, but never less than 30 percent of the
        // incoming amount. Example: trueDamage 7 on 10 gives 5.6.
        if (retreating)
        {
            if (trueDamage * 0.8f > (originalAmount * 0.3f))
            {
                Life -= trueDamage * 0.8f;
            }
            else
            {
                Life -= originalAmount * 0.3f;
            }
        }
        else
            if(trueDamage > (originalAmount * 0.3f))
        {
            Life -= trueDamage;
        }
        else
        {
            Life -= originalAmount * 0.3f;
        }

        // Thorns are taken straight off the attacker's Life. They do not go through the attacker's
        // TakeDamage, so they get no defense and no death sound here.
        if (fromUnit != null && thornsAmount > 0)
        {
            fromUnit.Life -= thornsAmount;
        }

        // Life leech in this thing
        if (fromUnit != null && fromUnit.lifeLeech > 0)
        {
            float damageDone = 0f;

            if (trueDamage > (originalAmount * 0.3f))
                damageDone = trueDamage;
            else
                damageDone = originalAmount * 0.3f;

            fromUnit.Life += damageDone * (fromUnit.lifeLeech / 100f);

            if (fromUnit.Life > fromUnit.maxLife)
                fromUnit.Life = fromUnit.maxLife;
        }

        // Undying is checked after all damage is applied, so even an overkill hit leaves exactly 1
        // Life.
        if (Undying)
        {
            if (Life < 1)
            {
                Life = 1f;
            }
        }

        // A Hunter with its skill active adds or refreshes an armorAcid stack. Each repeat hit
        // resets the duration, adds a stack and reduces armour again.
        if (from is Unit && (from as Unit).UnitType == UnitTypes.Hunter && (from as Unit).gameObject.GetComponent<UnitSkills>().skillActive)
        {
            bool resetTime = false;
            foreach (UnitEffects f in effects)
            {
                if (f.effectType == EffectType.armorAcid)
                {
                    f.durationRemaining = f.durationMax;
                    f.stacks += 1;
                    f.ReduceArmor();
                    resetTime = true;
                    break;
                }
            }
            if (resetTime == false)
            {
                GameObject unitEffect = Instantiate(Resources.Load("Prefabs/UnitEffect")) as GameObject;
                unitEffect.GetComponent<UnitEffects>().Initialize(EffectType.armorAcid, 4f, 0.2f, (from as Unit), this);
            }
        }

        if (unit)
        {
            InBattleWithUnitGroup = (from as Unit).Group;
        }

        // Only non-neutral enemies open the five-second InBattle window that blocks regeneration
        // and slows hive healing.
        if (InBattleWithUnitGroup != null && InBattleWithUnitGroup.neutral == false)
        {
            InBattleEndTime = Time.fixedTime + 5.0f;
        }

        // Retaliation happens only for units that perceive and can attack. It needs an empty
        // queue, a single target-checking move, or a neutral unit.
        if (PerceptionDistance != 0)
        {
            if (CanDoTask(UnitTasks.Attack) || CanDoTask(UnitTasks.RangedAttack))
            {
                if (!HasTasks() || (from != null && from.transform != null
                    && (taskList.Count == 1 && taskList[0] is MoveTask && (taskList[0] as MoveTask).checkForTargets)) 
                    || (from != null && from.transform != null && neutral == true))
                {
                    //Checking for new targets
                    var dist = Vector3.Distance(from.transform.position, transform.position);
                    bool ignoreNestlings = false;
                    if (from is Unit)
                        ignoreNestlings = ((from as Unit).UnitType == UnitTypes.Behemoth);
                    // The search radius grows to reach the attacker. Example: perception 12 with
                    // an attacker 20 away gives a radius of 22, so snipers are not ignored.
                    var target = GetViableTarget(Mathf.Max(PerceptionDistance, dist + 2), ignoreNestlings);
                    // If the group is not already attacking and no attack-move is running, the
                    // whole group is ordered to attack. Otherwise only this unit gets a task,
                    // unless it already has an AttackTask.
                    if (target != null && Group.currentGroupTask != GroupTasks.Attack && attackMoveOn == false)
                        Group.AddAttackTask(target.transform, true);
                    else if ((CurrentTask is AttackTask) == false && target != null)
                    {
                        Vector3 returnPos = Vector3.zero;
                        // When a move is being interrupted, its destination becomes the attack
                        // task's returnPosition, so the unit can resume the move afterward.
                        if ((taskList.Count == 1 && taskList[0] is MoveTask) || (attackMoveOn == true && taskList.Count == 1))
                        {
                            returnPos = (taskList[0] as MoveTask).Position;
                            attackMovePos = (taskList[0] as MoveTask).Position;
                        }


                        if (CanDoTask(UnitTasks.RangedAttack))
                        {
                            RangedAttackTask rangedTask = new RangedAttackTask(this, target.transform, true);
                            AddTask(rangedTask, true);
                            if (returnPos != Vector3.zero)
                            {
                                rangedTask.returnPosition = returnPos;
                            }
                        }
                        else if (CanDoTask(UnitTasks.Attack))
                        {
                            // Tentacles attack in place with StationaryAttackTask and get no
                            // return position.
                            if (UnitType == UnitTypes.Tentacle)
                                AddTask(new StationaryAttackTask(this, target.transform), true);
                            else
                            {
                                MeleeAttackTask meleeTask = new MeleeAttackTask(this, target.transform, true);
                                AddTask(meleeTask, true);
                                if (returnPos != Vector3.zero)
                                {
                                    meleeTask.returnPosition = returnPos;
                                }
                            }
                        }
                        else
                        {
                            if (!Frozen)
                            {
                                Vector3 fleeing = new Vector3(Random.Range(-PerceptionDistance, PerceptionDistance), transform.position.y,
                                                      Random.Range(-PerceptionDistance, PerceptionDistance));
                                AddTask(new MoveTask(this, fleeing));
                                Debug.Log("Juokse metsä juokse!");
                            }
                        }
                    }
                }
            }
        }

        // The blood or bone effect spawns at RangedHitPosition when one is set, and otherwise at
        // the unit's own position.
        Vector3 hitPos = RangedHitPosition != null ? RangedHitPosition.position : ProjectileDefaultPosition.position;

        if (Bone)
        {
            bonedustSpatter = Instantiate(UnitSelection.Instance.bonedustSpatter, hitPos, UnitSelection.Instance.bonedustSpatter.rotation);
            bonedustSpatter.transform.position = transform.position;
            Destroy(bonedustSpatter.gameObject, 1.2f);
        }
        else if(!noBlood)
        {
            bloodSpatter = Instantiate(UnitSelection.Instance.bloodSpatter, hitPos, UnitSelection.Instance.bloodSpatter.rotation);
            bloodSpatter.transform.position = transform.position;
            if (RangedHitPosition != null)
            {
                bloodSpatter.transform.position = RangedHitPosition.position;
            }
            Destroy(bloodSpatter.gameObject, 1.2f);
        }

        // The hurt sound plays only outside cutscenes (or when cutscene muting is off), when the
        // source is idle and the unit is not hidden by fog. A shared AudioDatabase timer limits
        // how often it plays. Infestor uses a fixed list index instead of its UnitType value.
        if(!GameData.CutSceneIsPlaying() || !AudioDatabase.Instance.muteUnitsOnCutscenes)
        if (GetComponent<AudioSource>() != null && !GetComponent<AudioSource>().isPlaying && !fogOfWardisabled) {
            if (AudioDatabase.Instance.takeDmgTimer < Time.time) { 
                AudioSource audio = GetComponent<AudioSource>();
                if (UnitType == UnitTypes.Infestor)
                    AudioDatabase.Instance.PlayAudio(ref audio, ADBaseListType.Unit, (int)ADUnitListType.TakeDmg, 38, 1f, ADAudioPlayType.Random, 0, false);
                else
                    AudioDatabase.Instance.PlayAudio(ref audio, ADBaseListType.Unit, (int)ADUnitListType.TakeDmg, (int)UnitType, 1f, ADAudioPlayType.Random, 0, false);
                AudioDatabase.Instance.takeDamageCount++;
            }
        }
    }

    /// <summary>
    /// Called once per second through InvokeRepeating from Start. Near the owner's closest hive, it
    /// first refills the group: each free slot costs 5 food and spawns at the hive. It then heals a
    /// tenth of maxLife, or a fiftieth in battle. Example: maxLife 50 gives 5 per second, or 1 per
    /// second while fighting.
    /// </summary>
    public void HealThisUnit()
    {
        if (unHealable)
            return;

        HealHive = GameData.players[Player].GetClosestBuilding(BuildingTypes.Hive, Position, BuildingLocationMarker.Center, true);   //Get the closest hive for healing

        // Having no hive, or having a ChiefHut as the closest one, disables hive healing and
        // refilling for this tick.
        if (HealHive == null || HealHive.BuildingName == BuildingNames.ChiefHut)
            return;

        if ((Vector3.Distance(transform.position, HealHive.transform.position) < HealHive.healDistance)  //Check if unit is close enough to the hive
            && Life > 0)
        {
            // Preloaded groups never refill. A refill happens once per tick, only while food is at
            // least 5.
            if (_group.UnitCount < _group.groupCapacity && GameData.players[Player].food >= 5 && !_group.isPreloadedGroup)   //check for open spots for new units 
            {
                Unit unit = _group.InstantiateUnit(_group.UnitCount, HealHive.spawningPoint.position);
                GameData.players[Player].RemoveFood(5); //Cost 5 for new unit
                
                if(SteamManager.Initialized && SteamStatsAndAchievements.instance != null) {
                    SteamStatsAndAchievements.instance.AddHiveRess();
                }

                // A newly spawned unit joins the selection if its group is selected, so the
                // selection stays whole.
                if (_group.Selected)
                    unit.Select();				
            }
            if (Life < maxLife)     //Give some health if group is full OR there isnt enough food to spawn worker
            {
                if (!InBattle)
                    Life += (maxLife / 10);
                else
                    Life += (maxLife / 50);
                if (Life > maxLife) Life = maxLife;

                if (hasHealingParticles)
                {
                    foreach (var particle in healingParticles)
                    {
                        particle.Play();
                    }
                }
            }
            else
            {
                foreach (var particle in healingParticles)
                {
                    particle.Stop();
                }
            }
        }
        else
        {
            foreach (var particle in healingParticles)
            {
                particle.Stop();
            }
        }
    }

    /// <summary>
    /// A medic heal, called with the healer's amount and range. It adds whichever is larger,
    /// healAmounts or a tenth of maxLife, and credits the healer's amountHealed. Example: maxLife
    /// 40 and Life 30 with healAmounts 6 gives 6 healed. At Life 38, adding 4 would overshoot, so
    /// Life is set to 40 and the healer is credited 4 − 2 = 2.
    /// </summary>
    public void UnitHealer(float healAmounts, float healingDistance, Unit healer)
    {
        if (unHealable)
            return;

        // healtime is set before the range check, so Update's three-second particle timeout
        // restarts even when the target is out of range.
        healtime = healer.HealingSpeed + Time.fixedTime;
        if (Vector3.Distance(Position, healer.Position) < healingDistance)
        {
            if (Life < maxLife)
            {
                if (maxLife >= (Life + (maxLife / 10)))
                {
                    if ((maxLife / 10) < healAmounts)
                    {
                        Life += healAmounts;
                        healer.amountHealed += healAmounts;
                    }
                    else
                    {
                        Life += (maxLife / 10);
                        healer.amountHealed += (maxLife / 10);
                    }

                    if (hasHealingParticles)
                    {
                        foreach (var particle in healingParticles)
                        {
                            particle.Play();
                        }
                    }

                    healtime = healer.HealingSpeed + Time.fixedTime;
                    medicHealing = true;
                }
                else
                {
                    healer.amountHealed += (maxLife / 10) - (((Life + (maxLife / 10)) - maxLife));
                    Life = maxLife;
                    foreach (var particle in healingParticles)
                    {
                        particle.Stop();
                    }
                    medicHealing = false;
                }
            }
            else
            {
                foreach (var particle in healingParticles)
                {
                    particle.Stop();
                }
                medicHealing = false;
            }
        }
    }

    /// <summary>
    /// Sends a selected unit's whole group toward HealHive when it is farther than healDistance − 5
    /// from the spawn point. Each member moves faster, stops perceiving and is marked retreating.
    /// HealHive is only set by HealThisUnit, so this does nothing until that has run. FixedUpdate
    /// ends the retreat.
    /// </summary>
    public void BackToHive()
    {
        if (Selected && HealHive != null && !retreating)
        {
            if (Vector3.Distance(Position, HealHive.spawningPoint.transform.position) > HealHive.healDistance - 5)
            {
                Group.AddMoveTask(HealHive.transform.position + new Vector3(3, 3, 3));

                foreach (Unit f in Group.Units)
                {
                    f.retreating = true;
                    // Every member gets 1.4 times this unit's Speed, not its own, so the group
                    // moves together.
                    f.Speed = 1.4f * Speed;
                    f.PerceptionDistance = 0;
                }
            }
        }
    }

    /// <summary>
    /// Selecting any unit selects its whole group.
    /// </summary>
    public override void Select()
    {
        if (!Selected)
        {
            OnSelected();
            if (Group != null)
            {
                Group.Select();
            }
        }
    }

    /// <summary>
    /// Appends a task. It replaces the queue (ending every old task first) unless removeOldTasks is
    /// false or shift is held, in which case the order queues behind the existing ones.
    /// </summary>
    public void AddTask(UnitTask task, bool removeOldTasks = true)
    {
        if (removeOldTasks && !Controls.shiftkey)
        {
            for(int i = 0; i < taskList.Count; i++)
            {
                taskList[i].End();
            }

            taskList.Clear();
        }

        taskList.Add(task);
    }

    /// <summary>
    /// Ends every queued task before dropping it, so task cleanup runs even for tasks that never
    /// started.
    /// </summary>
    public void ClearTasks()
    {
        for(int i = 0; i < taskList.Count; i++)
        {
            taskList[i].End();
        }
        taskList.Clear();
    }

    /// <summary>
    /// The task FixedUpdate will run next, or null when the queue is empty.
    /// </summary>
    public UnitTask CurrentTask
    {
        get
        {
            if (taskList.Count <= 0)
                return null;
            else
                return taskList[0];
        }
    }

    /// <summary>
    /// All requested bits must be set: CanDoTask(Attack | RangedAttack) is false for a melee-only
    /// unit.
    /// </summary>
    public bool CanDoTask(UnitTasks task)
    {
        return (tasks & task) == task;
    }

    public bool HasTasks()
    {
        return taskList.Count > 0;
    }

    public UnitTasks GetAllTasks()
    {
        return tasks;
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers can change the queue directly.
    /// </summary>
    public List<UnitTask> GetAllCurrentTasks()
    {
        return taskList;
    }

    /// <summary>
    /// Only selected units owned by player 0 are affected. Setting Life to 0 lets the next
    /// CheckStatus run the normal death sequence.
    /// </summary>
    public void DeleteUnit()
    {
        if (Player == 0)
        {
            if (Selected)
            {
                Life = 0;
                Debug.Log("Killing in the name of.." + UnitType);
            }
        }

    }

    /// <summary>
    /// Captures baselines before anything changes them: perception and speed copies, body transform
    /// state, default hit and projectile positions. It then calls Initialize and records the
    /// default stats. It also syncs Insectoid units with the current global attack and defense
    /// upgrade levels. caughtUp stops that sync from being applied twice.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        if (SceneManager.GetActiveScene().name == "CanvasMainMenu" || SceneManager.GetActiveScene().name == "CanvasBuyNow")
        {
            raycastDelay = 0.02f;
        }

        saveable = true;
        PerceptionCopy = PerceptionDistance;
        SpeedCopy = Speed;

        // Units without a custom collider get a capsule radius of half UnitSize. For example,
        // UnitSize 1 gives radius 0.5.
        if (GetComponent<Collider>() is CapsuleCollider && !customCollider)
        {
            (GetComponent<Collider>() as CapsuleCollider).radius = UnitSize / 2f;
        }

        taskList = new List<UnitTask>();
        Body = transform;
        Position = Body.position;
        Angle = Body.eulerAngles.y;
        Rotation = Body.eulerAngles;
        animationHandler = GetComponent<AnimationHandler>();

        if (ProjectileDefaultPosition == null)
            ProjectileDefaultPosition = transform;
        if (RangedHitPosition == null)
            RangedHitPosition = transform;

        Initialize();

        if (Life > maxLife)
            maxLife = Life;

        // The defaults are recorded after the maxLife adjustment, so defaultLife always covers the
        // starting Life.
        defaultLife = maxLife;
        defaultDamage = Damage;
        defaultDefense = defense;
        defaultPierce = armorPierce;

        // Legionnaire and Hunter are excluded from the upgrade sync, and Medics receive only the
        // defense part.
        if (UpgradeButtons.Instance != null && faction == Faction.Insectoid && UnitType != UnitTypes.Legionnaire
            && UnitType != UnitTypes.Hunter && !caughtUp)
        {
            if (UnitType != UnitTypes.Medic)
                Damage += UpgradeButtons.Instance.currentAttackLvl;
            defense += UpgradeButtons.Instance.currentDefenseLvl;
            caughtUp = true;
        }

        pathfindingAgent = GetComponent<AStarPathfinding>();

        if (UnitType == UnitTypes.Behemoth)
            this.BehemothStatus = GetComponent<BehemothStatus>();
    }

    /// <summary>
    /// Runs after every Awake. It assigns neutral or unowned units to the last player slot, builds
    /// the healing effect, starts the repeating hive heal, and creates a one-unit group if none
    /// exists. It then registers the unit with UnitSelection and its player, and starts the
    /// coroutines. AddDifficulty runs here for non-player-0 units, so difficulty scaling comes
    /// after the defaults recorded in Awake.
    /// </summary>
    public override void Start()
    {
        base.Start();

        if (Player == -1 || neutral)
            Player = GameData.players.Count - 1;

        // The healing effect is a separate object that Update moves to Position on each frame.
        // hasHealingParticles records whether it exists.
        if (UnitSelection.Instance.healingEffect != null)
        {
            Healing = Instantiate(UnitSelection.Instance.healingEffect, Position, UnitSelection.Instance.healingEffect.rotation);
            healingParticles = Healing.GetComponentsInChildren<ParticleSystem>();
            hasHealingParticles = true;
            foreach (var particle in healingParticles)
            {
                particle.Stop();
            }
        }
        else
            hasHealingParticles = false;

        InvokeRepeating("HealThisUnit", 1f, 1f);

        if (_group == null)
        {
            UnitGroup newGroup = new GameObject { name = "group" }.AddComponent<UnitGroup>();
            newGroup.Player = Player;
            newGroup.AddUnit(this);
            newGroup.targetCircleWanted = false;
            newGroup.neutral = neutral;
            newGroup.UnitGroupType = (UnitGroupTypes)UnitType;
            if (dontCountForPopulation)
                newGroup.dontDecreasePopulation = true;
        }

        UnitSelection.Units.Add(this);
        GameData.players[Player].AddUnit(this, UnitCountIncreaseReason.Created);
        StartCoroutine("Regenerate");

        // On difficulty 3, food-bearing units hold half as much. Integer division turns 5 into 2.
        if (PermanentInfo.instance != null && PermanentInfo.instance.difficulty == 3 && FoodAmount > 0)
            FoodAmount /= 2;

        if (agressive)
        {
            StartCoroutine(CheckForTarget());
            beingAggressive = true;
        }

        if (CanDoTask(UnitTasks.Heal))
            StartCoroutine(CheckForHealing());

        if (Player != 0 && PermanentInfo.instance != null)
            AddDifficulty();

        if (Player != 0)
            StartCoroutine(CheckForFogOfWar());
    }

    /// <summary>
    /// An override point for subclasses. Awake calls it before recording the default stats.
    /// </summary>
    public virtual void Initialize()
    {
        Selected = false;
    }

    /// <summary>
    /// Per-frame bookkeeping: achievement checks, restarting the target scan, moving the healing
    /// effect, the delete key, aura buffs, timers for poison, taunt and bonus defense, the medic
    /// particle timeout, and on-screen detection for player 0.
    /// </summary>
    public void Update()
    {
        if (SteamManager.Initialized)
        {
            if (SteamStatsAndAchievements.instance != null)
            {
                if (!achiChecked)
                {
                    if (amountHealed > 1000.0f)
                    {
                        SteamStatsAndAchievements.instance.MedicHealDone();
                        achiChecked = true;
                    }
                    if (amountSpawned > 4.0f)
                    {
                        SteamStatsAndAchievements.instance.QueenDone();
                        achiChecked = true;
                    }
                    if (hasMined && hasFished && hasGatheredMeat && hasBuilt && hasOpenedChest)
                    {
                        SteamStatsAndAchievements.instance.WorkerDone();
                        achiChecked = true;
                    }
                }
            }
        }

        if (agressive)
        {
            if (!beingAggressive)
            {
                StartCoroutine(CheckForTarget());
                beingAggressive = true;
            }
        }

        if (Healing != null)
            Healing.position = Position;

        if (Controls.deleteKey)
        {
            DeleteUnit();
        }

        // The aura buff is +1 defense, plus +1 damage for non-Medics, applied once on entry and
        // removed once on exit. buffedByAura prevents it from stacking across frames.
        if (inAura && !buffedByAura)
        {
            if (UnitType != UnitTypes.Medic)
            {
                Damage += 1;
                defaultDamage += 1;
            }
            defense += 1;
            defaultDefense += 1;
            buffedByAura = true;
        }
        else if (!inAura && buffedByAura)
        {
            if (UnitType != UnitTypes.Medic)
            {
                Damage -= 1;
                defaultDamage -= 1;
            }
            defense -= 1;
            defaultDefense -= 1;
            buffedByAura = false;
        }
        // Every aura the unit stands in marks it again before its next read.
        inAura = false;

        if (poisonedTimeLeft > 0 && isPoisoned)
        {
            poisonedTimeLeft -= 1 * Time.deltaTime;
        }

        if (tauntedTime > Time.time)
        {
            taunted = true;
        }
        else if (taunted)
        {
            taunted = false;
        }

        // When the bonus expires, it is removed from both the live and the default defense,
        // keeping the two in step.
        if (bonusTime < Time.time)
        {
            if (bonusDefense != 0)
            {
                defaultDefense -= bonusDefense;
                defense -= bonusDefense;
                bonusDefense = 0;
            }
        }

        if ((healtime + 3.0f) < Time.fixedTime && medicHealing)
        {
            foreach (var particle in healingParticles)
            {
                particle.Stop();
            }
        }

        if (Player == 0)
        {
            // A unit counts as on screen when it is in front of the main camera and strictly
            // inside the 0–1 viewport range.
            Vector3 viewPoint = Camera.main.WorldToViewportPoint(transform.position);
            onScreen = (viewPoint.z > 0 && viewPoint.x > 0 && viewPoint.x < 1 && viewPoint.y > 0 && viewPoint.y < 1);
        }
    }

    /// <summary>
    /// The corpse stays for the given delay, then sinks at 0.15 units per second for 60 seconds (9
    /// units in total) and is destroyed. disappearing makes FixedUpdate skip the unit from the
    /// start.
    /// </summary>
    private IEnumerator Disappear(float time)
    {
        disappearing = true;

        if (GetComponent<HoverEffect>())
            GetComponent<HoverEffect>().enabled = false;

        yield return new WaitForSeconds(time);

        float endTime = Time.time + 60f;
        while (Time.time < endTime)
        {
            Body.transform.position += Vector3.down * Time.deltaTime * 0.15f;
            Position = Body.transform.position;
            yield return null;
        }
       
        Destroy(gameObject);
    }

    /// <summary>
    /// The physics step. It does nothing for dead, super-frozen or disappearing units. Otherwise it
    /// handles stop and retreat, snaps to the ground, ticks burning, restores any loaded gather
    /// order, then runs or removes the first task and picks the idle animation. Subclasses override
    /// it and need to keep this order.
    /// </summary>
    public virtual void FixedUpdate()
    {
        if (!CheckStatus() || SuperFrozen || disappearing)
            return;

        if (Controls.stopKey)
        {
            Stop();
        }

        // Once within healDistance − 5 of the hive, the whole group drops retreat mode, gets its
        // stored speed and perception back, and holds.
        if (retreating == true && Vector3.Distance(transform.position, HealHive.transform.position) < HealHive.healDistance - 5)
        {
            foreach (var f in Group.Units)
            {
                f.retreating = false;
                f.Selectable = true;
                f.Speed = SpeedCopy;
                f.PerceptionDistance = PerceptionCopy;
                f.Hold();
            }
        }

        Position = Body.position;

        // Rolling nestlings skip ground snapping. All other units use the same probe.
        if (UnitType != UnitTypes.Nestling)
        {
            RaycastHit raycastInfo;
            Vector3 rayStart = Position + rayOffset;

            if (groundCheckTimer + raycastDelay < Time.time)
            {
                groundCheckTimer = Time.time;

                // The probe looks only at the Floor layer, up to 5 units below the start point,
                // which is 3 units past Position. On a miss, the land height of the unit's
                // pathfinding node is used.
                if (!Physics.Raycast(rayStart, Position - rayStart, out raycastInfo, 5, 1 << LayerMask.NameToLayer("Floor")))
                    raycastInfo.point = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(Body.position)].landPosition; //if this fails, place under a terrain

                // Example: with a fixedDeltaTime of 0.02, the lerp factor is 0.48, so each probe
                // closes about half the gap to the ground.
                Position.y = Mathf.Lerp(Position.y, raycastInfo.point.y, Time.fixedDeltaTime * 24.0f);
            }
            Body.position = Position;
        } else if (!(gameObject.GetComponent<NestlingStatus>().rolling))
        {
            RaycastHit raycastInfo;
            Vector3 rayStart = Position + rayOffset;

            if (groundCheckTimer + raycastDelay < Time.time)
            {
                groundCheckTimer = Time.time;

                if(!Physics.Raycast(rayStart, Position - rayStart, out raycastInfo, 5, 1 << LayerMask.NameToLayer("Floor")))
                    raycastInfo.point = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(Body.position)].landPosition; //if this fails, place under a terrain

                Position.y = Mathf.Lerp(Position.y, raycastInfo.point.y, Time.fixedDeltaTime * 24.0f);
            }
            Body.position = Position;
        }

        if (BurnCondition && waitingBurn == false)
        {
            StartCoroutine(Burning(1f));
        }

        // Picks the nearest spot within 5 units of the saved position that still has resources.
        // Food spots are skipped while their linked unit is alive. The food loop reuses the
        // mineral loop's best distance, so a food spot wins only if it is strictly closer.
        if (taskList.Count == 0 && loadedResourceGatherTask != Vector3.zero)
        {
            bool fromMineral = true;
            int indexOfClosest = -1;
            float shortestDistance = float.PositiveInfinity;
            float distance = 0f;
            for(int i = 0; i < GameData.Instance.mineralSpots.Count; i++)
            {
                Transform t = GameData.Instance.mineralSpots[i];

                distance = Vector3.Distance(t.position, loadedResourceGatherTask);
                if(distance < shortestDistance && distance < 5f)
                {
                    TargetDetails details = t.GetComponent<TargetDetails>();

                    if(details != null && details.resourceAmount > 0)
                    {
                        fromMineral = true;
                        indexOfClosest = i;
                        shortestDistance = distance;
                    }
                }
            }
            for(int i = 0; i < GameData.Instance.foodSpots.Count; i++)
            {
                Transform t = GameData.Instance.foodSpots[i];

                distance = Vector3.Distance(t.position, loadedResourceGatherTask);
                if(distance < shortestDistance && distance < 5f)
                {
                    TargetDetails details = t.GetComponent<TargetDetails>();

                    if(details != null && details.resourceAmount > 0)
                    {
                        if(!(details.unit != null && details.unit.Life > 0))
                        {
                            fromMineral = false;
                            indexOfClosest = i;
                            shortestDistance = distance;
                        }
                    }
                }
            }

            if(indexOfClosest > -1)
            {
                if(fromMineral)
                {
                    Group.AddGatherMinerals(GameData.Instance.mineralSpots[indexOfClosest], UnitSelection.Instance.pileOfMinerals);
                }
                else
                {
                    Transform t = GameData.Instance.foodSpots[indexOfClosest];
                    // Food spots whose task is GatherMeat become meat orders. Any other food spot
                    // becomes a fishing order.
                    if(t.GetComponent<TargetDetails>().task == UnitTasks.GatherMeat)
                       Group.AddGatherMeatTask(t, UnitSelection.Instance.pileOfMeat);
                    else
                        Group.AddFishTask(t, UnitSelection.Instance.pileOfFish);
                }
            }

            loadedResourceGatherTask = Vector3.zero;
        }

        UnitTask currentTask = null;

        // Only the head task runs. An ended task is removed on the following step, so the next
        // task starts one physics step later.
        if (taskList != null && taskList.Count > 0)
        {
            currentTask = taskList[0];
            if (!currentTask.ended)
            {

                currentTask.Run();
            }
            else if (currentTask.ended)
            {
                taskList.RemoveAt(0);
            }
        }

        if (AllowAnimationOverride && forcedAnimation != AnimationTypes.Idle && forcedAnimation != AnimationTypes.None)
        {
            animationHandler.PlayAnimation(forcedAnimation,
            AnimationStates.LoopRandom);
        }

        // The idle animation plays only when no override is active, the unit is not a building and
        // the queue is empty. CheckStatus is called again here, which also refreshes the health
        // bar.
        if (!AllowAnimationOverride && !building && taskList.Count == 0 && CheckStatus())
        {
            if (offsetIdle)
                animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.LoopRandom, true);
            else
                animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.LoopRandom);
            bool firstIdleFrame = offsetIdle;
            offsetIdle = false;

            if (firstIdleFrame && GetComponent<AudioSource>() != null && unitIdle.Count > 0 && unitIdle[0] != null)
            {
                GetComponent<AudioSource>().PlayOneShot(unitIdle[0], 1f);
            }
        }
        else
            offsetIdle = true;
    }



    /// <summary>
    /// Deals tickDamage × poisonStacks after each of tickAmount waits. Example: 4 ticks of 1 second
    /// each give poisonedTime 4, which Update counts down. When the poison ends, the stacks go back
    /// to 1.
    /// </summary>
    public IEnumerator Poisoned(float tickAmount, float tickTime, float tickDamage)
    {
        poisonedTime = tickAmount * tickTime;
        poisonedTimeLeft = poisonedTime;
        isPoisoned = true;
        for (int i = 0; i < tickAmount; i++)
        {
            yield return new WaitForSeconds(tickTime);
            Life -= tickDamage * poisonStacks;
        }
        isPoisoned = false;
        poisonedTime = 0;
        poisonedTimeLeft = 0;
        poisonStacks = 1;

    }

    /// <summary>
    /// One burn tick: waits the delay, then subtracts BurnDmgPerSec. FixedUpdate starts the next
    /// tick as soon as waitingBurn clears, so a burning unit takes about BurnDmgPerSec each second.
    /// </summary>
    private IEnumerator Burning(float delay)
    {
        waitingBurn = true;
        yield return new WaitForSeconds(delay);

        Life -= BurnDmgPerSec;
        waitingBurn = false;
    }



    /// <summary>
    /// Every 0.35 seconds, while the unit is alive, grouped, unfrozen and not busy, it first pulls
    /// the group into fights that its mates are in. It then orders an attack on the nearest enemy
    /// unit's group. If no unit is found, it attacks the nearest enemy building directly, with a
    /// return position taken from an interrupted move.
    /// </summary>
    public IEnumerator CheckForTarget()
    {
        while (true)
        {
            if (Group != null && Life > 0 && !Frozen)
            {
                if (taskList.Count == 0 ||
                    (taskList.Count == 1 && taskList[0] is MoveTask && (taskList[0] as MoveTask).checkForTargets)
                    || (taskList.Count == 1 && taskList[0] is WaypointTask))
                {
                    Vector3 returnPos = Vector3.zero;
                    if ((taskList.Count == 1 && (taskList[0] is WaypointTask) == false) || (attackMoveOn == true && taskList.Count == 1))
                    {
                        returnPos = (taskList[0] as MoveTask).Position;
                        attackMovePos = (taskList[0] as MoveTask).Position;
                    }


                    //Checking for new targets
                    for (int i = 0; i < Group.UnitCount; i++)
                    {
                        Unit unit = Group.Units[i];

                        if (unit == this)
                        {
                            continue;
                        }

                        if (unit.InBattle)
                        {
                            if (unit.InBattleWith != null)
                            {
                                Group.AddAttackTaskIfPossible(unit.InBattleWith);
                            }
                        }
                    }

                    Unit target = GetViableTarget(PerceptionDistance);

                    if (target != null)
                    {
                        Group.AddAttackTaskIfPossible(target.Group);    //closest target
                    }
                    else
                    {
                        Building target2 = GetViableTargetBuilding(PerceptionDistance);
                        if (target2 != null)
                        {
                            BuildingAttackTask buildingTask = new BuildingAttackTask(this, target2.transform);
                            AddTask(buildingTask, true);
                            if (returnPos != Vector3.zero)
                            {
                                buildingTask.returnPosition = returnPos;
                            }
                        }
                    }
                }
            }

            yield return new WaitForSeconds(0.35f);
        }
    }

    /// <summary>
    /// Called per unit with a chosen enemy group. An idle or target-checking unit attacks that
    /// group's closest living member, ranged first, then melee, or stationary for tentacles. An
    /// interrupted move becomes the return position.
    /// </summary>
    public void AddAttackTaskIfIdleOrChecking(UnitGroup enemyGroup)
    {
        if (Life > 0)
        {
            if (Frozen) return;

            if (taskList.Count == 0 ||
                    (taskList.Count == 1 && taskList[0] is MoveTask && (taskList[0] as MoveTask).checkForTargets)
                    || (taskList.Count == 1 && taskList[0] is WaypointTask))
            {
                Vector3 returnPos = Vector3.zero;
                if ((taskList.Count == 1 && (taskList[0] is WaypointTask) == false) || (attackMoveOn == true && taskList.Count == 1))
                {
                    returnPos = (taskList[0] as MoveTask).Position;
                    attackMovePos = (taskList[0] as MoveTask).Position;
                }

                Unit target = enemyGroup.GetAliveUnitClosestTo(Body.position);

                if (target != null)
                {
                    if (CanDoTask(UnitTasks.RangedAttack))
                    {
                        RangedAttackTask rangedTask = new RangedAttackTask(this, target.transform, true);
                        AddTask(rangedTask, true);
                        if (returnPos != Vector3.zero)
                        {
                            rangedTask.returnPosition = returnPos;
                        }
                    }
                    else if (CanDoTask(UnitTasks.Attack))
                    {
                        if (UnitType == UnitTypes.Tentacle)
                            AddTask(new StationaryAttackTask(this, target.transform), true);
                        else
                        {
                            MeleeAttackTask meleeTask = new MeleeAttackTask(this, target.transform, true);
                            AddTask(meleeTask, true);
                            if (returnPos != Vector3.zero)
                            {
                                meleeTask.returnPosition = returnPos;
                            }
                        }
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// The nearest living, non-neutral, killable unit strictly within maxDistance that belongs to a
    /// player of another faction. If `enemy` is set, the loop exits on the first player and null is
    /// returned.
    /// </summary>
    private Unit GetViableTarget(float maxDistance, bool ignoreNestlings = false)
    {
        float shortestDistance = float.MaxValue;
        Unit bestTarget = null;

        for (int i = 0; i < GameData.players.Count; i++)
        {
            PlayerClass player = GameData.players[i];

            if (enemy != null) //If this unit attacking something break
            {
                break;
            }

            if (player.faction != faction)
            {
                List<Unit> units = GameData.players[player.index].GetUnits();

                for (int j = 0; j < units.Count; j++)
                {
                    Unit unit = units[j];

                    // Used when a Behemoth hit this unit, so retaliation goes to something other
                    // than nestlings.
                    if (ignoreNestlings && unit.UnitType == UnitTypes.Nestling)
                        continue;

                    if (unit == null)
                    {
                        continue;
                    }

                    if (unit == this)
                    {
                        continue;
                    }

                    if (unit.faction == faction)
                    {
                        continue;
                    }

                    float dist = Vector3.Distance(unit.transform.position, Position);

                    if (unit.Life > 0 && !unit.neutral && unit.killable)
                    {
                        if (dist < maxDistance)
                        {
                            if (dist < shortestDistance)
                            {
                                shortestDistance = dist;
                                bestTarget = unit;
                            }
                        }
                    }
                }
            }
        }
        return bestTarget;
    }

    /// <summary>
    /// The nearest enemy building within range that is under construction or fully built. Sorting
    /// by Life first means that when two buildings are equally far, the healthier one is kept.
    /// </summary>
    private Building GetViableTargetBuilding(float maxDistance)
    {
        float shortestDistance = float.MaxValue;
        Building bestTarget = null;

        for (int i = 0; i < GameData.players.Count; i++)
        {
            PlayerClass player = GameData.players[i];

            if (enemy != null) //If this unit attacking something break
            {
                break;
            }

            if (player.faction != faction)
            {
                List<Building> buildings = GameData.players[player.index].GetBuildings();
                buildings = buildings.OrderByDescending(x => x.Life).ToList();

                for (int j = 0; j < buildings.Count; j++)
                {
                    Building building = buildings[j];

                    if (building == null)
                    {
                        continue;
                    }

                    if (building == this)
                    {
                        continue;
                    }

                    if (building.faction == faction)
                    {
                        continue;
                    }

                    float dist = Vector3.Distance(building.transform.position, Position);

                    if (building.Life > 0)
                    {
                        if (dist < maxDistance)
                        {
                            if (dist < shortestDistance)
                            {
                                if (building.UnderConstruction || building.FullyConstructed)
                                {
                                    shortestDistance = dist;
                                    bestTarget = building;
                                }
                            }
                        }
                    }
                }
            }
        }
        return bestTarget;
    }

    /// <summary>
    /// Healer scan every 0.5 seconds. An idle or target-checking healer takes the nearest wounded
    /// ally as its HealTask, which replaces its queue.
    /// </summary>
    public IEnumerator CheckForHealing()
    {
        while (true)
        {
            if (Life > 0 && !Frozen)
            {
                if (taskList.Count == 0 ||
                    (taskList.Count == 1 && taskList[0] is MoveTask && (taskList[0] as MoveTask).checkForTargets))
                {
                    //Checking for new targets
                    Unit target = GetHealable(PerceptionDistance);

                    if (target != null)
                    {
                        AddTask(new HealTask(this, target.transform, true), true);
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Runs for units not owned by player 0. Every 0.5 seconds it shows or hides
    /// fogOfWarComponentsToDisable depending on whether player 0's units, finished buildings or
    /// active lights can see this unit. A missing generator or showAllUnits forces the unit
    /// visible. The loop ends for good once fogOfWarVisibleForever is set, which happens on death
    /// or when a neutral unit is seen.
    /// </summary>
    public IEnumerator CheckForFogOfWar()
    {
        while(true)
        {
            if (fogOfWarVisibleForever)
            {
                yield break;
            }
            if (FogOfWarGenerator.Instance == null || FogOfWarGenerator.Instance.showAllUnits == true)
            {
                if(fogOfWardisabled)
                {
                    for(int i = 0; i < fogOfWarComponentsToDisable.Count; i++)
                    {
                        GameObject g = fogOfWarComponentsToDisable[i];
                        g.SetActive(true);
                    }
                    // When hidden parts are shown again, the animation component is switched off
                    // and SetAnimationEnabled is invoked 0.01 seconds later to restart the current
                    // clip.
                    if (animationHandler != null)
                    {
                        animationHandler.animation.enabled = false;
                        Invoke("SetAnimationEnabled", 0.01f);
                    }
                }
                fogOfWardisabled = false;
                yield return new WaitForSeconds(0.5f);
                continue;
            }
            if(Life <= 0)
            {
                fogOfWarVisibleForever = true;
                break;
            }
            bool inSight = false;

            List<Unit> units = GameData.players[0].GetUnitsInReference();

            for(int i = 0; i < units.Count; i++)
            {
                Unit u = units[i];
                
                // Salvage units never reveal other units.
                if(u.UnitType == UnitTypes.Salvage_unit)
                {
                    continue;
                }

                // This is a flat XZ check on squared distances. Reach is fogOfWarSize² × 1.1.
                // Example: size 10 gives 110, so an observer 6 and 8 units away (100) sees the
                // unit, but one 8 and 8 away (128) does not.
                float dx = u.Position.x - Position.x;
                float dz = u.Position.z - Position.z;
                float sqrDistance = (dx * dx) + (dz * dz);
                float sightReach = u.fogOfWarSize * u.fogOfWarSize;
                sightReach = sightReach * 1.1f;

                if (sqrDistance <= sightReach)
                {
                    inSight = true;
                    break;
                }
            }
            if (!inSight)
            {
                List<Building> buildings = GameData.players[0].GetBuildingsInReference();
                for (int i = 0; i < buildings.Count; i++)
                {
                    Building b = buildings[i];
                    if (b.FullyConstructed == false)
                        continue;
                    float dx = b.transform.position.x - Position.x;
                    float dz = b.transform.position.z - Position.z;
                    float sqrDistance = (dx * dx) + (dz * dz);
                    float sightReach = b.fogOfWarSize * b.fogOfWarSize;
                    sightReach = sightReach * 1.1f;
                    
                    if (sqrDistance <= sightReach)
                    {
                        inSight = true;
                        break;
                    }
                }
            }
            if (!inSight)
            {
                List<FogOfWarLight> lights = FogOfWarGenerator.Instance.lights;

                for (int i = 0; i < lights.Count; i++)
                {
                    FogOfWarLight l = lights[i];
                    // Destroyed lights are removed from the generator's shared list during the
                    // scan, with i stepped back so that no entry is skipped.
                    if (l == null)
                    {
                        lights.RemoveAt(i);
                        i--;
                        continue;
                    }
                    if (l.gameObject.activeInHierarchy == false)
                        continue;
                    float dx = l.body.position.x - Position.x;
                    float dz = l.body.position.z - Position.z;
                    float sqrDistance = (dx * dx) + (dz * dz);
                    float sightReach = l.fogOfWarSize * l.fogOfWarSize;
                    sightReach = sightReach * 1.1f;

                    if (sqrDistance <= sightReach)
                    {
                        inSight = true;
                        break;
                    }
                }
            }
            if (inSight)
            {
                for (int i = 0; i < fogOfWarComponentsToDisable.Count; i++)
                {
                    GameObject g = fogOfWarComponentsToDisable[i];
                    g.SetActive(true);
                }
                if (neutral == true)
                    fogOfWarVisibleForever = true;
                if (fogOfWardisabled && animationHandler != null)
                {
                    animationHandler.animation.enabled = false;
                    Invoke("SetAnimationEnabled", 0.01f);
                }
                fogOfWardisabled = false;
            }
            else
            {
                for (int i = 0; i < fogOfWarComponentsToDisable.Count; i++)
                {
                    GameObject g = fogOfWarComponentsToDisable[i];
                    g.SetActive(false);
                }
                fogOfWardisabled = true;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Restarts whatever clip was playing before the component was disabled, forcing it to play
    /// through AnimationHandler's stored end and callback settings.
    /// </summary>
    public void SetAnimationEnabled()
    {
        animationHandler.animation.enabled = true;
        animationHandler.forceNextAnimation = true;
        animationHandler.PlayAnimation(animationHandler.CurrentlyPlayingType, AnimationStates.Once, animationHandler.end, animationHandler.call);
    }

    /// <summary>
    /// Adds regen once per second while Life is below maxLife and the unit is out of battle, then
    /// clamps to maxLife. CheckStatus stops this coroutine by name on death.
    /// </summary>
    public IEnumerator Regenerate()
    {
        while (true)
        {
            if (Life <= 0)
                yield return null;

            if (Life < maxLife)
            {
                if (!InBattle)
                    Life += regen;
            }

            if (Life >= maxLife)
                Life = maxLife;

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// The nearest wounded, living, healable, non-neutral unit owned by this unit's player and
    /// strictly within maxDistance. The list is re-sorted by Life, but only distance decides the
    /// result.
    /// </summary>
    private Unit GetHealable(float maxDistance)
    {
        float shortestDistance = float.MaxValue;
        Unit bestTarget = null;

        foreach(var playerClass in GameData.players) {

                List<Unit> units = GameData.players[Player].GetUnits();
                units.Remove(this);
                units = units.OrderByDescending(x => x.Life).ToList();

            for (int j = 0; j < units.Count; j++)
            {
                Unit unit = units[j];

                if (unit == null)
                {
                    continue;
                }

                float dist = Vector3.Distance(unit.transform.position, Position);

                if (unit.Life > 0 && unit.Life < unit.maxLife)
                {
                    if (unit.neutral)
                        continue;
                    if (unit.unHealable)
                        continue;
                    if (dist < maxDistance)
                    {
                        if (dist < shortestDistance)
                        {
                            shortestDistance = dist;
                            bestTarget = unit;
                        }
                    }
                }
            }
        }

        return bestTarget;
    }

    /// <summary>
    /// Awards ExpToGive to every group of player 0 near this unit that belongs to another player.
    /// Then, for every group of player 0, even those out of range, one xpRequirement is spent for a
    /// level-up if the group is below MaxLevel and alive. Example: xpRequirement 500 and ExpAmount
    /// 620 leaves 120 after the level-up.
    /// </summary>
    public void GiveExp()
    {
        foreach (UnitGroup group in GameData.players[0].GetUnitGroups())
        {
            if (group == null)
            {
                continue;
            }
            if (Vector3.Distance(group.transform.position, Position) < ExpDistance)
            {
                if (group.Player != Player)
                {
                    group.ExpAmount += ExpToGive;
                }
            }
            if (group.ExpAmount >= LevelupManager.Instance.xpRequirement)
            {
                group.ExpAmount -= LevelupManager.Instance.xpRequirement;

                if (group.ExpAmount < 0)
                {
                    group.ExpAmount = 0;
                }
                if (group.CurrentLevel < group.MaxLevel)
                {
                    if (group.Life > 0f)
                        group.LevelUp(group, true);
                }
            }
        }
    }

    /// <summary>
    /// Raises the given unit's level, increases Life, maxLife and defaultLife by LvmaxLife, then
    /// clamps Life. LvDamage goes to damage for non-Medics and to HealAmount for Medics. A level-up
    /// effect is spawned and removed after 5 seconds.
    /// </summary>
    public void LevelUp(Unit unit)
    {
        Transform levelEffect = Instantiate(UnitSelection.Instance.levelUpEffect, unit.transform.position,
            UnitSelection.Instance.levelUpEffect.rotation);

        Destroy(levelEffect.gameObject, 5);

        unit.CurrentLevel++;

        unit.Life += unit.LvmaxLife;
        unit.maxLife += unit.LvmaxLife;
        unit.defaultLife += unit.LvmaxLife;
        if (unit.Life > unit.maxLife)
            unit.Life = unit.maxLife;

        if((UnitType != UnitTypes.Medic))
        {
            unit.Damage += unit.LvDamage;
            unit.defaultDamage += unit.LvDamage;
        }
        else
        {
            unit.HealAmount += unit.LvDamage;
        }
    }

    /// <summary>
    /// Accepts only the exact strings "attack" or "defense". Any other string changes nothing.
    /// </summary>
    public void upgradeUnit(string stat)
    {
        if(stat == "attack")
        {
            Damage += 1;
            defaultDamage += 1;
        }
        if(stat == "defense")
        {
            defense += 1;
            defaultDefense += 1;
        }
    }

    /// <summary>
    /// Builds a rooted path such as "/Root/Child/Unit" by walking up the parents.
    /// FindTransformByPath takes paths in this form.
    /// </summary>
    public static string GetHierarchyPath(Transform current)
    {
        if (current.parent == null)
        {
            return "/" + current.name;
        }

        return GetHierarchyPath(current.parent) + "/" + current.name;
    }

    /// <summary>
    /// Resolves a slash path back to a transform, also accepting names with a "(Clone)" suffix.
    /// When all three optional vectors are given, it also requires position, rotation and scale to
    /// match: within 0.1 on x and z, and within 1.0 on y. This tells apart same-named copies.
    /// Otherwise the first name match is returned.
    /// </summary>
    public static Transform FindTransformByPath(string path, Vector3? optionalPos = null, Vector3? optionalEulerRot = null, Vector3? optionalScale = null, bool aliveUnitsOnly = false)
    {

        Transform res = null;

        // Leading and doubled slashes are dropped, so "/A/B/C" splits into A, B and C.
        string[] split = path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
        if (split.Length == 0)
        {
            Debug.LogWarning("split.Length == 0");
            return null;
        }

        GameObject obj = GameObject.Find(split[0]);
        if (obj == null)
        {
            Debug.LogWarning("transform not found");
            return null;
        }

        // A single-segment path is searched among every root transform in the scene, not just the
        // object that GameObject.Find returned.
        if (split.Length == 1)
        {

            Transform[] allTransforms = GameObject.FindObjectsOfType<Transform>();

            List<Transform> rootTransforms = new List<Transform>();

            foreach (Transform t in allTransforms)
            {
                if (t.parent == null)
                    rootTransforms.Add(t);
            }

            for (int i = 0; i < rootTransforms.Count; i++)
            {
                res = rootTransforms[i];

                if (res != null)
                {
                    if (res.name == split[split.Length - 1] || res.name == split[split.Length - 1] + "(Clone)")
                    {
                        if (optionalPos != null && optionalEulerRot != null && optionalScale != null)
                        {
                            if (Mathf.Abs(res.position.x - optionalPos.Value.x) < 0.1f)
							if (Mathf.Abs (res.position.y - optionalPos.Value.y) < 1.0f)
							if (Mathf.Abs (res.position.z - optionalPos.Value.z) < 0.1f)
							if (Mathf.Abs (res.eulerAngles.x - optionalEulerRot.Value.x) < 0.1f)
							if (Mathf.Abs (res.eulerAngles.y - optionalEulerRot.Value.y) < 1.0f)
							if (Mathf.Abs (res.eulerAngles.z - optionalEulerRot.Value.z) < 0.1f)
							if (Mathf.Abs (res.localScale.x - optionalScale.Value.x) < 0.1f)
							if (Mathf.Abs (res.localScale.y - optionalScale.Value.y) < 1.0f)
							if (Mathf.Abs (res.localScale.z - optionalScale.Value.z) < 0.1f)
                                    return res;
                        }
                        else
                            return res;
                    }

                }

                if (i == rootTransforms.Count - 1)
                {
                    Debug.Log("meh?");
                }
            }

            Debug.Log("transform not found ");
            return null;
        }

        Transform cur = obj.transform;


        // Finds the parent from the absolute path of every segment except the last. Its direct
        // children are then checked against the last segment.
        cur = cur.Find("/" + string.Join("/", split, 0, split.Length - 1));

        if (cur == null)
        {
            Debug.LogWarning("cur == null, path == " + path);
            return null;
        }

        for (int i = 0; i < cur.childCount; i++)
        {
            Transform child = cur.GetChild(i);
            if (child != null)
            {
                if (child.name == split[split.Length - 1] || child.name == split[split.Length - 1] + "(Clone)")
                {
                    if (optionalPos != null && optionalEulerRot != null && optionalScale != null)
                    {
                        if (Mathf.Abs(child.position.x - optionalPos.Value.x) < 0.1f)
						if (Mathf.Abs (child.position.y - optionalPos.Value.y) < 1.0f)
						if (Mathf.Abs (child.position.z - optionalPos.Value.z) < 0.1f)
						if (Mathf.Abs (child.eulerAngles.x - optionalEulerRot.Value.x) < 0.1f)
						if (Mathf.Abs (child.eulerAngles.y - optionalEulerRot.Value.y) < 1.0f)
						if (Mathf.Abs (child.eulerAngles.z - optionalEulerRot.Value.z) < 0.1f)
						if (Mathf.Abs (child.localScale.x - optionalScale.Value.x) < 0.1f)
						if (Mathf.Abs (child.localScale.y - optionalScale.Value.y) < 1.0f)
						if (Mathf.Abs (child.localScale.z - optionalScale.Value.z) < 0.1f)
                            return child;
                    }
                    else
                        return child;
                }
            }
        }

        Debug.LogWarning("NULL " + split[split.Length - 1]);

        return null;
    }

    //This function is also used to update the health bar, sorry bout dat
    public bool CheckStatus()
    {
        //Pause the blood pool particles if the pool lasts over 4 seconds
        if (bloodPool != null && bloodPool.GetComponent<ParticleSystem>().time > 4)
            bloodPool.GetComponent<ParticleSystem>().Pause();

        // A dead unit stays visible for good. Tentacles and neutral units that were hidden by fog
        // are shown again at once.
        if(Life <= 0 && deathHandled == false)
        {
            fogOfWarVisibleForever = true;
            if(fogOfWardisabled == true)
            {
                if (UnitType == UnitTypes.Tentacle || neutral == true)   //this tells fog of war add-on to ignore unit
                {
                    for (int i = 0; i < fogOfWarComponentsToDisable.Count; i++)
                    {
                        GameObject g = fogOfWarComponentsToDisable[i];
                        g.SetActive(true);
                    }
                }
            }
        }

        if (Life <= 0 && UnitType != UnitTypes.Tentacle)
        {
            StopCoroutine("Regenerate");
            if (!deathHandled)
            {
                //Experience to killer
                if (!dontReward)
                    GiveExp();

                // Kill statistics and per-type achievements are reported only for units not owned
                // by player 0, and only while the Steam manager is initialised.
                if (Player != 0 && SteamStatsAndAchievements.instance != null && SteamManager.Initialized)
                {
                    SteamStatsAndAchievements.instance.AddKillCount();
                    switch (UnitType)
                    {
                        case UnitTypes.Wraith:
                            if(achiFailed == 0)
                                SteamStatsAndAchievements.instance.WraithDone();
                            break;
                        case UnitTypes.Turtle:
                            if (Application.loadedLevelName == "map02")
                                TurtleBeachCheck.instance.CheckTurtles();
                            break;
                        case UnitTypes.Scorpion:
                            if(achiFailed == 0)
                                SteamStatsAndAchievements.instance.ScorpionDone();
                            break;
                    }

                    if (huntTag != 0)
                        SteamStatsAndAchievements.instance.MonsterHuntDone(huntTag);

                    if ((this.faction == Faction.Chalatoi) && (this.UnitType != UnitTypes.Turtle) && (achiFailed == 0))
                        SteamStatsAndAchievements.instance.DavidDone();
                }
                

                // Units placed in the scene, rather than created by script, are recorded in
                // destroyedUnits with their hierarchy path and initial transform. This lets a
                // saved game identify them.
                if (!createdByScript)
                {
                    PDestroyed d = new PDestroyed();
                    d.path = GetHierarchyPath(transform);
                    d.position = (PVector3)initialPos;
                    d.eulerRot = (PVector3)initialRot;
                    d.localScale = (PVector3)initialScale;
                    Debug.LogWarning("Killed " + d.path + " pos " + d.position + " rot " + d.eulerRot + " scale " + d.localScale);
                    GameData.Instance.destroyedUnits.Add(d);
                }

                //Destroy unit
                if (Bone)
                {
                    Destroy(gameObject);
                    if (fogOfWardisabled == false)
                    {
                        skelDeath = Instantiate(UnitSelection.Instance.boneDeath, Position, UnitSelection.Instance.boneDeath.rotation);
                        Destroy(skelDeath.gameObject, 3f);
                    }
                }
                else if (!Bone && !noBlood)
                {
                    if (UnitType == UnitTypes.Medic || UnitType == UnitTypes.Shadow_Medic)
                    {
                        Destroy(gameObject);
                        Debug.Log("Medic removed because it has no death animation yet");
                    }
                    animationHandler.PlayAnimation(AnimationTypes.Death, AnimationStates.Once, false);
                    // The blood pool is skipped for Drowned_God and for deaths hidden by fog. Its
                    // size is UnitSize × 2, and it is removed after 50 seconds.
                    if (UnitType != UnitTypes.Drowned_God && fogOfWardisabled == false)
                    {
                        //bloodPool
                        bloodPool = Instantiate(UnitSelection.Instance.bloodPool, Position, UnitSelection.Instance.bloodPool.rotation);

                        bloodPool.GetComponent<ParticleSystem>().Stop();
                        bloodPool.GetChild(0).GetComponent<ParticleSystem>().startSize = UnitSize * 2;
                        bloodPool.GetComponent<ParticleSystem>().Play();
                        Destroy(bloodPool.gameObject, 50f);
                    }
                }

                //Death audio
                if (GetComponent<AudioSource>() != null && unitDeath.Count > 0 && fogOfWardisabled == false && noDeathSound == false)
                {
                    Debug.Log("No death sound for fuck sake " + noDeathSound + " this " + this.name);
                    GetComponent<AudioSource>().enabled = true;
                    GetComponent<AudioSource>().volume = Options.instance.unitVolume;

                    if (unitDeath.Count > 0)
                        GetComponent<AudioSource>().PlayOneShot(unitDeath[Random.Range(0, unitDeath.Count)], 0.5f);
                }

                //Drop items
                if (!dontReward && GetComponent<ItemDropDefiner>() != null)
                {
                    ItemDropDefiner idd = GetComponent<ItemDropDefiner>();
                    if (idd != null)
                    {
                        foreach (ItemStats it in idd.itemsToDrop)
                        {
                            UnityEngine.Object dropped = Instantiate(it, transform.position, Quaternion.identity);
                            dropped.name = dropped.name.Replace("(Clone)", "");
                            if(SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
                                SteamStatsAndAchievements.instance.AddItemDropCount();
                        }
                    }
                }

                if (hasHealingParticles)
                {
                    foreach (var particle in healingParticles)
                    {
                        particle.Stop();
                    }
                }
                // The corpse can no longer be healed. Non-edible corpses lose their collider and
                // target circle; edible ones keep the collider and only hide the circle.
                unHealable = true;
                if (GetComponent<Collider>() != null && Edible == false)
                    Destroy(GetComponent<Collider>());
                if (GetComponent<Rigidbody>() != null)
                    Destroy(GetComponent<Rigidbody>());

                if (targetCircle && !Edible)
                    Destroy(targetCircle);
                else if (targetCircle && Edible)
                    targetCircle.SetActive(false);


                // If the group's first unit dies while others remain, Insectoid groups reapply the
                // current upgrade levels and equipment. Turtles are never removed from their
                // group.
                if (_group != null)
                {
                    UnitGroup group = _group;
                    bool upgradeGroup = false;
                    if (this == group.Units[0])
                    {
                        upgradeGroup = true;
                    }
                    if (UnitType != UnitTypes.Turtle)
                        group.RemoveUnit(this);
                    if (group.UnitCount > 0 && faction == Faction.Insectoid && upgradeGroup)
                    {
                        group.upgradeCatchUp(UpgradeButtons.Instance.currentAttackLvl, UpgradeButtons.Instance.currentDefenseLvl);
                        group.EquipmentChange(group.equips);
                    }
                }
                if (healthBar != null)  //Disable healthbar
                    healthBar.SetActive(false);




                // The dead unit leaves the selectable and selected lists, joins Targetables and is
                // removed from its player's unit count.
                UnitSelection.Units.Remove(this);
                UnitSelection.selectedUnits.Remove(this);
                UnitSelection.Targetables.Add(this);
                GameData.players[Player].RemoveUnit(this, UnitCountDecreaseReason.Destroyed);
            }

            taskList.Clear();

            InBattleWith = null;
            InBattleEndTime = 0;                 //No more info about enemies, look after "compass"
            if (!Bone)
            {
                animationHandler.PlayAnimation(AnimationTypes.Death, AnimationStates.Once, false);
            }

            if (Edible)     //Can be gathered as a resource?
            {
                gameObject.layer = LayerMask.NameToLayer("Targetable");
            }

            // Non-edible, non-boss corpses start disappearing after TimeToDisappear. Edible
            // corpses disappear 5 seconds after their FoodAmount runs out.
            if (!Edible && !disappearing && !boss)      //Edible wont disappear so fast
            {
                StartCoroutine(Disappear(TimeToDisappear));
                Destroy(GetComponent("HoverEffect"));
            }
            else if (Edible && FoodAmount <= 0 && !disappearing)   //Food is gone, let it disappear
            {
                StartCoroutine(Disappear(5f));
            }

            if (!Edible)
                Selectable = false; //this removes issues with even invisible unit being selectable (it blocks selection to other)

            deathHandled = true;
            return false;
        }
        else if (Life <= 0 && UnitType == UnitTypes.Tentacle)     //Tentacle death, different animation
        {
            animationHandler.PlayAnimation(AnimationTypes.Death, AnimationStates.Once, TentacleDisable);

            //Death audio
            if (GetComponent<AudioSource>() != null && unitDeath.Count > 0 && deathHandled == false)
            {
                GetComponent<AudioSource>().enabled = true;
                GetComponent<AudioSource>().volume = Options.instance.unitVolume;

                GetComponent<AudioSource>().PlayOneShot(unitDeath[Random.Range(0, unitDeath.Count)], 0.5f);
                deathHandled = true;
            }

            taskList.Clear();

            InBattleWith = null;
            InBattleEndTime = 0;      //No more info about enemies, look after "compass"
            return false;
        }
        else   //We're not dying yet!
        {
            if (healthBar != null)  //Healthbar
            {
                healthBar.UpdateHealth();

                if (!(Frozen) && (Life < maxLife || Selected))
                    healthBar.SetActive(true);
                else
                    healthBar.SetActive(false);
            }
        }

        return true;
    }

    private float groundCheckTimer;

    public virtual void ResetTask()
    {
    }

    /// <summary>
    /// The callback at the end of the tentacle death animation. Deactivating the object triggers
    /// OnDisable.
    /// </summary>
    private void TentacleDisable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on every deactivation or destruction, removing the unit from the selection lists and
    /// the player's count. Tentacles keep their place in the count because they get revived. The
    /// index check covers player lists that have already been emptied.
    /// </summary>
    private void OnDisable()
    {
        UnitSelection.Units.Remove(this);
        UnitSelection.selectedUnits.Remove(this);
        if (UnitType != UnitTypes.Tentacle && GameData.players.Count > Player && Player >= 0)
            GameData.players[Player].RemoveUnit(this, UnitCountDecreaseReason.Destroyed);
        if (healthBar != null)
            healthBar.SetActive(false);
    }

    /// <summary>
    /// A selected unit stops perceiving and ends all its tasks, so it stays put and ignores
    /// threats. An unselected unit that has tasks gets its stored perception back instead.
    /// </summary>
    public void Hold()
    {
        if (Selected)
        {
            PerceptionDistance = 0;

            for (int i = 0; i < taskList.Count; i++)
            {
                UnitTask task = taskList[i];

                task.End();
            }
        }
        else
        {
            //Stop autoattacking
            if (taskList.Count > 0)
            {
                if (PerceptionDistance != PerceptionCopy)
                    PerceptionDistance = PerceptionCopy;
            }
        }
    }

    /// <summary>
    /// Picks a random clip. When lastClip is given and there is more than one entry, it rerolls
    /// until the clip differs, so the same sound does not play twice in a row. Returns null for a
    /// null or empty list.
    /// </summary>
    public AudioClip GetRandomClip(List<AudioClip> list, AudioClip lastClip = null)
    {
        if (list == null || list.Count == 0)
            return null;

        if (lastClip != null && list.Count > 1)
        {
            AudioClip res = lastClip;
            while (res == lastClip)
            {
                res = list[UnityEngine.Random.Range(0, list.Count)];
            }
            return res;
        }

        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Next(1, 100) returns 1 to 99, so x = 25 succeeds on 25 of those 99 values. x = 0 never
    /// succeeds, and x of 99 or more always does.
    /// </summary>
    public bool GetRandomChance(int x)
    {
        var rand = new System.Random();
        int result = rand.Next(1, 100);
        if (x >= result)
            return true;
        else
            return false;
    }

    /// <summary>
    /// A selected unit ends all its tasks and gets its stored perception back, so automatic
    /// targeting starts again, unlike Hold.
    /// </summary>
    public void Stop()
    {
        if (Selected)
        {
            PerceptionDistance = PerceptionCopy;

            for (int i = 0; i < taskList.Count; i++)
            {
                UnitTask task = taskList[i];

                task.End();
            }
        }
    }

    /// <summary>
    /// Tentacle and Drowned_God units are revived on every enable. They get full Life, deathHandled
    /// is reset, the queue is cleared and they freeze for the Open animation. The animation's
    /// callback, UnFreeze, then releases them.
    /// </summary>
    private void OnEnable()
    {
        if ((UnitType == UnitTypes.Tentacle) || (UnitType == UnitTypes.Drowned_God))
        {
            Life = maxLife;
            deathHandled = false;
            ClearTasks();
            Frozen = true;
            AllowAnimationOverride = true;
            animationHandler.PlayAnimation(AnimationTypes.Open, AnimationStates.Once, UnFreeze);
        }
    }

    /// <summary>
    /// Ends the spawn freeze and hands animation back to FixedUpdate. offsetIdle is cleared so the
    /// first idle frame does not replay the idle sound.
    /// </summary>
    private void UnFreeze()
    {
        Frozen = false;
        AllowAnimationOverride = false;
        animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.LoopRandom);
        offsetIdle = false;
    }

    /// <summary>
    /// Scales non-player-0 units by difficulty and resets Life to the new maxLife. Difficulty 1 and
    /// 3 use the hard modifiers, with HP defaulting to ×1.5 and damage unchanged when a modifier is
    /// 0. Difficulty 2 defaults to HP ×2 and damage ×1.5. Example: maxLife 20 on difficulty 1 with
    /// no modifier gives 30.
    /// </summary>
    private void AddDifficulty()
    {
        if (PermanentInfo.instance.difficulty == 1)     //Hard mode
        {
            if(hardHpModifier == 0)
            {
                maxLife *= 1.5f;
                Life = maxLife;
            }
            else
            {
                maxLife *= hardHpModifier;
                Life = maxLife;
            }
            if(hardDamageModifier != 0)
            {
                Damage *= hardDamageModifier;
            }
        }

        if (PermanentInfo.instance.difficulty == 2)     //Insane mode
        {
            if(insaneHpModifier == 0)
            {
                maxLife *= 2;
                Life = maxLife;
            }
            else
            {
                maxLife *= insaneHpModifier;
                Life = maxLife;
            }
            if(insaneDamageModifier != 0)
            {
                Damage *= insaneDamageModifier;
            }
            else
            {
                Damage *= 1.5f;
            }
        }

        if (PermanentInfo.instance.difficulty == 3)     //Nightmare mode
        {
            if(hardHpModifier == 0)
            {
                maxLife *= 1.5f;
                Life = maxLife;
            }
            else
            {
                maxLife *= hardHpModifier;
                Life = maxLife;
            }
            if(hardDamageModifier != 0)
            {
                Damage *= hardDamageModifier;
            }
        }
    }

    /// <summary>
    /// Per-unit difficulty multipliers. A value of 0 means the built-in default is used for that
    /// difficulty.
    /// </summary>
    public float hardHpModifier;
    public float hardDamageModifier;
    public float insaneHpModifier;
    public float insaneDamageModifier;

    /// <summary>
    /// Reports the kind of the current task, with Move as the fallback for an empty queue or
    /// unknown task types. A ResourceGatherTask is started here if it has not started yet, so its
    /// details exist to be read. Fishing, and meat gathering that runs a melee subtask, both report
    /// Attack.
    /// </summary>
    public UnitTasks CheckTask()
    {
        if (CurrentTask == null)
            return UnitTasks.Move;
        if (CurrentTask is MoveTask)
            return UnitTasks.Move;
        if (CurrentTask is ResourceGatherTask)
        {
            if (CurrentTask.started == false)
                CurrentTask.Start();
            UnitTasks task = (CurrentTask as ResourceGatherTask).countLimiter.details.task;
            if (task == UnitTasks.Fishing || (task == UnitTasks.GatherMeat &&(((CurrentTask as ResourceGatherTask).subTask is MeleeAttackTask))))
                return UnitTasks.Attack;
            else
                return task;
        }
        if (CurrentTask is AttackTask)
        {
            if (CurrentTask is MeleeAttackTask)
                return UnitTasks.Attack;
            if (CurrentTask is RangedAttackTask)
                return UnitTasks.RangedAttack;
        }
        if (CurrentTask is BuildTask)
            return UnitTasks.Build;
        if (CurrentTask is MiningTask)
            return UnitTasks.Mine;
        if (CurrentTask is FishingTask)
            return UnitTasks.Fishing;
        if (CurrentTask is GatherMeatTask)
            return UnitTasks.GatherMeat;
        if (CurrentTask is GatherMineralsTask)
            return UnitTasks.GatherMinerals;
        return UnitTasks.Move;
    }
}

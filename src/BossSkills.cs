/*
 * Drives the special attacks of several boss unit types from one MonoBehaviour. Update branches on
 * thisUnit.UnitType and, for each type, runs cooldown timers, picks targets among player 0's
 * groups or enemy units, spawns AoeSkill prefabs and plays animations. Most casts follow one
 * pattern: clear tasks, set usingSkill, drop aggression, wait for waitForCast, then play the
 * Special animation, whose end callback SkillDone restores the unit. The coroutines AreaSpots and
 * AreaSpotsDG scatter non-overlapping impact circles onto the Floor layer, and Pull drags nearby
 * units in over the following frames. The Drowned God runs its own loop: tentacles down, nova
 * cast, vulnerable phase, tentacles back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossSkills : MonoBehaviour
{
    private Unit thisUnit;
    private UnitGroup targetGroup;
    private Transform myTransform;
    /// <summary>
    /// Layer index from LayerMask.NameToLayer; the raycasts turn it into a mask with 1 &lt;&lt;
    /// groundLayer.
    /// </summary>
    private int groundLayer;
    /// <summary>
    /// Step in a multi-skill rotation. Arkanoth alternates 0 (pull) and 1 (smash). Necromancer uses
    /// 0 as "not chosen yet" and 1 or 2 for the chosen skill. SkillDone puts it back to 0.
    /// </summary>
    private int skillIndex = 0;
    public float skill1Cooldown = 0.0f;
    public float skill2Cooldown = 0.0f;
    /// <summary>
    /// Absolute Time.time values, not durations: a skill may fire once Time.time reaches them.
    /// </summary>
    private float skill1CdTimer = 0.0f;
    private float skill2CdTimer = 0.0f;
    /// <summary>
    /// Absolute time when the wind-up ends and the Special animation may start; it also blocks a
    /// new cast until it has passed.
    /// </summary>
    private float waitForCast = 0.0f;
    public float skillRange = 30.0f;
    public float hitRadius = 10.0f;
    /// <summary>
    /// Set the first time a boss is eligible to cast, so that first opening delays the cast by a
    /// fixed 3, 5 or 10 s instead of casting at once.
    /// </summary>
    private bool firstTime = true;
    /// <summary>
    /// True from the start of a cast until SkillDone; the branches check it so a cast isn't started
    /// twice.
    /// </summary>
    public bool usingSkill;
    //Necro
    public float hitAmount = 0.0f;
    public float hitGap = 0.0f;
    public float hitDelay = 0.0f;
    public GameObject aoeCircle;
    public GameObject aoeCircle2;
    public GameObject aoeCircle3;//Meteorin GameObjectti
    public GameObject ability4;
    public ParticleSystem effect;
    /// <summary>
    /// Scratch lists refilled on each target search; hunters holds HunterSquad groups, which
    /// Arkanoth's smash picks before any other group.
    /// </summary>
    public List<UnitGroup> inRange = new List<UnitGroup>();
    public List<UnitGroup> hunters = new List<UnitGroup>();
    public float pullTime = 0.0f;
    public List<Unit> toPull = new List<Unit>();
    public List<Vector3> positions = new List<Vector3>();
    /// <summary>
    /// Last AoeSkill spawned by a cast. Update destroys it if the boss dies before the skill has
    /// started.
    /// </summary>
    private GameObject skillGO;
    public List<Transform> spawnPos = new List<Transform>();

    [HideInInspector] public AudioSource UnitAudioSource;
    /// <summary>
    /// True while the Drowned God's nova is queued or running, so the tentacle check doesn't start
    /// it again.
    /// </summary>
    bool casting = false;
    [Header("Boss Specific Audio")]
    public List<AudioClip> NecromancerFirerainClips = new List<AudioClip>();
    public List<AudioClip> NecromancerFirenovaClips = new List<AudioClip>();
    public List<AudioClip> Necromancer2ShadownovaClips = new List<AudioClip>();
    public List<AudioClip> Necromancer2CurseClips = new List<AudioClip>();
    public List<AudioClip> TentacleBigSlamClips = new List<AudioClip>();
    public List<AudioClip> ArkanothRockfallClips = new List<AudioClip>();
    public List<AudioClip> ArkanothSmashClips = new List<AudioClip>();
    public List<AudioClip> DrownedGodNovaClips = new List<AudioClip>();

    [Space]
    [Header("Drowned God")]
    public List<Unit> tentacles = new List<Unit>();
    public Transform castPoint;
    private bool firstCast = true;
    private bool firstWeak = true;
    public float godFirstWait;
    /// <summary>
    /// hpNow is the Drowned God's life when its vulnerable phase begins, and startT is the start
    /// time of the current tint fade.
    /// </summary>
    float hpNow;
    float startT;
    /// <summary>
    /// Cycles 1, 2, 3 to choose which of myDialogs plays on each nova.
    /// </summary>
    int phase;

    public List<PlayDialog> myDialogs = new List<PlayDialog>();
    public List<PlayDialog> advisorDialogs = new List<PlayDialog>();

    public GameObject model;

    private void Start()
    {
        myTransform = transform;
        thisUnit = GetComponent<Unit>();
        groundLayer = LayerMask.NameToLayer("Floor");
        // UnitAudioSource is filled here by GetComponent, so any value set in the Inspector is
        // replaced.
        UnitAudioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        // Arkanoth is excluded, so its smash circle is left in place after it dies.
        if (skillGO != null && !skillGO.GetComponent<AoeSkill>().started && thisUnit.Life <= 0 && thisUnit.UnitType != UnitTypes.Arkanoth)
        {
            Destroy(skillGO);
        }

        // Pull runs for half a second: (Time.time - pullTime) * 2 goes from 0 to 1 in 0.5 s, and
        // movement stops once it reaches 0.9, so pulled units end about 10% short of the boss
        // instead of on top of it. toPull and positions are index-paired lists, and each Pull
        // clears and refills both.
        if (toPull.Count > 0 && (Time.time - pullTime) * 2 < 0.9)
        {
            for (int i = 0; i < toPull.Count; i++)
            {
                if (toPull[i] != null)
                {
                    toPull[i].transform.position = Vector3.Lerp(positions[i], myTransform.position, (Time.time - pullTime) * 2);
                }
            }
        }

        // Crab and Scorpion only need HasTasks. The first eligible frame sets the cooldown 3 s
        // ahead, replacing OnEnable's 10 s, so they first cast 3 s after they first have tasks.
        if (thisUnit.UnitType == UnitTypes.Crab_Boss || thisUnit.UnitType == UnitTypes.Scorpion)
        {
            if (thisUnit.HasTasks())
            {
                if (firstTime)
                {
                    skill1CdTimer = Time.time + 3f;
                    firstTime = false;
                }
                if (Time.time >= skill1CdTimer)
                {
                    if (thisUnit.UnitType == UnitTypes.Crab_Boss)
                    {
                        // AreaSpots moves skill1CdTimer forward as soon as it starts, which stops
                        // the crab from starting it again on the next frame.
                        StartCoroutine("AreaSpots");
                    }
                    if (thisUnit.UnitType == UnitTypes.Scorpion)
                    {
                        PoisonPool();
                    }
                }
            }
        }
        else
        if (thisUnit.HasTasks() && Time.time >= skill1CdTimer && !GameData.CutSceneIsPlaying() && thisUnit.UnitType == UnitTypes.Skeleton_King)
        {

            // The outer test needs Time.time >= skill1CdTimer, so OnEnable's 10 s delay passes
            // first and then this sets a further 5 s.
            if (firstTime)
            {
                skill1CdTimer = Time.time + 5f;
                firstTime = false;
            }
            else
            {

                // The boss stops auto-targeting while it winds up; SkillDone restores
                // PerceptionDistance from PerceptionCopy.
                thisUnit.agressive = false;
                thisUnit.PerceptionDistance = 0f;
                if (waitForCast < Time.time && !usingSkill)
                {
                    inRange.Clear();
                    // Only groups of GameData.players[0] within 33 units are candidates, and one
                    // of them is chosen at random.
                    foreach (UnitGroup g in GameData.players[0].GetUnitGroups())
                    {
                        if (g != null && Vector3.Distance(g.transform.position, myTransform.position) <= 33f)
                        {
                            inRange.Add(g);
                        }
                    }
                    if (inRange.Count > 0)
                    {
                        targetGroup = inRange[UnityEngine.Random.Range(0, inRange.Count)];
                        Debug.Log(targetGroup);
                        if (targetGroup != null)
                        {
                            // The swing circle is spawned now; the Special animation follows 2.2 s
                            // later, through the check below.
                            waitForCast = Time.time + 2.2f;
                            thisUnit.animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.Once);
                            thisUnit.ClearTasks();
                            usingSkill = true;
                            transform.LookAt(targetGroup.transform.position);
                            // Move orders toward the chosen group's position. It is added after
                            // ClearTasks, so HasTasks stays true, which the outer condition
                            // requires.
                            thisUnit.AddTask(new MoveTask(thisUnit, targetGroup.transform.position), true);
                            SkeletonSwing();

                        }
                        else
                        {
                            skill1CdTimer = Time.time + skill1Cooldown;
                        }
                    }
                }
                // The check on the animation type keeps the Special from restarting on each frame.
                // Setting the cooldown here also closes the outer condition until the next
                // cooldown.
                if (Time.time >= waitForCast && thisUnit.animationHandler.CurrentlyPlayingType != AnimationTypes.Special)
                {
                    thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, SkillDone, null);
                    skill1CdTimer = Time.time + skill1Cooldown;
                }
            }
        }
        else
        if (thisUnit.HasTasks() && Time.time >= skill1CdTimer && !GameData.CutSceneIsPlaying() && thisUnit.UnitType == UnitTypes.Tentacle)
        {
            if (firstTime)
            {
                skill1CdTimer = Time.time + 5f;
                firstTime = false;
            }
            else
            {
                thisUnit.agressive = false;
                thisUnit.PerceptionDistance = 0f;
                // This branch never writes waitForCast and has no waitForCast guard, so the swing
                // and the Special test below can both run in the same frame.
                if (!usingSkill)
                {
                    inRange.Clear();
                    foreach (UnitGroup g in GameData.players[0].GetUnitGroups())
                    {
                        if (g != null && Vector3.Distance(g.transform.position, myTransform.position) <= 33f)
                        {
                            inRange.Add(g);
                        }
                    }
                    if (inRange.Count > 0)
                    {
                        targetGroup = inRange[UnityEngine.Random.Range(0, inRange.Count)];
                        Debug.Log(targetGroup);
                        if (targetGroup != null)
                        {

                            thisUnit.animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.Once);
                            thisUnit.ClearTasks();
                            usingSkill = true;
                            transform.LookAt(targetGroup.transform.position);
                            thisUnit.AddTask(new MoveTask(thisUnit, targetGroup.transform.position), true);
                            SkeletonSwing();

                        }
                        else
                        {
                            skill1CdTimer = Time.time + skill1Cooldown;
                        }
                    }
                }
                if (Time.time >= waitForCast && thisUnit.animationHandler.CurrentlyPlayingType != AnimationTypes.Special)
                {
                    thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, SkillDone, null);
                    skill1CdTimer = Time.time + skill1Cooldown;

                    if (TentacleBigSlamClips != null && TentacleBigSlamClips.Count > 0)
                    {
                        UnitAudioSource.PlayOneShot(TentacleBigSlamClips[UnityEngine.Random.Range(0, TentacleBigSlamClips.Count)]);
                    }
                }
            }
        }
        else
        if (thisUnit.HasTasks() && Time.time >= skill1CdTimer && !GameData.CutSceneIsPlaying() && thisUnit.UnitType == UnitTypes.Arkanoth)
        {
            if (firstTime)
            {
                skill1CdTimer = Time.time + 5f;
                firstTime = false;
            }
            else
            {
                // Rockfall pull first, then on the next cooldown the smash. The extra 5 s gives
                // the pull and its delayed AreaSlam2 time to finish.
                if (skillIndex == 0)
                {
                    if (ArkanothRockfallClips.Count > 0)
                    {
                        UnitAudioSource.PlayOneShot(ArkanothRockfallClips[UnityEngine.Random.Range(0, ArkanothRockfallClips.Count)]);
                    }

                    Pull();
                    skillIndex = 1;
                    skill1CdTimer = Time.time + skill1Cooldown + 5f;
                }
                else if (skillIndex == 1)
                {
                    thisUnit.agressive = false;
                    thisUnit.PerceptionDistance = 0f;
                    if (waitForCast < Time.time && !usingSkill)
                    {
                        inRange.Clear();
                        hunters.Clear();
                        foreach (UnitGroup g in GameData.players[0].GetUnitGroups())
                        {
                            if (g != null && Vector3.Distance(g.transform.position, myTransform.position) <= 33f)
                            {
                                if (g.UnitGroupType == UnitGroupTypes.HunterSquad)
                                {
                                    hunters.Add(g);
                                }
                                else
                                {
                                    inRange.Add(g);
                                }
                            }
                        }
                        if (inRange.Count > 0 || hunters.Count > 0)
                        {
                            // HunterSquad groups are always preferred: if any is within 33 units,
                            // other groups are never picked.
                            if (hunters.Count > 0)
                            {
                                targetGroup = hunters[UnityEngine.Random.Range(0, hunters.Count)];
                            }
                            else
                            {
                                targetGroup = inRange[UnityEngine.Random.Range(0, inRange.Count)];
                            }

                            Debug.Log(targetGroup);
                            if (targetGroup != null)
                            {
                                waitForCast = Time.time + 2.8f;
                                thisUnit.animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.Once);
                                thisUnit.ClearTasks();
                                usingSkill = true;
                                transform.LookAt(targetGroup.transform.position);
                                thisUnit.AddTask(new MoveTask(thisUnit, targetGroup.transform.position), true);
                                GiantSmash();
                            }
                            else
                            {
                                skill1CdTimer = Time.time + skill1Cooldown;
                            }
                        }
                    }
                    if (Time.time >= waitForCast && thisUnit.animationHandler.CurrentlyPlayingType != AnimationTypes.Special)
                    {
                        thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, SkillDone, null);
                        skill1CdTimer = Time.time + skill1Cooldown;
                    }
                }
            }
        }
        else
        if (thisUnit.UnitType == UnitTypes.Necromancer2)
        {
            // Necromancer2 has two independent timers. Skill 1 is a shadow nova at its own feet,
            // and skill 2 is a curse on a random enemy unit.
            if (thisUnit.HasTasks() && Time.time >= skill1CdTimer && !GameData.CutSceneIsPlaying())
            {
                if (firstTime)
                {
                    skill1CdTimer = Time.time + 5f;
                    skill2CdTimer = Time.time + 5f;
                    firstTime = false;
                }
                else
                {

                    thisUnit.agressive = false;
                    thisUnit.PerceptionDistance = 0f;
                    if (waitForCast < Time.time && !usingSkill)
                    {

                        waitForCast = Time.time + 3.9f;
                        // The nova circle and the AreaSpots volley from UseSkill both start here.
                        // With Necromancer2, AreaSpots does not set the cooldown; the cooldown is
                        // set after the 3.9 s wind-up.
                        skillGO = Instantiate(aoeCircle, thisUnit.Position, Quaternion.identity);
                        UnitAudioSource.PlayOneShot(Necromancer2ShadownovaClips[UnityEngine.Random.Range(0, Necromancer2ShadownovaClips.Count)]);
                        skillGO.GetComponent<AoeSkill>().user = thisUnit;
                        UseSkill();
                        thisUnit.animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.Once);
                        thisUnit.ClearTasks();
                        usingSkill = true;
                        // A move to its own position keeps a task queued, so the boss stays put
                        // but HasTasks stays true.
                        thisUnit.AddTask(new MoveTask(thisUnit, thisUnit.Position), true);
                    }
                    if (Time.time >= waitForCast && thisUnit.animationHandler.CurrentlyPlayingType != AnimationTypes.Special)
                    {
                        thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, SkillDone, null);
                        skill1CdTimer = Time.time + skill1Cooldown;

                    }
                }

            }
            if (thisUnit.HasTasks() && Time.time >= skill2CdTimer && !GameData.CutSceneIsPlaying())
            {
                // The first block usually clears firstTime in the same frame; this copy only runs
                // if skill 2's timer was reached first.
                if (firstTime)
                {
                    skill1CdTimer = Time.time + 5f;
                    skill2CdTimer = Time.time + 5f;
                    firstTime = false;
                }
                else
                {
                    // The curse targets enemy units of any other faction within 40, not player 0's
                    // groups.
                    List<Unit> targets = GetTargetsInRange(40);
                    if (targets.Count > 0)
                    {

                        int index = UnityEngine.Random.Range(0, targets.Count);
                        Unit target = targets[index];
                        Debug.Log(targets.Count + "  :)  " + index);
                        GameObject cursed = Instantiate(aoeCircle2, target.transform.position, Quaternion.identity);
                        UnitAudioSource.PlayOneShot(Necromancer2CurseClips[UnityEngine.Random.Range(0, Necromancer2CurseClips.Count)]);
                        // Parenting the curse circle to the target makes it follow that unit.
                        cursed.transform.parent = target.transform;
                        skill2CdTimer = Time.time + skill2Cooldown;
                        
                    }
                }
            }

        }

        if (thisUnit.UnitType == UnitTypes.Necromancer)
        {

            if (thisUnit.HasTasks() && Time.time >= skill1CdTimer && !GameData.CutSceneIsPlaying())
            {
                if (firstTime)
                {
                    skill1CdTimer = Time.time + 5f;
                    firstTime = false;
                }
                else
                {
                    // A skill is chosen once per cycle. Below 2500 life it is always the slam (2).
                    // Otherwise Random.Range(1, 3) on ints gives 1 or 2 with equal odds.
                    if (skillIndex == 0)
                    {
                        if (thisUnit.Life < 2500)
                        {
                            skillIndex = 2;
                        }
                        else
                        {
                            skillIndex = UnityEngine.Random.Range(1, 3);

                        }
                    }

                    // This branch does not advance skill1CdTimer; AreaSpots does once it runs
                    // through UseSkill. Until then the branch is entered every frame, and only the
                    // currAnim test holds it back.
                    if (skillIndex == 1 && thisUnit.animationHandler.currAnim != "cast02")
                    {
                        thisUnit.agressive = false;
                        thisUnit.PerceptionDistance = 0f;
                        usingSkill = true;
                        thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, SkillDone, UseSkill);
                        UnitAudioSource.PlayOneShot(NecromancerFirerainClips[UnityEngine.Random.Range(0, NecromancerFirerainClips.Count)]);
                        Debug.Log("cast");
                    }
                    else if (skillIndex == 2)
                    {
                        thisUnit.agressive = false;
                        thisUnit.PerceptionDistance = 0f;
                        if (waitForCast < Time.time && !usingSkill)
                        {
                            // Slam wind-up: the AreaSlam circle spawns now and the Special plays
                            // 2.9 s later.
                            waitForCast = Time.time + 2.9f;
                            AreaSlam();
                            thisUnit.animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.Once);
                            thisUnit.ClearTasks();
                            usingSkill = true;
                            thisUnit.AddTask(new MoveTask(thisUnit, thisUnit.Position), true);
                            UnitAudioSource.PlayOneShot(NecromancerFirenovaClips[UnityEngine.Random.Range(0, NecromancerFirenovaClips.Count)]);
                        }
                        if (Time.time >= waitForCast && thisUnit.animationHandler.CurrentlyPlayingType != AnimationTypes.Special)
                        {
                            // Below 2500 life the Special also gets UseSkill, so a fire-rain
                            // volley follows the slam.
                            if (thisUnit.Life < 2500)
                            {
                                thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, SkillDone, UseSkill);
                            }
                            else
                            {
                                thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, SkillDone, null);
                            }
                            skill1CdTimer = Time.time + skill1Cooldown;
                        }
                    }
                }

            }
        }

        if (thisUnit.UnitType == UnitTypes.Drowned_God && !GameData.CutSceneIsPlaying())
        {
            // Runs only while the god can't be damaged and isn't already casting.
            if (!casting && !thisUnit.killable)
            {
                // The nova starts only if the loop reaches the last tentacle without finding an
                // active one, so every tentacle must be inactive. An empty list never triggers it.
                foreach (Unit u in tentacles)
                {
                    if (u.gameObject.activeSelf)
                    {
                        break;
                    }
                    else if (u == tentacles[tentacles.Count - 1])
                    {
                        casting = true;
                        StartCoroutine("StartGodCast");
                        StartCoroutine("HandleDialog");
                    }
                }

                if (firstTime)
                {
                    skill1CdTimer = Time.time + 10f;
                    skill2CdTimer = Time.time + 15f;
                    firstTime = false;
                }
                else if (Time.time >= skill1CdTimer && GetTargetsInRangeFromUnitsAndBuildings(190).Count > 0)
                {
                    StartCoroutine("AreaSpotsDG");
                }
                else if (Time.time >= skill2CdTimer && GetTargetsInRangeFromUnitsAndBuildings(190).Count > 0)
                {
                    Summon();
                    skill2CdTimer = Time.time + skill2Cooldown;
                }
            }

            // The vulnerable phase ends early once 35% of maxLife is lost after it began. With
            // maxLife 10000 and hpNow 8000, SkillDone runs when Life falls to 4500 or below.
            if (thisUnit.animationHandler.CurrentlyPlayingType == AnimationTypes.Special2 && thisUnit.Life <= hpNow - (thisUnit.maxLife * 0.35))
            {
                SkillDone();
            }

            // Tint toward (1, 0.5, 1) while killable and back to white otherwise. At a rate of
            // 0.34 per second each fade takes about 2.9 s from startT. The green channel test
            // stops the lerp once it has reached its end.
            Material m = model.GetComponent<Renderer>().material;
            if (thisUnit.killable && m.color.g > 0.5f)
            {
                m.color = Color.Lerp(new Color(1, 1, 1), new Color(1, 0.5f, 1), (Time.time - startT) * 0.34f);
            }
            else if (!thisUnit.killable && m.color.g < 1)
            {
                m.color = Color.Lerp(new Color(1, 0.5f, 1), new Color(1, 1, 1), (Time.time - startT) * 0.34f);
            }
        }
        else
        if (thisUnit.UnitType == UnitTypes.Drowned_God && thisUnit.Life <= 0f)
        {
            // After death the model still fades back to white, from the last startT.
            model.GetComponent<Renderer>().material.color = Color.Lerp(new Color(1, 0.5f, 1), new Color(1, 1, 1), (Time.time - startT) * 0.34f);
        }
    }

    /// <summary>
    /// Starts the nova; the first cast waits godFirstWait before anything else happens. The Special
    /// animation's end calls EndGodCast.
    /// </summary>
    public IEnumerator StartGodCast()
    {
        if (firstCast )
        {
            yield return new WaitForSeconds(godFirstWait);
            firstCast = false;

        }

        if (DrownedGodNovaClips.Count > 0)
        {
            UnitAudioSource.PlayOneShot(DrownedGodNovaClips[UnityEngine.Random.Range(0, DrownedGodNovaClips.Count)]);
        }

        // Both circles appear at castPoint, not at the boss position.
        Instantiate(aoeCircle, castPoint.position, Quaternion.identity);
        Instantiate(aoeCircle2, castPoint.position, Quaternion.identity);
        thisUnit.agressive = false;
        thisUnit.PerceptionDistance = 0f;
        thisUnit.animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.Once);
        thisUnit.ClearTasks();
        usingSkill = true;
        thisUnit.AddTask(new MoveTask(thisUnit, transform.position), true);
        thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, EndGodCast, null);
    }

    /// <summary>
    /// Opens the vulnerable phase. killable goes true and hpNow records life for the 35% check in
    /// Update. Special2 runs until it ends or that damage limit is reached, and either way
    /// SkillDone follows.
    /// </summary>
    public void EndGodCast()
    {
        if (firstWeak)
        {
            // advisorDialogs needs at least three entries; index 2 only plays after the first
            // nova.
            advisorDialogs[2].StartCoroutine("Do");
            firstWeak = false;
        }
        startT = Time.time;
        thisUnit.killable = true;
        hpNow = thisUnit.Life;
        casting = false;
        thisUnit.animationHandler.PlayAnimation(AnimationTypes.Idle, AnimationStates.Once);
        thisUnit.ClearTasks();
        thisUnit.AddTask(new MoveTask(thisUnit, transform.position), true);
        thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special2, AnimationStates.Once, SkillDone, null);
    }

    /// <summary>
    /// Shared end callback for every cast: restores aggression and perception, resets skillIndex
    /// and clears tasks. startT is reset here so the Drowned God's fade back to white starts now.
    /// </summary>
    public void SkillDone()
    {
        usingSkill = false;
        thisUnit.agressive = true;
        startT = Time.time;
        thisUnit.PerceptionDistance = thisUnit.PerceptionCopy;
        thisUnit.animationHandler.PlayAnimation(AnimationTypes.BattleIdle, AnimationStates.LoopRandom, true);
        thisUnit.ClearTasks();
        skillIndex = 0;
        Debug.Log("done");

        if (thisUnit.UnitType == UnitTypes.Drowned_God && thisUnit.Life > 0f)
        {
            // While the Drowned God is alive, SkillDone brings the tentacles back and makes it
            // immune again. This restarts the cycle, because Update waits for all tentacles to go
            // inactive.
            StartCoroutine("EnableTentacles");
            thisUnit.killable = false;
        }
    }

    public IEnumerator EnableTentacles()
    {
        // Tentacles are reactivated one by one, 1.2 s apart, in list order.
        foreach (Unit u in tentacles)
        {
            u.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.2f);
        }
    }

    public IEnumerator HandleDialog()
    {
        // phase goes 1, 2, 3, 1, …, so myDialogs needs three entries.
        phase++;

        if (phase > 3)
        {
            phase = 1;
        }

        myDialogs[phase - 1].StartCoroutine("Do");

        // StartGodCast yields before it clears firstCast, so the HandleDialog started in the same
        // frame still sees it true. The advisor lines play 7 s and 13 s into the first nova only.
        if (firstCast)
        {
            yield return new WaitForSeconds(7);            
            advisorDialogs[0].StartCoroutine("Do");
            yield return new WaitForSeconds(6);
            advisorDialogs[1].StartCoroutine("Do");
        }
    }

    public void UseSkill()
    {
        StartCoroutine("AreaSpots");
    }

    public void AreaSlam()
    {
        skillGO = Instantiate(aoeCircle2, thisUnit.Position, Quaternion.identity);
        skillGO.GetComponent<AoeSkill>().user = thisUnit;
    }
    /// <summary>
    /// Same circle as AreaSlam, but with a random yaw; Pull runs it through Invoke 0.5 s after the
    /// pull begins.
    /// </summary>
    public void AreaSlam2()
    {
        skillGO = Instantiate(aoeCircle2, thisUnit.Position, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0));
        skillGO.GetComponent<AoeSkill>().user = thisUnit;
    }

    public void GiantSmash()
    {
        skillGO = Instantiate(aoeCircle, thisUnit.Position, thisUnit.transform.rotation);
        skillGO.GetComponent<AoeSkill>().user = thisUnit;
        // The smash circle is placed 8 units ahead of the boss along its facing. The boss was just
        // turned with LookAt toward the target group.
        skillGO.transform.position = skillGO.transform.position + transform.forward * 8;

        if (ArkanothSmashClips.Count > 0)
        {
            UnitAudioSource.PlayOneShot(ArkanothSmashClips[UnityEngine.Random.Range(0, ArkanothSmashClips.Count)]);
        }
    }

    /// <summary>
    /// Drops a bomb at a random spawn point aimed at a random enemy unit within 190. If no units
    /// are in range no bomb is dropped, even though the caller only checked that units or
    /// buildings are present.
    /// </summary>
    public void Summon()
    {
        if (ability4 == null)
        {
            return;
        }

        List<Unit> targets = GetTargetsInRange(190);
        if (targets.Count == 0)
        {
            return;
        }

        // spawnPos must have at least one entry; the spawn point and the target are drawn
        // independently.
        int index = UnityEngine.Random.Range(0, spawnPos.Count);
        GameObject bomb = Instantiate(ability4, spawnPos[index].position, Quaternion.identity);
        index = UnityEngine.Random.Range(0, targets.Count);
        bomb.GetComponent<ChalaBomb>().thisTarget = targets[index];
        bomb.GetComponent<ChalaBomb>().Init();
    }

    public void SkeletonSwing()
    {
        // Aligned with the boss's facing. No user is set on the AoeSkill here.
        skillGO = Instantiate(aoeCircle2, thisUnit.Position, thisUnit.transform.rotation);
        if (effect != null)
        {
            effect.Play();
        }
    }

    /// <summary>
    /// Places hitAmount spots by rejection sampling, then drops one circle per spot. Necromancer2
    /// seeds its own position as a spot; spotsPlaced doesn't count the seed, so it gets hitAmount +
    /// 1 circles. Other types restart skill 1's cooldown here at once.
    /// </summary>
    public IEnumerator AreaSpots()
    {
        List<Vector3> spots = new List<Vector3>();

        //add first spot
        if (thisUnit.UnitType == UnitTypes.Necromancer2)
        {
            spots.Add(myTransform.position);
        }
        else
        {
            skill1CdTimer = Time.time + skill1Cooldown;
        }


        int spotsPlaced = 0;
        int failSafe = 0;
        // Each try picks a point in a square of side 2 * skillRange around the boss, 15 units up.
        // The point is kept only if it is more than 2 * hitRadius + hitGap from every kept spot.
        // With hitRadius 10 and hitGap 5 that is 25. After 1000 tries the coroutine ends without
        // spawning anything.
        while (spotsPlaced < hitAmount)
        {
            int spotsChecked = 0;
            failSafe++;
            if (failSafe >= 1000)
            {
                yield break;
            }
            Vector3 newSpot = new Vector3(UnityEngine.Random.Range(myTransform.position.x - skillRange, myTransform.position.x + skillRange), myTransform.position.y + 15, UnityEngine.Random.Range(myTransform.position.z - skillRange, myTransform.position.z + skillRange));
            if (spots.Count == 0)
            {
                spots.Add(newSpot);
                spotsPlaced++;
                Debug.Log("Eka possu " + spotsPlaced);
            }
            else
            {
                // The new spot is added on the last comparison, followed by break, so the list is
                // never changed while the foreach continues.
                foreach (Vector3 toCheck in spots)
                {
                    spotsChecked++;
                    if (Vector3.Distance(newSpot, toCheck) <= (hitRadius * 2f) + hitGap)
                    {
                        break;
                    }
                    else if (spotsChecked == spots.Count)
                    {
                        spots.Add(newSpot);
                        spotsPlaced++;
                        Debug.Log("Possuja lissee " + spotsPlaced);
                        break;
                    }
                }
            }
        }
        // The Necromancer also drops a circle straight on each player 0 group between 15 and 35
        // units away. These circles are spawned at once, before the delayed spots.
        if (thisUnit.UnitType == UnitTypes.Necromancer)
        {
            foreach (UnitGroup g in GameData.players[0].GetUnitGroups())
            {
                if (g != null )
                {
                    if(Vector3.Distance(g.transform.position, myTransform.position) > 15f && Vector3.Distance(g.transform.position, myTransform.position) < 35f)
                    {
                        Debug.Log("in range");
                        GameObject aoe = Instantiate(aoeCircle, g.transform.position, Quaternion.identity);
                        aoe.GetComponent<AoeSkill>().user = thisUnit;
                        aoe.GetComponentInChildren<Projector>().orthographicSize = hitRadius;
                    }                  
                }
            }
        }

        foreach (Vector3 spot in spots)
        {
            RaycastHit hit;
            //to find the ground
            if (Physics.Raycast(new Ray(spot, Vector3.down), out hit, 300f, 1 << groundLayer))
            {
                GameObject aoe = Instantiate(aoeCircle, hit.point, Quaternion.identity);
                aoe.GetComponent<AoeSkill>().user = thisUnit;
                aoe.GetComponentInChildren<Projector>().orthographicSize = hitRadius;
            }

            // hitDelay spaces the circles out in time, including after the last one.
            if (hitDelay > 0f)
            {
                yield return new WaitForSeconds(hitDelay);
            }
        }
    }

    /// <summary>
    /// Same sampling as AreaSpots, but the square centers on a random enemy unit or building within
    /// 190, raised 15 units. It spawns aoeCircle3. The center spot is seeded, so later spots must
    /// clear it.
    /// </summary>
    public IEnumerator AreaSpotsDG()
    {
        List<Vector3> spots = new List<Vector3>();

        skill1CdTimer = Time.time + skill1Cooldown;
        Debug.Log("ASDASDASDASDASDGASDFH");
        // With no targets, middleSpot stays at the world origin and the square is centered there.
        Vector3 middleSpot = Vector3.zero;
        //add first spot
        List<HiveObject> targets = GetTargetsInRangeFromUnitsAndBuildings(190);
        if (targets.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, targets.Count);
            middleSpot = targets[index].transform.position;
            middleSpot = new Vector3(middleSpot.x, middleSpot.y + 15, middleSpot.z);
            spots.Add(middleSpot);
        }

        int spotsPlaced = 0;
        int failSafe = 0;
        while (spotsPlaced < hitAmount)
        {
            int spotsChecked = 0;
            failSafe++;
            if (failSafe >= 1000)
            {
                yield break;
            }
            Vector3 newSpot = new Vector3(UnityEngine.Random.Range(middleSpot.x - skillRange, middleSpot.x + skillRange), middleSpot.y, UnityEngine.Random.Range(middleSpot.z - skillRange, middleSpot.z + skillRange));
            if (spots.Count == 0)
            {
                spots.Add(newSpot);
                spotsPlaced++;
                Debug.Log("Eka possu " + spotsPlaced);
            }
            else
            {
                foreach (Vector3 toCheck in spots)
                {
                    spotsChecked++;
                    if (Vector3.Distance(newSpot, toCheck) <= (hitRadius * 2f) + hitGap)
                    {
                        break;
                    }
                    else if (spotsChecked == spots.Count)
                    {
                        spots.Add(newSpot);
                        spotsPlaced++;
                        Debug.Log("Possuja lissee " + spotsPlaced);
                        break;
                    }
                }
            }
        }


        foreach (Vector3 spot in spots)
        {
            RaycastHit hit;
            //to find the ground
            if (Physics.Raycast(new Ray(spot, Vector3.down), out hit, 300f, 1 << groundLayer))
            {
                GameObject aoe = Instantiate(aoeCircle3, hit.point, Quaternion.identity);
                aoe.GetComponent<AoeSkill>().user = thisUnit;
                aoe.GetComponentInChildren<Projector>().orthographicSize = hitRadius;
            }

            if (hitDelay > 0f)
            {
                yield return new WaitForSeconds(hitDelay);
            }
        }
    }

    /// <summary>
    /// The cooldown restarts even when no group is found. Among player 0 groups within 40, the
    /// comparison keeps the one farthest from the boss.
    /// </summary>
    public void PoisonPool()
    {
        skill1CdTimer = Time.time + skill1Cooldown;
        UnitGroup target = null;
        foreach (UnitGroup g in GameData.players[0].GetUnitGroups())
        {
            if (g != null && Vector3.Distance(g.transform.position, myTransform.position) <= 40)
            {
                if (target == null)
                {
                    target = g;
                }
                else
                if (target != null && Vector3.Distance(myTransform.position, g.transform.position) > Vector3.Distance(myTransform.position, target.transform.position))
                {
                    target = g;
                }
            }
        }
        if (target != null)
        {
            GameObject aoe = Instantiate(aoeCircle, target.transform.position, Quaternion.identity);
            aoe.GetComponentInChildren<Projector>().orthographicSize = hitRadius;
            aoe.GetComponent<AoeSkill>().user = thisUnit;
        }
    }

    /// <summary>
    /// Records every player 0 unit within 35 and its start position and clears its tasks. Update
    /// then lerps those units toward the boss.
    /// </summary>
    public void Pull()
    {
        Debug.Log("pulling!");
        // effect is used with no null check here, unlike SkeletonSwing.
        effect.Play(true);
        pullTime = Time.time;
        toPull.Clear();
        positions.Clear();
        foreach (Unit u in GameData.players[0].GetUnits())
        {
            if (u != null && Vector3.Distance(u.transform.position, myTransform.position) <= 35.0f)
            {
                toPull.Add(u);
                positions.Add(u.Position);
                u.ClearTasks();
            }
        }
        Invoke("AreaSlam2", .5f);
    }

    /// <summary>
    /// Collects live, killable, non-neutral units of every other faction within maxDistance (strict
    /// &lt;). The boss and same-faction units are skipped.
    /// </summary>
    private List<Unit> GetTargetsInRange(float maxDistance)
    {
        var targetsInRange = new List<Unit>();
        //For to find targets
        foreach (PlayerClass p in GameData.players)
        {
            if (p.faction != thisUnit.faction)
            {
                foreach (var u in GameData.players[p.index].GetUnits())
                {
                    if (u == null || u == thisUnit || u.faction == thisUnit.faction)
                    {
                        continue;
                    }

                    var currentDist = Vector3.Distance(u.transform.position, thisUnit.Position);
                    if (u.Life > 0 && !u.neutral && u.killable && currentDist < maxDistance)
                    {
                        targetsInRange.Add(u);
                    }
                }
            }
        }
        return targetsInRange;
    }

    /// <summary>
    /// As GetTargetsInRange, plus buildings of other factions with Life &gt; 0. Neutral and
    /// killable are not checked for buildings.
    /// </summary>
    private List<HiveObject> GetTargetsInRangeFromUnitsAndBuildings(float maxDistance)
    {
        var targetsInRange = new List<HiveObject>();
        //For to find targets
        foreach (PlayerClass p in GameData.players)
        {
            if (p.faction != thisUnit.faction)
            {
                foreach (var u in GameData.players[p.index].GetUnits())
                {
                    if (u == null || u == thisUnit || u.faction == thisUnit.faction)
                    {
                        continue;
                    }

                    var currentDist = Vector3.Distance(u.transform.position, thisUnit.Position);
                    if (u.Life > 0 && !u.neutral && u.killable && currentDist < maxDistance)
                    {
                        targetsInRange.Add(u);
                    }
                }

                foreach (Building b in GameData.players[p.index].GetBuildings())
                {
                    if(b == null || b.faction == thisUnit.faction)
                    {
                        continue;
                    }

                    var currentDist = Vector3.Distance(b.transform.position, thisUnit.Position);
                    if(b.Life > 0 && currentDist < maxDistance)
                    {
                        targetsInRange.Add(b);
                    }
                }
            }
        }
        return targetsInRange;
    }

    /// <summary>
    /// Runs on every enable, so each reactivation delays both skills by 10 s. On the first
    /// activation it runs before Start.
    /// </summary>
    private void OnEnable()
    {
        skill1CdTimer = Time.time + 10f;
        skill2CdTimer = Time.time + 10f;
    }
}

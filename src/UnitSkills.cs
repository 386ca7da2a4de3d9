/*
 * Runs a unit's skills each frame. While the unit leads the selected group, it reads skill hotkeys
 * and mouse clicks and shows a targeting circle. Once a clicked ground point or enemy lies within
 * cast range, it applies the matching effect. Which branches run depends on the serialized Skills
 * flag mask, tested through HasSkill. Readiness works by timestamps: a cast clears skillNReady and
 * sets skillNCdTime to Time.time plus the cooldown, and Update sets the flag again once that time
 * passes. Targeting passes through shared fields: a key or ClickSkillN sets usingSkillN and shows
 * the circle, a left click stores hitPos and groundClicked, and the cast checks later in Update
 * consume and clear them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitSkills : MonoBehaviour
{
    [SerializeField]
    [EnumFlags]
    private Skills skills;

    private Unit thisUnit;

    private Transform myTransform;

    /// <summary>
    /// The last floor point clicked while the circle was shown. The casts read it, and so do
    /// LayEggs, LayEggs2, WaspDive and DiveDamage, which read it later, so a newer click changes
    /// where their effects land.
    /// </summary>
    private Vector3 hitPos = new Vector3(0, 0, 0);

    /// <summary>
    /// The Bolt target. It is set by a valid enemy click and read by the in-range check and by
    /// FireAProjectile.
    /// </summary>
    private Transform enemyUnit;

    /// <summary>
    /// Holds a layer index, not a mask. Raycasts shift it as 1 &lt;&lt; groundLayer.
    /// </summary>
    private int groundLayer;

    /// <summary>
    /// The reach for the skill1 casts. The Heal, Resurrect, Dive, worker Spawn, Plague and Bolt
    /// checks compare against this value; if the unit is farther away, a MoveTask walks it closer
    /// first.
    /// </summary>
    public float castRange = 30f;

    public float castRange2 = 20f;
    public float aoeRadius = 13f;
    public float aoeRadius2 = 10f;

    /// <summary>
    /// Radius of the BuffAura check. It is not public, so only this value applies.
    /// </summary>
    private float auraRange = 30f;

    public float skill1Cooldown;
    public float skill2Cooldown;

    public float skill3Cooldown;

    /// <summary>
    /// Time.time values after which Update sets the matching skillNReady flag back to true.
    /// </summary>
    [HideInInspector] public float skill1CdTime;
    [HideInInspector] public float skill2CdTime;
    [HideInInspector] public float skill3CdTime;
    /// <summary>
    /// The Time.time at which the Acid effect ends. Update then clears skillActive and stops the
    /// particles.
    /// </summary>
    [HideInInspector] public float skillDurationTime;

    public bool skill1Ready;
    public bool skill2Ready;
    public bool skill3Ready;

    [HideInInspector] public bool usingSkill1;
    [HideInInspector] public bool usingSkill2;
    [HideInInspector] public bool usingSkill3;

    /// <summary>
    /// True while the Bolt or Dive sequence runs. SkillDone clears it.
    /// </summary>
    public bool usingSkill;

    /// <summary>
    /// While true and the circle is shown, Update tests the cursor's ground point against the A*
    /// grid every frame and updates blocked.
    /// </summary>
    public bool checkNodes;

    public bool blocked;

    private List<Unit> myUnits;

    private List<UnitGroup> myGroups;

    /// <summary>
    /// Set by a floor hit on left click. It is cleared by the cast that consumes it or by a right
    /// click.
    /// </summary>
    bool groundClicked;

    private AdvisorAudio advisor;

    /// <summary>
    /// Bolt target mode. While true, a left click is read as a unit pick instead of a ground pick.
    /// </summary>
    private bool targetCursor;

    /// <summary>
    /// Marks that a Bolt target was picked and the in-range check may fire.
    /// </summary>
    private bool targetClicked;

    public float castRange3;
    public float aoeRadius3;

    public bool skillActive;

    public float skillDuration;

    public GameObject effect;

    public GameObject effect2;

    public GameObject effect3;

    /// <summary>
    /// The dig-up visuals are kept in fields so that DigUpEnd, called back by the animation, can
    /// destroy them.
    /// </summary>
    GameObject buildingDigHole;

    GameObject workerDigUpParticle;

    private Unit spawnedWorker;

    private void Start()
    {
        myTransform = transform;

        thisUnit = GetComponent<Unit>();

        // The "Floor" layer index is resolved once, here. Ground raycasts in Update and CheckAstar
        // depend on it.
        groundLayer = LayerMask.NameToLayer("Floor");

        // The advisor is looked up only for units with Spawn or SpawnNestling. Every food or
        // population warning below is reached only through one of those skills.
        if (HasSkill(Skills.Spawn) || HasSkill(Skills.SpawnNestling))
            advisor = GameObject
                .Find("Advisor")
                .GetComponent<AdvisorAudio>();
    }

    private void Update()
    {
        // Cancel targeting
        if (Controls.tabKey == true && AoeCircle.instance.circle.enabled == true)
        {
            // Tab, while the circle is shown, drops the pending skill choices and hides the
            // circle.
            usingSkill1 = false;
            usingSkill2 = false;
            usingSkill3 = false;
            AoeCircle.instance.circle.enabled = false;
            checkNodes = false;
        }
        // Check Astar
        if (AoeCircle.instance.circle.enabled == true && checkNodes == true)
        {
            // An unwalkable or off-grid cursor point turns the circle red and sets blocked.
            // Blocked stops the left click from registering a point and stops the spawn casts.
            if (CheckAstar() == false)
            {
                AoeCircle.instance.circle.material.color = Color.red;
                blocked = true;
            }
            else
            {
                AoeCircle.instance.ResetColor();
                blocked = false;
            }
        }
        // Example: skill1Cooldown 8 cast at Time.time 100 gives skill1CdTime 108. The first frame
        // with Time.time above 108 makes the skill ready again.
        if (Time.time > skill1CdTime && skill1Ready == false)
        {
            skill1Ready = true;
        }
        if (Time.time > skill2CdTime && skill2Ready == false)
        {
            skill2Ready = true;
        }
        if (Time.time > skill3CdTime && skill3Ready == false)
        {
            skill3Ready = true;
        }
        if (Time.time > skillDurationTime && skillActive == true)
        {
            skillActive = false;
            effect.GetComponent<ParticleSystem>().Stop();
            effect.GetComponentInChildren<ParticleSystem>().Stop();
        }

        // Every frame the aura marks player 0's units inside auraRange, except the caster; each
        // unit clears its own mark once it has read it.
        if (HasSkill(Skills.BuffAura))
        {
            // Each frame the units list is fetched again. Null entries are skipped, so units
            // destroyed since the last frame do no harm.
            myUnits = GameData.players[0].GetUnits();
            foreach (Unit item in myUnits)
            {
                if (item == null)
                    continue;
                if (Vector3.Distance(myTransform.position, item.transform.position) <= auraRange && item != thisUnit)
                {
                    item.inAura = true;
                }
            }
        }

        // Check if you were selected
        if (UnitSelection.selectedGroup != null && UnitSelection.selectedGroup.UnitCount > 0 && thisUnit == UnitSelection.selectedGroup.Units[0] )
        {
            // Clear skill if right click is pressed
            if (Input.GetMouseButtonDown(1))
            {
                // Right click clears only the ground pick and node checking. usingSkillN and the
                // circle stay as they are.
                groundClicked = false;
                checkNodes = false;
            }

            // Check if skill1 is pressed and ready
            if (Controls.skill1 && skill1Ready)
            {
                // && binds tighter than ||. The test therefore reads: Heal, or Dive with the
                // diveGot upgrade, or Spawn while not Frozen, or AttackSwap.
                if (
                    HasSkill(Skills.Heal) || (
                        HasSkill(Skills.Dive) && UpgradeButtons.Instance.diveGot) ||
                        HasSkill(Skills.Spawn) &&
                        !thisUnit.Frozen ||
                        HasSkill(Skills.AttackSwap)
                    )
                {
                    // A worker spawn costs 10 food and one population slot. Example: population 19
                    // with cap 20 passes (20 >= 20), while 20 of 20 fails and plays the cap
                    // warning.
                    if (HasSkill(Skills.Spawn) &&
                    GameData.players[0].HasFood(10) && GameData.players[0].populationCap >= GameData.players[0].population + 1)
                    {
                        checkNodes = true;
                        AoeCircle.instance.ShowCircle(aoeRadius);
                        usingSkill1 = true;
                        usingSkill2 = false;
                        usingSkill3 = false;
                    }
                    else if (!GameData.players[0].HasFood(10) && HasSkill(Skills.Spawn))
                        advisor.PlayNotEnoughFood();
                    else if (GameData.players[0].populationCap < GameData.players[0].population + 1 && HasSkill(Skills.Spawn))
                    {
                        advisor.PlayPopulationCapReached();
                    }
                    else if (HasSkill(Skills.AttackSwap))
                    {
                        // AttackSwap needs no target. It toggles at once through ClickSkill1, and
                        // neither path starts a cooldown.
                        ClickSkill1();
                    }
                    else
                    {
                        // Heal and Dive end up here. They wait for a ground click inside the
                        // circle.
                        AoeCircle.instance.ShowCircle(aoeRadius);
                        usingSkill1 = true;
                        usingSkill2 = false;
                        usingSkill3 = false;
                    }
                }
            }

            if (Controls.skill2 && skill2Ready)
            {
                // Read with && first: Resurrect with the ressGot upgrade, or Spawn while not
                // Frozen, or SpawnNestling.
                if (
                    HasSkill(Skills.Resurrect) &&
                    UpgradeButtons.Instance.ressGot ||
                    HasSkill(Skills.Spawn) &&
                    !thisUnit.Frozen ||
                    HasSkill(Skills.SpawnNestling))
                {
                    // A squad spawn costs 50 food and five population slots.
                    if (HasSkill(Skills.Spawn) &&
                        GameData.players[0].HasFood(50) && GameData.players[0].populationCap >= GameData.players[0].population + 5)
                    {
                        checkNodes = true;
                        AoeCircle.instance.ShowCircle(aoeRadius);
                        usingSkill2 = true;
                        usingSkill1 = false;
                        usingSkill3 = false;
                    }
                    else if (!GameData.players[0].HasFood(50) && HasSkill(Skills.Spawn))
                        advisor.PlayNotEnoughFood();
                    else if (GameData.players[0].populationCap < GameData.players[0].population + 5 && HasSkill(Skills.Spawn))
                    {
                        advisor.PlayPopulationCapReached();
                    }
                    else if (HasSkill(Skills.SpawnNestling))
                    {
                        // SpawnNestling takes no target. ClickSkill2 carries it out right away.
                        ClickSkill2();
                    }
                    else
                    {
                        // Resurrect ends up here and waits for a ground click.
                        AoeCircle.instance.ShowCircle(aoeRadius);
                        usingSkill2 = true;
                        usingSkill1 = false;
                        usingSkill3 = false;
                    }
                }
            }

            // Skill3 is only handled for Spawn units. It costs 50 food and three population slots.
            if (Controls.skill3 && skill3Ready && HasSkill(Skills.Spawn) && !thisUnit.Frozen)
            {
                if (HasSkill(Skills.Spawn) &&
                        GameData.players[0].HasFood(50) && GameData.players[0].populationCap >= GameData.players[0].population + 3)
                {
                    checkNodes = true;
                    AoeCircle.instance.ShowCircle(aoeRadius);
                    usingSkill3 = true;
                    usingSkill1 = false;
                    usingSkill2 = false;
                }
                else if (!GameData.players[0].HasFood(50) && HasSkill(Skills.Spawn))
                    advisor.PlayNotEnoughFood();
                else if (GameData.players[0].populationCap < GameData.players[0].population + 3 && HasSkill(Skills.Spawn))
                {
                    advisor.PlayPopulationCapReached();
                }
                else
                {
                    AoeCircle.instance.ShowCircle(aoeRadius);
                    usingSkill3 = true;
                    usingSkill1 = false;
                    usingSkill2 = false;
                }
            }


            // A ground pick for any circle skill. Bolt target mode is excluded because it uses its
            // own unit pick below.
            if (AoeCircle.instance.circle.enabled && Input.GetMouseButtonDown(0) && !targetCursor)
            {
                if (checkNodes && blocked)
                {
                    // This returns from Update entirely. Every cast check below is skipped for
                    // this frame.
                    return;
                }


                RaycastHit hit;
                // Only the Floor layer is hit, out to 300 units. A miss leaves hitPos and
                // groundClicked unchanged.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300f, 1 << groundLayer))
                {
                    hitPos = hit.point;
                    groundClicked = true;
                    StartCoroutine(HideCircle());

                }
                // Beyond range, the unit only walks toward the point. The cast blocks after the
                // selection check fire on a later frame once it is close enough.
                if (usingSkill1 && Vector3.Distance(myTransform.position, hit.point) >= castRange)
                {
                    thisUnit.AddTask(new MoveTask(thisUnit, hit.point));
                }
                else if (usingSkill2 && Vector3.Distance(myTransform.position, hit.point) >= castRange2)
                {
                    thisUnit.AddTask(new MoveTask(thisUnit, hit.point));
                }
                else if (usingSkill3 && Vector3.Distance(myTransform.position, hit.point) >= castRange3)
                {
                    thisUnit.AddTask(new MoveTask(thisUnit, hit.point));
                }


            }

            // Acid has no target. It starts at once and runs for skillDuration, while the cooldown
            // runs separately.
            if (Controls.skill1 && skill1Ready && HasSkill(Skills.Acid) && UpgradeButtons.Instance.acidGot)
            {
                skill1Ready = false;
                skill1CdTime = Time.time + skill1Cooldown;
                skillActive = true;
                skillDurationTime = Time.time + skillDuration;
                effect.GetComponent<ParticleSystem>().Play();
                effect.GetComponentInChildren<ParticleSystem>().Play();
            }

            if (Controls.skill1 && skill1Ready && HasSkill(Skills.Taunt))
            {
                Taunt();
            }


            // Bolt enters target mode: attack cursor on, and the circle shown with radius 0.
            if (Controls.skill1 && skill1Ready && HasSkill(Skills.Bolt))
            {
                targetCursor = true;
                usingSkill1 = true;
                UnitSelection.Instance.SetCursor(UnitSelection.Instance.attackCursor, new Vector2(30f, 30f));
                AoeCircle.instance.ShowCircle(0);
            }

            if (targetCursor && Input.GetMouseButtonDown(0))
            {
                StartCoroutine(HideCircle());
                RaycastHit hit2;
                // The pick raycasts against the "Unit" layer.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit2, 300f, 1 << LayerMask.NameToLayer("Unit")))
                {
                    Unit target = hit2.transform.gameObject.GetComponent<Unit>();
                    // Only another player's unit becomes the target. Clicking an own unit leaves
                    // Bolt mode instead.
                    if (target != null && target.Player != thisUnit.Player)
                    {
                        enemyUnit = target.transform;
                        targetClicked = true;



                        // Beyond castRange, the unit walks to the clicked point. The in-range
                        // check below fires once it arrives.
                        if (usingSkill1 && Vector3.Distance(myTransform.position, enemyUnit.position) >= castRange)
                        {
                            thisUnit.AddTask(new MoveTask(thisUnit, hit2.point));
                        }
                    }
                    else
                    {
                        targetCursor = false;
                        usingSkill1 = false;
                    }
                }
            }
        }

            // In cast range
            if (enemyUnit != null && Vector3.Distance(myTransform.position, enemyUnit.position) <= castRange && targetClicked == true && usingSkill1 && HasSkill(Skills.Bolt))
            {
                // This block and the casts after it sit outside the selection check. A unit that
                // was sent walking still fires after it has been deselected.
                skill1Ready = false;
                skill1CdTime = Time.time + skill1Cooldown;

                usingSkill1 = false;
                targetClicked = false;
                targetCursor = false;

                thisUnit.ClearTasks();

                // Aggression and perception are switched off so that automatic targeting does not
                // interrupt the cast. SkillDone restores them from PerceptionCopy.
                thisUnit.agressive = false;
                thisUnit.PerceptionDistance = 0;
                usingSkill = true;
                // After the tasks are cleared, the unit is given a move to its own position, so it
                // stays where it is during the animation.
                thisUnit.AddTask(new MoveTask(thisUnit, myTransform.position));

                // The animation calls FireAProjectile at its event and SkillDone when it finishes.
                thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, SkillDone, FireAProjectile, false);
                effect.GetComponent<ParticleSystem>().Play();
            }

            if (Vector3.Distance(myTransform.position, hitPos) <= castRange
                && groundClicked && usingSkill1
                && HasSkill(Skills.Heal))
            {
                // The spawned HealingAoe gets the caster as its user.
                Instantiate(effect, hitPos, Quaternion.identity).GetComponent<HealingAoe>().user = thisUnit;

                skill1Ready = false;
                skill1CdTime = Time.time + skill1Cooldown;

                thisUnit.ClearTasks();

                groundClicked = false;
                usingSkill1 = false;
                    
            }
            
            if (Vector3.Distance(myTransform.position, hitPos) <= castRange
                && groundClicked && usingSkill2
                && HasSkill(Skills.Resurrect))
            {
                // Resurrect refills every player-0 group near hitPos up to its groupCapacity.
                // Example: a group holding 3 of 8 gets 5 new units, and unitsRessed rises by 5.
                int unitsRessed = 0;
                myGroups = GameData.players[0].GetUnitGroups();
                foreach (UnitGroup item in myGroups)
                {
                    if (item == null) continue;
                    if (Vector3.Distance(item.transform.position, hitPos) <= aoeRadius && item.UnitCount < item.groupCapacity)
                    {

                        while (item.UnitCount < item.groupCapacity)
                        {
                            // The while loop ends only if each InstantiateUnit call raises
                            // UnitCount. The current count doubles as the slot index.
                            var u = item.InstantiateUnit(item.UnitCount, item.transform.position);
                            var rez = Instantiate(effect2, u.transform.position, Quaternion.identity);
                            unitsRessed++;
                            rez.transform.Rotate(-90f, 0f, 0f);
                            rez.transform.parent = u.transform;
                            if (item.Selected)
                                u.Select();
                        }

                        // Groups with no tasks are given a move to their own position.
                        if (item.HasTasks() == false)
                        {
                            item.AddMoveTask(item.transform.position);
                        }
                    }
                }

                // Steam achievement for raising 20 or more units in one cast.
                if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null && unitsRessed >= 20)
                {
                    SteamStatsAndAchievements.instance.MedicRessDone();
                }

                skill2Ready = false;
                skill2CdTime = Time.time + skill2Cooldown;

                thisUnit.ClearTasks();

                groundClicked = false;
                usingSkill2 = false;
                    
            }

            if (Vector3.Distance(myTransform.position, hitPos) <= castRange
                && groundClicked && usingSkill1
                && HasSkill(Skills.Dive))
            {
                // The flags are cleared at once, so this block runs once per click. Whether the
                // dive happens is decided by WaspStart one second later.
                groundClicked = false;
                usingSkill1 = false;
            
                thisUnit.agressive = false;
                thisUnit.PerceptionDistance = 0;
                usingSkill = true;

                thisUnit.pathfindingAgent.SetPath(hitPos);

                // Invoke looks up the method by its name string. Renaming WaspStart would stop the
                // call without a compile error.
                Invoke("WaspStart", 1f);
                Debug.Log("cast");
            }

            if (Vector3.Distance(myTransform.position, hitPos) <= castRange
                && groundClicked && usingSkill1
                && HasSkill(Skills.Spawn) && !blocked && GameData.players[0].HasFood(10)
                && GameData.players[0].populationCap >= GameData.players[0].population + 1)
            {
                // Food and population are paid before the worker exists. The worker group is
                // created hidden, and SpawnWorker reveals its unit after one second.
                GameData.players[0].RemoveFood(10);		
                GameData.players[0].population += 1;

                Transform newUnit = Instantiate(UnitConstructionManager
                    .Instance.UnitPrefabsByType[UnitGroupTypes.Worker],
                    hitPos, Quaternion.identity);

                // These flags are set right after Instantiate, before SpawnWorker runs.
                newUnit.GetComponent<UnitGroup>().createdByScript = true;
                newUnit.GetComponent<UnitGroup>().Player = 0;
                newUnit.GetComponent<UnitGroup>().hideUnitOnSpawn = true;
                thisUnit.amountSpawned++;

                StartCoroutine(SpawnWorker(newUnit));

                skill1Ready = false;
                skill1CdTime = Time.time + skill1Cooldown;

                thisUnit.ClearTasks();

                groundClicked = false;
                usingSkill2 = false;

                checkNodes = false;
            }

            if (Vector3.Distance(myTransform.position, hitPos) <= castRange2
                && groundClicked && usingSkill2
                && HasSkill(Skills.Spawn) && !blocked && GameData.players[0].HasFood(50)
                && GameData.players[0].populationCap >= GameData.players[0].population + 5)
            {
                GameData.players[0].RemoveFood(50);
                GameData.players[0].population += 5;
                // The queued squad counts with the existing LegionnaireSquad groups toward the
                // squad caps checked here and in UnitSkillsGUI.
                GameData.players[0].unitQueue[(int)UnitGroupTypes.LegionnaireSquad] += 1;

                // The effect prefab is rotated 270 degrees on X.
                var vfx = Instantiate(effect, hitPos, Quaternion.identity);
                vfx.transform.rotation = Quaternion.Euler(270, 0, 0);

                // The caster leaves the selection and cannot be selected again until LayEggs runs
                // four seconds later.
                thisUnit.Deselect();
                thisUnit.Selectable = false;
                UnitSelection.selectedUnits.Remove(thisUnit);
                thisUnit.amountSpawned++;

                StartCoroutine(LayEggs());

                skill2Ready = false;
                skill2CdTime = Time.time + skill2Cooldown;

                // After a squad spawn, skill3 is locked for 10 s while hunter squads plus queued
                // ones number fewer than 3. For example, 1 existing and 1 queued
                // gives 2, so the lock applies.
                if ((GameData.players[0].GetUnitGroups(UnitGroupTypes.HunterSquad).Count + GameData.players[0].unitQueue[(int)UnitGroupTypes.HunterSquad] < 3) && skill3Ready)
                {
                    // This only pushes the timestamp. Update sets skill3Ready back to true once
                    // the 10 s pass.
                    skill3CdTime = Time.time + 10f;
                    skill3Ready = false;
                }

                thisUnit.ClearTasks();

                groundClicked = false;
                usingSkill2 = false;

                checkNodes = false;
            }

            if (Vector3.Distance(myTransform.position, hitPos) <= castRange3
                && groundClicked && usingSkill3
                && HasSkill(Skills.Spawn) && !blocked && GameData.players[0].HasFood(50)
                && GameData.players[0].populationCap >= GameData.players[0].population + 3)
            {
                // A hunter squad is queued rather than created here, so the cap check in the
                // skill2 block can count it.
                GameData.players[0].RemoveFood(50);
                GameData.players[0].population += 3;
                GameData.players[0].unitQueue[(int)UnitGroupTypes.HunterSquad] += 1;

                var vfx = Instantiate(effect, hitPos, Quaternion.identity);
                vfx.transform.rotation = Quaternion.Euler(270, 0, 0);

                thisUnit.Deselect();
                thisUnit.Selectable = false;
                UnitSelection.selectedUnits.Remove(thisUnit);
                thisUnit.amountSpawned++;

                // After four seconds, LayEggs2 makes the caster selectable again and spawns
                // effect3 at hitPos.
                StartCoroutine(LayEggs2());

                skill3Ready = false;
                skill3CdTime = Time.time + skill3Cooldown;

                // The mirror rule: legionnaire squads plus queued ones below 5 put
                // a 10 s lock on skill2 if it was ready.
                if ((GameData.players[0].GetUnitGroups(UnitGroupTypes.LegionnaireSquad).Count + GameData.players[0].unitQueue[(int)UnitGroupTypes.LegionnaireSquad]) < 5 && skill2Ready)
                {
                    skill2CdTime = Time.time + 10f;
                    skill2Ready = false;
                }

                thisUnit.ClearTasks();

                groundClicked = false;
                usingSkill3 = false;

                checkNodes = false;
            }

            if (Vector3.Distance(myTransform.position, hitPos) <= castRange
                && groundClicked && usingSkill1
                && HasSkill(Skills.Plague))
            {
                var plagueCloud = Instantiate(effect, hitPos, Quaternion.identity).GetComponent<PlagueAoE>();

                // The cloud radius is 0.5 smaller than the shown circle. Example: aoeRadius 13
                // gives 12.5.
                plagueCloud.skillRange = aoeRadius - 0.5f;
                plagueCloud.user = thisUnit;

                skill1Ready = false;
                skill1CdTime = Time.time + skill1Cooldown;

                thisUnit.ClearTasks();

                groundClicked = false;
                usingSkill1 = false;
            }

            if (Vector3.Distance(myTransform.position, hitPos) <= castRange2
                && groundClicked && usingSkill2
                && HasSkill(Skills.Undying))
            {
                // Undying uses effect2 and the same reduced radius.
                var undyingCloud = Instantiate(effect2, hitPos, Quaternion.identity).GetComponent<UndyingAoE>();

                undyingCloud.skillRange = aoeRadius - 0.5f;
                undyingCloud.user = thisUnit;

                skill2Ready = false;
                skill2CdTime = Time.time + skill2Cooldown;

                thisUnit.ClearTasks();

                groundClicked = false;
                usingSkill2 = false;
            }

            if (Vector3.Distance(myTransform.position, hitPos) <= castRange3
                && groundClicked && usingSkill3
                && HasSkill(Skills.BerserkRage))
            {
            // BerserkRage uses effect3, castRange3 and the skill3 timers.
            var enrageCloud = Instantiate(effect3, hitPos, Quaternion.identity).GetComponent<EnrageAoE>();

            enrageCloud.skillRange = aoeRadius - 0.5f;
            enrageCloud.user = thisUnit;

            skill3Ready = false;
            skill3CdTime = Time.time + skill3Cooldown;

            thisUnit.ClearTasks();

            groundClicked = false;
            usingSkill3 = false;
            }
    }
    private void DigUpEnd()
    {
        // Called back when the DigUp animation ends. It removes the dig visuals and gives the
        // worker back its movement and normal animation control.
        if (workerDigUpParticle != null)
        {
            Destroy(workerDigUpParticle);
        }
        if (buildingDigHole != null)
        {
            Destroy(buildingDigHole);
        }
        spawnedWorker.Frozen = false;
        spawnedWorker.AllowAnimationOverride = false;
    }
    IEnumerator SpawnWorker(Transform unit)
    {
        yield return new WaitForSeconds(1f);
        // The group was spawned with hideUnitOnSpawn, so its unit has to be activated here.
        spawnedWorker = unit.GetComponent<UnitGroup>().GetAliveUnit();
        spawnedWorker.gameObject.SetActive(true);

        spawnedWorker.Frozen = true;
        spawnedWorker.AllowAnimationOverride = true;

        buildingDigHole = Instantiate(BuildingPlacement.Instance.buildingDigHole);
        // The hole sits 0.2 units above the worker's feet. The particle sits at the top of the
        // worker's collider.
        buildingDigHole.transform.position = spawnedWorker.transform.position + Vector3.up * 0.2f;

        workerDigUpParticle = Instantiate(BuildingPlacement.Instance.workerDigUpParticle);
        workerDigUpParticle.transform.position = spawnedWorker.transform.position + Vector3.up * spawnedWorker.GetComponent<Collider>().bounds.size.y;

        spawnedWorker.animationHandler.PlayAnimation(AnimationTypes.DigUp, AnimationStates.Once, DigUpEnd);

    }

    IEnumerator LayEggs()
    {
        // Four seconds after a squad spawn, the caster is unfrozen and selectable again, and
        // effect2 appears at the current hitPos.
        yield return new WaitForSeconds(4f);
        thisUnit.Frozen = false;
        thisUnit.Selectable = true;
        var vfx = Instantiate(effect2, hitPos, Quaternion.identity);
        vfx.transform.rotation = Quaternion.Euler(270, 0, 0);
    }

    IEnumerator LayEggs2()
    {
        yield return new WaitForSeconds(4f);
        thisUnit.Frozen = false;
        thisUnit.Selectable = true;
        var vfx = Instantiate(effect3, hitPos, Quaternion.identity);
        vfx.transform.rotation = Quaternion.Euler(270, 0, 0);
    }

    private void WaspStart()
    {
        // The cooldown starts only when the path to hitPos was completed. A dive that did not
        // arrive ends through SkillDone without a cooldown.
        if (thisUnit.pathfindingAgent.completed == true)
        {
            skill1Ready = false;
            skill1CdTime = Time.time + skill1Cooldown;

            thisUnit.AddTask(new MoveTask(thisUnit, myTransform.position));
            // The unit cannot be killed from here until DiveDamage runs.
            thisUnit.killable = false;
            thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special, AnimationStates.Once, WaspDive);
            var getVfx = Instantiate(effect2, myTransform.position + new Vector3(0, 1.4f, 0), Quaternion.identity);
            getVfx.transform.rotation = Quaternion.Euler(270, 0, 0);
        }
        else
        {
            SkillDone();
        }
    }
    private void WaspDive()
    {
        // The unit is moved straight to hitPos. The second animation calls DiveDamage at its event
        // and SkillDone at its end.
        thisUnit.transform.position = hitPos;
        thisUnit.animationHandler.PlayAnimation(AnimationTypes.Special2, AnimationStates.Once, SkillDone, DiveDamage);
    }

    void DiveDamage()
    {
        Instantiate(effect, hitPos, Quaternion.identity);
        thisUnit.killable = true;
        // Every collider on the Unit layer within aoeRadius is checked. Units not owned by player
        // 0 that are killable take 40 damage.
        foreach (Collider item in Physics.OverlapSphere(hitPos, aoeRadius, 1 << LayerMask.NameToLayer("Unit")))
        {
            Unit enemyUnit = item.gameObject.GetComponent<Unit>();
            if (enemyUnit.Player != 0)
            {
                Debug.Log("hit sum doods");
                if (enemyUnit.killable == false)
                {
                    continue;
                }
                else
                {
                    enemyUnit.TakeDamage(40f, thisUnit);
                    if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null && enemyUnit.Life >= 0f && enemyUnit.UnitType != UnitTypes.Turtle)
                    {
                        SteamStatsAndAchievements.instance.WaspDone();
                    }
                }
            }
        }
    }
    public void SkillDone()
    {
        // Undoes the Bolt and Dive setup: aggression is back on, perception is restored from
        // PerceptionCopy, and the tasks are cleared.
        usingSkill = false;

        thisUnit.agressive = true;
        thisUnit.PerceptionDistance = thisUnit.PerceptionCopy;
        thisUnit.animationHandler.PlayAnimation(AnimationTypes.BattleIdle, AnimationStates.LoopRandom);
        thisUnit.ClearTasks();
        Debug.Log("Daun");
    }

    public void Taunt()
    {
        var vfx = Instantiate(effect, thisUnit.transform.position, Quaternion.identity);
        vfx.transform.rotation = Quaternion.Euler(270, 0, 0);
        skill1Ready = false;
        skill1CdTime = Time.time + skill1Cooldown;

        // For five seconds, every non-player-0 unit within aoeRadius is taunted into attacking the
        // caster. Melee is chosen over ranged.
        thisUnit.bonusTime = Time.time + 5f;

        foreach (Collider item in Physics.OverlapSphere(thisUnit.transform.position, aoeRadius, 1 << LayerMask.NameToLayer("Unit")))
        {
            if (item.gameObject.GetComponent<Unit>().Player != 0)
            {
                Unit enemyUnit = item.gameObject.GetComponent<Unit>();
                enemyUnit.tauntedTime = Time.time + 5f;

                // bonusDefense grows by 3 per enemy, and the total is added after the loop.
                // Example: from 0 with four enemies, both defense values rise by 12.
                thisUnit.bonusDefense += 3f;
                if (enemyUnit.CanDoTask(UnitTasks.Attack))
                {
                    enemyUnit.AddTask(new MeleeAttackTask(enemyUnit, thisUnit.transform));
                }
                else if (enemyUnit.CanDoTask(UnitTasks.RangedAttack))
                {
                    enemyUnit.AddTask(new RangedAttackTask(enemyUnit, thisUnit.transform));
                }
            }
        }
        thisUnit.defaultDefense += thisUnit.bonusDefense;
        thisUnit.defense += thisUnit.bonusDefense;
    }

    public bool HasSkill(Skills skill)
    {
        // Every queried bit must be set. A combined query such as Heal|Dive needs both, and a
        // query of zero returns true.
        return (skills & skill) == skill;
    }

    private void ToggleMelee()
    {
        // Both task types are flipped, which swaps the unit between ranged and melee attacks.
        thisUnit.ToggleTask(UnitTasks.RangedAttack);
        thisUnit.ToggleTask(UnitTasks.Attack);
    }

    /// <summary>
    /// The button counterpart of the skill1 hotkey. It does not pay costs or start cooldowns; the
    /// cast checks in Update do that.
    /// </summary>
    public void ClickSkill1()
    {
        if (skill1Ready)
        {
            usingSkill1 = true;
            usingSkill2 = false;
            usingSkill3 = false;


            if (HasSkill(Skills.AttackSwap))
            {
                ToggleMelee();
            }
            else if (HasSkill(Skills.Bolt))
            {
                targetCursor = true;
                usingSkill1 = true;
                UnitSelection.Instance.SetCursor(UnitSelection.Instance.attackCursor, new Vector2(30f, 30f));
                AoeCircle.instance.ShowCircle(0);
            }
            else if (HasSkill(Skills.Taunt))
            {
                Taunt();
                usingSkill1 = false;
            }
            else if (HasSkill(Skills.Spawn))
            {
                // Without enough food or population, this path only clears usingSkill1 and plays
                // no warning.
                if (GameData.players[0].HasFood(10)
                    && GameData.players[0].populationCap >= GameData.players[0].population + 1)
                {
                    checkNodes = true;
                    AoeCircle.instance.ShowCircle(aoeRadius);
                }
                else
                {
                    usingSkill1 = false;
                }
            }
            else
            {
                AoeCircle.instance.ShowCircle(aoeRadius);
            }
        }
    }

    /// <summary>
    /// For SpawnNestling, this pays 10 food and returns a nestling at once if the status has a free
    /// spot. No cooldown is set.
    /// </summary>
    public void ClickSkill2()
    {
        if (skill2Ready)
        {
            usingSkill1 = false;
            usingSkill3 = false;
            if (HasSkill(Skills.SpawnNestling))
            {
                if (
                    GameData.players[0].HasFood(10) &&
                    thisUnit.BehemothStatus.CountFreeSpots() > 0
                    )
                {
                    GameData.players[0].RemoveFood(10);
                    thisUnit.BehemothStatus.ReturnNestling();
                }
                else if (!GameData.players[0].HasFood(10))
                    advisor.PlayNotEnoughFood();
            }
            else if (HasSkill(Skills.Spawn))
            {
                if (
                    GameData.players[0].HasFood(50) &&
                    GameData.players[0].populationCap >= GameData.players[0].population + 5
                    )
                {
                    // As with the hotkey, the 50 food and five slots are checked here but paid
                    // only when the cast fires in Update.
                    usingSkill2 = true;
                    checkNodes = true;
                    AoeCircle.instance.ShowCircle(aoeRadius);
                }
                else if (!GameData.players[0].HasFood(50) && HasSkill(Skills.Spawn))
                    advisor.PlayNotEnoughFood();
                else if (GameData.players[0].populationCap < GameData.players[0].population + 5 && HasSkill(Skills.Spawn))
                {
                    advisor.PlayPopulationCapReached();
                }
            }
            else
            {
                usingSkill2 = true;
                AoeCircle.instance.ShowCircle(aoeRadius);
            }
        }
    }

    public void ClickSkill3()
    {
        if (skill3Ready)
        {
            usingSkill2 = false;
            usingSkill1 = false;
            if (HasSkill(Skills.Spawn))
            {
                if (
                    GameData.players[0].HasFood(50) &&
                    GameData.players[0].populationCap >= GameData.players[0].population + 3
                    )
                {
                    // Three population slots and 50 food are checked, matching the skill3 cast
                    // check.
                    usingSkill3 = true;
                    checkNodes = true;
                    AoeCircle.instance.ShowCircle(aoeRadius);
                }
                else if (!GameData.players[0].HasFood(50) && HasSkill(Skills.Spawn))
                    advisor.PlayNotEnoughFood();

                else if (GameData.players[0].populationCap < GameData.players[0].population + 3 && HasSkill(Skills.Spawn))
                {
                    advisor.PlayPopulationCapReached();
                }
            }
            else
            {
                AoeCircle.instance.ShowCircle(aoeRadius);
                usingSkill3 = true;
            }
        }
    }

    public IEnumerator HideCircle()
    {
        // Hiding waits 0.1 s.
        yield return new WaitForSeconds(.1f);
        AoeCircle.instance.circle.enabled = false;
    }

    public bool CheckAstar()
    {
        RaycastHit hit;
        Vector3 clickedPos = Vector3.zero;
        // If the ray misses the floor, the test falls back to Vector3.zero, so the result then
        // depends on the node at the world origin.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300f, 1 << groundLayer))
        {
            clickedPos = hit.point;
        }

        int check = AStarMapGenerator.GetNodeByVector(clickedPos);
        // -1 from GetNodeByVector means the point lies outside the A* grid, and it counts as
        // blocked.
        if (check == -1)
        {
            return false;
        }
        else if (AStarMapGenerator.Nodes[check].walkable == false)
        {
            return false;
        }
        return true;
    }

    void FireAProjectile()
    {
        // The target or the projectile prefab may be gone by the time the animation event fires.
        // The shot is then dropped.
        if ((enemyUnit == null) || (thisUnit == null) || (thisUnit.goProjectile == null))
        {
            return;
        }

        // Battle state lasts 6 s from now, measured in Time.fixedTime.
        thisUnit.InBattleEndTime = Time.fixedTime + 6f;

        //Instantiate Projectile.
        Vector3 pos = thisUnit.ProjectileDefaultPosition.position;
        GameObject instantiatedProjectile = Instantiate(thisUnit.goProjectile, pos, thisUnit.ProjectileDefaultPosition.rotation);

        //Projectile variables.
        ProjectileScript projectile = instantiatedProjectile.GetComponent<ProjectileScript>();
        // The projectile is kept inactive while its fields are set, then switched on at the end.
        instantiatedProjectile.SetActive(false);
        projectile.unit = thisUnit;
        projectile.enemy = enemyUnit;
        projectile.targetHit = false;
        projectile.angle = thisUnit.Angle;
        projectile.position = thisUnit.ProjectileDefaultPosition.position;
        projectile.transform.position = projectile.position;

        //Calculates projectile speed.
        float animationTime = thisUnit.animationHandler.CurrentAnimationLength + thisUnit.RangedAttackSpeed; //Time attack animation takes
        // The flight time is distance divided by speed in fixed steps, times fixedDeltaTime.
        // Example: distance 20, speed 1, fixedDeltaTime 0.02 and animationTime 0.2 give 0.4 / 0.2
        // = 2, so the speed doubles. Values of 1 or less leave the speed unchanged.
        float speedCoeficient = (Vector3.Distance(enemyUnit.position, thisUnit.Position) / projectile.speed) * Time.fixedDeltaTime / animationTime;
        projectile.speed = speedCoeficient > 1f ? projectile.speed * speedCoeficient : projectile.speed;

        //Activate projectile.
        instantiatedProjectile.SetActive(true);
    }
}

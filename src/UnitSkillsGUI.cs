/*
 * Drives the skill bar for the current selection: each frame it takes the first unit of the main
 * selection group, finds its UnitSkills component and, per unit type, shows or hides four skill
 * buttons, sets their sprites and key-bound tooltips, and writes remaining cooldowns into three
 * text fields. Presses on the first three buttons are forwarded to that UnitSkills component,
 * which owns the cooldown times and activation. A separate special ability is armed through
 * specialAvail, aimed with the shared AoeCircle and placed by a left click on the floor, spawning
 * the effect prefab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitSkillsGUI : MonoBehaviour
{
    /// <summary>
    /// Skills 1 to 3 are clickable actives; skill4 is only ever given a passive icon and tooltip
    /// and has no press handler.
    /// </summary>
    [SerializeField] private InterfaceObject skill1;
    [SerializeField] private InterfaceObject skill2;
    [SerializeField] private InterfaceObject skill3;
    [SerializeField] private InterfaceObject skill4;

    /// <summary>
    /// Text fields for the remaining cooldown of skills 1 to 3; the Behemoth reuses the first one
    /// for its attack-mode letter.
    /// </summary>
    [SerializeField] private InterfaceObject skill1Cd;
    [SerializeField] private InterfaceObject skill2Cd;
    [SerializeField] private InterfaceObject skill3Cd;

    [SerializeField] private InterfaceObject specialSkill;

    public static UnitSkillsGUI instance;

    /// <summary>
    /// Both are refreshed by Update every frame; uSkills is replaced only when the selected unit
    /// has a UnitSkills component, otherwise it keeps the last one found.
    /// </summary>
    public Unit selectedUnit;
    public UnitSkills uSkills;

    /// <summary>
    /// True while the current uSkills reports any of its three skills in use, false when there is
    /// no uSkills.
    /// </summary>
    public bool usingSkill;

    /// <summary>
    /// specialAvail shows the special button and lets it arm; usingSpecial stays true from the
    /// press until the ability is placed or a right click clears it.
    /// </summary>
    public bool specialAvail;
    public bool usingSpecial;

    /// <summary>
    /// Floor point where the special was last placed.
    /// </summary>
    Vector3 hitPos;

    public GameObject effect;

    void Awake()
    {
        instance = this;

        // Subscribing once here means each press reaches whichever UnitSkills is current at that
        // moment, not the one present at startup.
        skill1.pressed += Skill1Pressed;
        skill2.pressed += Skill2Pressed;
        skill3.pressed += Skill3Pressed;

        specialSkill.pressed += Special;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Logs the skill1 binding as a KeyCode name at startup; it has no effect on the bar.
        Debug.Log((KeyCode)Options.instance.skill1Key +" testiz");
    }

    // Update is called once per frame
    void Update()
    {
        if (uSkills != null)
        {
            if (uSkills.usingSkill1 || uSkills.usingSkill2 || uSkills.usingSkill3)
            {
                usingSkill = true; 
            }
            else
            {
                usingSkill = false; 
            }
        }
        else
        {
            usingSkill = false; 
        }

        // The selected unit is the first unit of the group at mainSelectionIndex; a missing or
        // empty selected group clears it, which sends Update to the branch that hides every
        // button.
        if (UnitSelection.selectedGroup != null)
        {
            if (UnitSelection.selectedGroup.UnitCount > 0)
            {
                selectedUnit = UnitSelection.selectedGroups[UnitSelection.mainSelectionIndex].Units[0];
            }
            else
            {
                selectedUnit = null;
            }
        }
        else
        {
            selectedUnit = null;
        }

        // uSkills is looked up before the switch because the cooldown texts inside each case read
        // it.
        if (selectedUnit != null)
        {
            // set uSkills
            if (selectedUnit.GetComponent<UnitSkills>() != null)
            {
                uSkills = selectedUnit.GetComponent<UnitSkills>();
            }

            // Each case sets all four buttons and all three cooldown texts, so nothing from the
            // previous unit type stays visible; tooltips embed the bound key by casting the stored
            // option value to KeyCode.
            switch (selectedUnit.UnitType)
            {
                case UnitTypes.Medic:
                    skill1.SetActive(true);
                    skill1.SpriteName = "scalesHeal";
                    skill1.HoverSpriteName = "scalesHealHover";
                    skill1.DownSpriteName = "scalesHealPressed";
                    skill1.tooltip = "Healing Circle (" + (KeyCode)Options.instance.skill1Key + ") \n \nThe Medic places a healing circle\nat the target location that heals\nfriendly units in the area\n \nCooldown 40s";

                    // Regenerate appears only once the ressGot upgrade has been bought.
                    if (UpgradeButtons.Instance.ressGot)
                    {
                        skill2.SetActive(true);
                        skill2.SpriteName = "scalesRess";
                        skill2.HoverSpriteName = "scalesRessHover";
                        skill2.DownSpriteName = "scalesRessPressed";
                        skill2.tooltip = "Regenerate (" + (KeyCode)Options.instance.skill2Key + ") \n \nThe Medic is able to regenerate squads at the \ntarget location to their full capacity\n \nCooldown 6 min";
                    }
                    else
                    {
                        skill2.SetActive(false);
                        skill2.tooltip = ""; 
                    }

                    skill3.SetActive(false);
                    skill4.SetActive(false);

                    // Update Cooldown Text
                    if (uSkills.skill1CdTime - Time.time > 0)
                        skill1Cd.Text = Mathf.RoundToInt(uSkills.skill1CdTime - Time.time).ToString();
                    else
                        skill1Cd.Text = "";

                    // Regenerate can exceed a minute, so it uses MakeCooldownString, while skill1
                    // shows raw rounded seconds: skill1CdTime 100 at Time.time 87.6 leaves 12.4,
                    // shown as "12", and a zero or negative remainder shows nothing.
                    skill2Cd.Text = MakeCooldownString(uSkills.skill2CdTime - Time.time);

                    skill3Cd.Text = "";
                    break;
                case UnitTypes.Wasp:
                    // Air Dive is gated by the diveGot upgrade; the passive Poison Sting icon
                    // shows regardless.
                    if (UpgradeButtons.Instance.diveGot)
                    {
                        skill1.SetActive(true);
                        skill1.SpriteName = "scalesDive";
                        skill1.HoverSpriteName = "scalesDiveHover";
                        skill1.DownSpriteName = "scalesDivePressed";
                        skill1.tooltip = "Air Dive (" + (KeyCode)Options.instance.skill1Key + ") \n \nThe Wasp takes to the skies \nand lands at the target location\ndealing area damage\n \nCooldown 25s";
                    }
                    else
                    {
                        skill1.SetActive(false);
                        skill1.tooltip = ""; 
                    }

                    skill2.SetActive(false);
                    skill3.SetActive(false);
                    skill4.SetActive(true);
                    skill4.SpriteName = "scalesCommandWasp";
                    skill4.tooltip = "Poison Sting (Passive) \n \nEach hit poisons the enemy \ndealing damage over time \nStacks up to 5 times";

                    // Update Cooldown Text
                    if (uSkills.skill1CdTime - Time.time > 0)
                        skill1Cd.Text = Mathf.RoundToInt(uSkills.skill1CdTime - Time.time).ToString();
                    else
                        skill1Cd.Text = "";
                    if (uSkills.skill2CdTime - Time.time > 0)
                        skill2Cd.Text = Mathf.RoundToInt(uSkills.skill2CdTime - Time.time).ToString();
                    else
                        skill2Cd.Text = "";

                    skill3Cd.Text = "";
                    break;
                case UnitTypes.HiveQueen:
                    skill1.SetActive(true);
                    skill1.SpriteName = "scalesCommandMiner";
                    skill1.HoverSpriteName = "scalesCommandMinerHover";
                    skill1.DownSpriteName = "scalesCommandMinerPressed";
                    skill1.tooltip = "Call Worker (" + (KeyCode)Options.instance.skill1Key + ") \n \nThe Queen calls a worker to emerge \nfrom the target location\n\nThis ability can exceed the worker capacity\n \nCooldown 5 min";


                    // Legionnaire squads alive plus those queued count toward a cap of 5; at the
                    // cap the button is hidden only when the skill is ready, so while it cools
                    // down it stays visible with its countdown.
                    if (GameData.players[0].GetUnitGroups(UnitGroupTypes.LegionnaireSquad).Count + GameData.players[0].unitQueue[(int)UnitGroupTypes.LegionnaireSquad] >= 5 && uSkills.skill2Ready)
                    {
                        skill2.SetActive(false);
                    }
                    else 
                    {
                        skill2.SetActive(true);
                        skill2.SpriteName = "scalesCommandLegionnaire";
                        skill2.HoverSpriteName = "scalesCommandLegionnaireHover";
                        skill2.DownSpriteName = "scalesCommandLegionnairePressed";
                        skill2.tooltip = "Produce Legionnaires (" + (KeyCode)Options.instance.skill2Key + ") Cost: 50 food \n \nThe Queen lays eggs at the target location \nAfter a short period of time they \nwill hatch into a squad of Legionnaires \n\nCooldown 3 min";
                    }

                    // Same rule for Hunters, with a cap of 3 squads.
                    if (GameData.players[0].GetUnitGroups(UnitGroupTypes.HunterSquad).Count + GameData.players[0].unitQueue[(int)UnitGroupTypes.HunterSquad] >= 3 && uSkills.skill3Ready)
                    {
                        skill3.SetActive(false);
                    }
                    else
                    {
                        skill3.SetActive(true);
                        skill3.SpriteName = "scalesCommandHunter";
                        skill3.HoverSpriteName = "scalesCommandHunterHover";
                        skill3.DownSpriteName = "scalesCommandHunterPressed";
                        skill3.tooltip = "Produce Hunters (" + (KeyCode)Options.instance.skill3Key + ") Cost: 50 food \n \nThe Queen lays eggs at the target location \nAfter a short period of time they \nwill hatch into a squad of Hunters \n\nCooldown 3 min";
                    }

                    skill4.SetActive(true);
                    skill4.SpriteName = "scalesCommandHiveQueen";
                    skill4.tooltip = "Presence of the Queen (Passive) \n \nEmpowers nearby allies granting \nthem +1 to attack and defense";

                    // Update Cooldown Text
                    skill1Cd.Text = MakeCooldownString(uSkills.skill1CdTime - Time.time);
                    // Queen cooldowns run for minutes, so all three texts use the minute
                    // formatting.
                    skill2Cd.Text = MakeCooldownString(uSkills.skill2CdTime - Time.time);
                    skill3Cd.Text = MakeCooldownString(uSkills.skill3CdTime - Time.time);
                    break;
                // Avatar has one active shown in raw seconds plus a passive icon.
                case UnitTypes.Avatar:
                    skill1.SetActive(true);
                    skill1.SpriteName = "scalesAvatarBolt";
                    skill1.HoverSpriteName = "scalesAvatarBoltHover";
                    skill1.DownSpriteName = "scalesAvatarBoltPressed";
                    skill1.tooltip = "Chain Bolt (" + (KeyCode)Options.instance.skill1Key + ") \n \nThe Avatar hurls a bolt at the target enemy \ndealing damage and chaining to other nearby enemies\n\nChains up to 2 times\n \nCooldown 1 min";

                    skill2.SetActive(false);
                    skill3.SetActive(false);
                    skill4.SetActive(true);
                    skill4.SpriteName = "scalesAvatarClaw";
                    skill4.tooltip = "Crush (Passive) \n \nThe Avatar has a 33% chance to crush \nenemies with his claw and inflict bonus damage";

                    // Update Cooldown Text
                    if (uSkills.skill1CdTime - Time.time > 0)
                        skill1Cd.Text = Mathf.RoundToInt(uSkills.skill1CdTime - Time.time).ToString();
                    else
                        skill1Cd.Text = "";
                    if (uSkills.skill2CdTime - Time.time > 0)
                        skill2Cd.Text = Mathf.RoundToInt(uSkills.skill2CdTime - Time.time).ToString();
                    else
                        skill2Cd.Text = "";
                    skill3Cd.Text = "";

                    break;
                // Rhino has one active and no passive, so skill4's tooltip is cleared as well.
                case UnitTypes.Rhino:
                    skill1.SetActive(true);
                    skill1.SpriteName = "scalesTaunt";
                    skill1.HoverSpriteName = "scalesTauntHover";
                    skill1.DownSpriteName = "scalesTauntPressed";
                    skill1.tooltip = "Taunt (" + (KeyCode)Options.instance.skill1Key + ") \n \nThe Rhino taunts nearby enemies \ncausing them to attack him for 5 seconds\n\nGrants bonus Defense per Taunted enemy \nfor the duration\n \nCooldown 30s";

                    skill2.SetActive(false);
                    skill3.SetActive(false);

                    skill4.SetActive(false);
                    skill4.tooltip = "";

                    // Update Cooldown Text
                    if (uSkills.skill1CdTime - Time.time > 0)
                        skill1Cd.Text = Mathf.RoundToInt(uSkills.skill1CdTime - Time.time).ToString();
                    else
                        skill1Cd.Text = "";
                    if (uSkills.skill2CdTime - Time.time > 0)
                        skill2Cd.Text = Mathf.RoundToInt(uSkills.skill2CdTime - Time.time).ToString();
                    else
                        skill2Cd.Text = "";
                    skill3Cd.Text = "";
                    break;
                // Hunter and Legionnaire have no actives: only the passive icon shows and every
                // countdown is blanked.
                case UnitTypes.Hunter:
                    skill1.SetActive(false);
                    skill2.SetActive(false);
                    skill3.SetActive(false);
                    skill4.SetActive(true);
                    skill4.SpriteName = "scalesCommandHunter";
                    skill4.tooltip = "Piercing Shots (Passive) \n \nThe Hunter has +3 Armor Pierce";
                    skill1Cd.Text = "";
                    skill2Cd.Text = "";
                    skill3Cd.Text = "";
                    break;
                case UnitTypes.Legionnaire:
                    skill1.SetActive(false);
                    skill2.SetActive(false);
                    skill3.SetActive(false);
                    skill4.SetActive(true);
                    skill4.SpriteName = "scalesCommandLegionnaire";
                    skill4.tooltip = "Improved Metabolism (Passive) \n \nThe Legionnaire recovers health when out of combat";
                    skill1Cd.Text = "";
                    skill2Cd.Text = "";
                    skill3Cd.Text = "";
                    break;
                case UnitTypes.Worker:
                    skill1.SetActive(false);
                    skill2.SetActive(false);
                    skill3.SetActive(false);
                    // The Worker's passive icon is hidden while the construction GUI's build
                    // button is pressed.
                    if(!BuildingConstructionGUI.instance.buildButtonPressed)
                    { 
                        skill4.SetActive(true);
                        skill4.SpriteName = "scalesCommandMiner";
                        skill4.tooltip = "Primal Intelligence (Passive) \n \nThe Worker is able to open chests";
                    }
                    else 
                    {
                        skill4.SetActive(false);
                    }

                    skill1Cd.Text = "";
                    skill2Cd.Text = "";
                    skill3Cd.Text = "";

                    break;
                // Behemoth's two actives are shown unconditionally and neither has a countdown
                // here.
                case UnitTypes.Behemoth:
                    skill1.SetActive(true);
                    skill1.SpriteName = "scalesDive";
                    skill1.HoverSpriteName = "scalesDiveHover";
                    skill1.DownSpriteName = "scalesDivePressed";
                    skill1.tooltip = "Switch to melee mode (" + (KeyCode)Options.instance.skill1Key + ") \n Toggle ability \n \nForces the behemoth to use melee attacks instead of it's nestlings.";

                    skill2.SetActive(true);
                    skill2.SpriteName = "scalesCommandLegionnaire";
                    skill2.HoverSpriteName = "scalesCommandLegionnaireHover";
                    skill2.DownSpriteName = "scalesCommandLegionnairePressed";
                    skill2.tooltip = "Produce Nestling (" + (KeyCode)Options.instance.skill2Key + ") \n Cost: 10 food \n \nCreates a nestling on the behemoth's back, up to a maximum of 6.";

                    skill3.SetActive(false);
                    skill4.SetActive(false);

                    // The first slot toggles attack mode rather than cooling down, so its text
                    // shows "R" or "M" for the mode the unit can currently use.
                    skill1Cd.Text = MeleeOrRangedLetter(); 
                    skill2Cd.Text = "";
                    skill3Cd.Text = "";

                    break;
                // Unit types without a case get an empty bar.
                default:
                    skill1.SetActive(false);
                    skill2.SetActive(false);
                    skill3.SetActive(false);
                    skill4.SetActive(false);
                    skill1Cd.Text = "";
                    skill2Cd.Text = "";
                    skill3Cd.Text = "";
                    break;
            }
        }
        else
        {
            // With nothing selected, tooltips are cleared as well as hidden.
            skill1.SetActive(false);
            skill1.tooltip = "";
            skill2.SetActive(false);
            skill2.tooltip = "";
            skill3.SetActive(false);
            skill3.tooltip = "";
            skill4.SetActive(false);
            skill4.tooltip = "";

            skill1Cd.Text = "";
            skill2Cd.Text = "";
            skill3Cd.Text = "";
        }

        // Special Ability
        if (specialAvail)
        {
            // Visibility follows specialAvail every frame, so setting that flag elsewhere is
            // enough to offer the ability.
            specialSkill.SetActive(true);
        }
        else
        {
            specialSkill.SetActive(false);
        }

        // Places the special only while the circle is visible and the player is aiming it; a left
        // click that misses the floor layer within 300 units leaves the player aiming.
        if (AoeCircle.instance.circle.enabled && Input.GetMouseButtonDown(0) && usingSpecial)
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300, 1 << LayerMask.NameToLayer("Floor")))
            {
                // On a hit the effect spawns at the floor point, HideCircle disables the circle
                // 0.1 s later, and the special is consumed with aiming ended in the same frame, so
                // one arming places it only once.
                hitPos = hit.point;
                StartCoroutine(HideCircle());

                Instantiate(effect, hitPos, Quaternion.identity);
                specialAvail = false;
                usingSpecial = false;
            }
        }

        // A right click only clears usingSpecial; the special stays available and can be armed
        // again.
        if (Input.GetMouseButtonDown(1) && usingSpecial)
        {
            usingSpecial = false;
        }
    }

    /// <summary>
    /// Formats remaining seconds: above 60 it rounds up to whole minutes and caps at "6m", so 61
    /// gives "2m", 200 gives "4m" and 400 gives "6m"; from 60 down it shows rounded seconds, and
    /// zero or less gives an empty string.
    /// </summary>
    string MakeCooldownString(float time)
    {
        if (time > 300)
        {
            return "6m";
        }
        else if (time > 240)
        {
            return "5m";
        }
        else if (time > 180)
        {
            return "4m";
        }
        else if (time > 120)
        {
            return "3m";
        }
        else if (time > 60)
        {
            return "2m";
        }
        else if(time >0) {
            return Mathf.RoundToInt(time).ToString();
        }
        else {
            return "";
        }
    }

    /// <summary>
    /// Ranged wins over melee: a unit that can do both reports "R", and one that can do neither
    /// yields an empty string.
    /// </summary>
    string MeleeOrRangedLetter () {
        if (selectedUnit.CanDoTask(UnitTasks.RangedAttack)) {
            return "R";
        }
        if (selectedUnit.CanDoTask(UnitTasks.Attack)) {
            return "M";
        }
        return "";
    }

    /// <summary>
    /// These forward to the current uSkills, which Update keeps pointing at the selected unit's
    /// component.
    /// </summary>
    public void Skill1Pressed()
    {
        uSkills.ClickSkill1();
    }

    public void Skill2Pressed()
    {
        uSkills.ClickSkill2();
    }

    public void Skill3Pressed()
    {
        uSkills.ClickSkill3();
    }

    /// <summary>
    /// Arms the special only while it is available: shows the shared AoeCircle and sets
    /// usingSpecial so Update starts waiting for the placing click.
    /// </summary>
    public void Special()
    {
        if (specialAvail)
        {
            AoeCircle.instance.ShowCircle(20);
            usingSpecial = true;
        }
    }

    /// <summary>
    /// Started on placement; disables the AoeCircle's circle after 0.1 seconds of scaled game time.
    /// </summary>
    public IEnumerator HideCircle()
    {
        yield return new WaitForSeconds(0.1f);
        AoeCircle.instance.circle.enabled = false;
    }

}

/*
 * Static command methods forward HUD button actions to the selected units, UnitSelection and
 * HUDSkillButtons. Start caches each skill button's icon and cooldown label from HUDManager's
 * button grid. Each Update takes the first unit of the main selected group and picks up its
 * UnitSkills. It then writes the cooldown labels according to unit type and disables any skill
 * button whose label shows a remaining cooldown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Class for handling unit skill button logic.
/// </summary>
public class SkillButtons : MonoBehaviour
{
    /// <summary>
    /// This field is static and is only replaced when a newly selected unit has a UnitSkills
    /// component, so the Skill*Pressed methods act on whatever it last held.
    /// </summary>
    [HideInInspector] public static UnitSkills uSkills;
    [HideInInspector] public Unit selectedUnit;
    [HideInInspector] public bool usingSkill;

    public static SkillButtons Instance;

    private TextMeshProUGUI skill1Cd, skill2Cd, skill3Cd;
    private Image skill1Icon, skill2Icon, skill3Icon;
    private Button skill1Button, skill2Button, skill3Button;

    /// <summary>
    /// Indices into HUDManager.Instance.ButtonGridButtons that locate the skill and passive
    /// buttons.
    /// </summary>
    public int skill1Index = 15, skill2Index = 16, skill3Index = 17, specialIndex = 11, passiveIndex = 18;

    [HideInInspector] public bool buildMenuOpen;

    /// <summary>
    /// Enable Attack move
    /// </summary>
    public static void AttackMove()
    {
        UnitSelection.Instance.attackMove = true;
        UnitSelection.Instance.SetCursor(UnitSelection.Instance.attackCursor, new Vector2(30f, 30f));
    }

    /// <summary>
    /// Stops any selected unit.
    /// </summary>
    public static void Stop()
    {
        foreach (Unit u in UnitSelection.selectedUnits)
        {
            u.Stop();
        }
    }

    /// <summary>
    /// Makes selected units stop and hold the position.
    /// </summary>
    public static void Hold()
    {
        foreach (Unit u in UnitSelection.selectedUnits)
        {
            u.Hold();
        }
    }

    /// <summary>
    /// Makes selected unit move back to hive
    /// </summary>
    public static void BackToHive()
    {
        // The loop runs over a copy of the selection, so the loop itself is not disturbed if
        // BackToHive changes selectedUnits.
        foreach (Unit u in new List<HiveObject>(UnitSelection.selectedUnits))
        {
            u.BackToHive();
        }
    }

    /// <summary>
    /// Move to the build menu without deselecting unit.
    /// </summary>
    public static void Build()
    {
        HUDSkillButtons.DisableAllButtons();
        HUDSkillButtons.SetBuildMenu();
        // Build and CancelBuild go through the singleton set in Awake, so that object must exist.
        Instance.buildMenuOpen = true;
    }

    /// <summary>
    /// Cancels the build process and returns to the default unit view.
    /// </summary>
    public static void CancelBuild()
    {
        Instance.buildMenuOpen = false;
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Casts the first skill of the selected unit.
    /// </summary>
    public static void Skill1Pressed()
    {
        uSkills.ClickSkill1();
    }

    /// <summary>
    /// Casts the second skill of the selected unit.
    /// </summary>
    public static void Skill2Pressed()
    {
        uSkills.ClickSkill2();
    }

    /// <summary>
    /// Casts the third skill of the selected unit.
    /// </summary>
    public static void Skill3Pressed()
    {
        uSkills.ClickSkill3();
    }

    // Create a correct string to show remaining cooldown time on button.
    private string MakeCooldownString(float time)
    {
        // Times over a minute are rounded up to whole minutes, and shorter ones are shown as
        // rounded seconds. For example, 250 gives "5m", 61 gives "2m" and 45.4 gives "45". Zero or
        // a negative time gives "", which means ready.
        if (time > 300)
        {
            return "6m";
        }
        if (time > 240)
        {
            return "5m";
        }
        if (time > 180)
        {
            return "4m";
        }
        if (time > 120)
        {
            return "3m";
        }
        if (time > 60)
        {
            return "2m";
        }
        if (time > 0)
        {
            return "" + Mathf.RoundToInt(time);
        }
        return "";
    }

    // Create a R or M to indicate which attack type it uses.
    private string MeleeOrRangedLetter()
    {
        // Ranged is checked first, so a unit that can do both attack types shows "R".
        if (selectedUnit.CanDoTask(UnitTasks.RangedAttack))
        {
            return "R";
        }
        else if (selectedUnit.CanDoTask(UnitTasks.Attack))
        {
            return "M";
        }
        return "";
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Only this component is destroyed; its GameObject stays.
            Destroy(this);
        }
    }

    void Start()
    {
        // Each skill button's parent is expected to hold the icon at child 1 and the cooldown
        // label at child 2.
        skill1Cd = HUDManager.Instance.ButtonGridButtons[skill1Index].transform.parent.GetChild(2).GetComponent<TextMeshProUGUI>();
        skill1Icon = skill1Cd.transform.parent.GetChild(1).GetComponent<Image>();
        skill2Cd = HUDManager.Instance.ButtonGridButtons[skill2Index].transform.parent.GetChild(2).GetComponent<TextMeshProUGUI>();
        skill2Icon = skill2Cd.transform.parent.GetChild(1).GetComponent<Image>();
        skill3Cd = HUDManager.Instance.ButtonGridButtons[skill3Index].transform.parent.GetChild(2).GetComponent<TextMeshProUGUI>();
        skill3Icon = skill3Cd.transform.parent.GetChild(1).GetComponent<Image>();
        skill1Cd.text = "";
        skill2Cd.text = "";
        skill3Cd.text = "";
        skill1Button = HUDManager.Instance.ButtonGridButtons[skill1Index];
        skill2Button = HUDManager.Instance.ButtonGridButtons[skill2Index];
        skill3Button = HUDManager.Instance.ButtonGridButtons[skill3Index];
        // The passive button is set non-interactable here and is not re-enabled anywhere in this
        // class.
        HUDManager.Instance.ButtonGridButtons[passiveIndex].interactable = false;
    }

    void Update()
    {
        // usingSkill is true while any of the three skills on the current uSkills is in use, and
        // false when there is no uSkills.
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

        if (UnitSelection.selectedGroup != null && UnitSelection.selectedGroup.UnitCount > 0)
        {
            // The displayed skills come from the first unit of the main selected group.
            selectedUnit = UnitSelection.selectedGroups[UnitSelection.mainSelectionIndex].Units[0];
        }
        else
        {
            selectedUnit = null;
        }

        //Disables build menu when selection has changed
        if (HUDManager.Instance.SelectionChanged)
        {
            // Any change of selection closes the build menu flag.
            buildMenuOpen = false;
        }

        // During a cutscene or with nothing selected, only the labels are cleared (see the else
        // branch); button and icon states are left as they were.
        if (selectedUnit != null && !GameData.CutSceneIsPlaying())
        {
            if (selectedUnit.GetComponent<UnitSkills>() != null)
            {
                uSkills = selectedUnit.GetComponent<UnitSkills>();
            }
            switch (selectedUnit.UnitType)
            {
                case UnitTypes.Medic:
                    // The skill*CdTime values are absolute times at which each skill is ready
                    // again, so subtracting Time.time gives the seconds left.
                    skill1Cd.text = MakeCooldownString(uSkills.skill1CdTime - Time.time);
                    skill2Cd.text = MakeCooldownString(uSkills.skill2CdTime - Time.time);
                    skill3Cd.text = "";
                    break;
                case UnitTypes.HiveQueen:
                    skill1Cd.text = MakeCooldownString(uSkills.skill1CdTime - Time.time);
                    skill2Cd.text = MakeCooldownString(uSkills.skill2CdTime - Time.time);
                    skill3Cd.text = MakeCooldownString(uSkills.skill3CdTime - Time.time);
                    break;
                case UnitTypes.Rhino:
                    skill1Cd.text = MakeCooldownString(uSkills.skill1CdTime - Time.time);
                    skill2Cd.text = MakeCooldownString(uSkills.skill2CdTime - Time.time);
                    skill3Cd.text = "";
                    break;
                case UnitTypes.Wasp:
                    skill1Cd.text = MakeCooldownString(uSkills.skill1CdTime - Time.time);
                    skill2Cd.text = MakeCooldownString(uSkills.skill2CdTime - Time.time);
                    skill3Cd.text = "";
                    break;
                case UnitTypes.Avatar:
                    skill1Cd.text = MakeCooldownString(uSkills.skill1CdTime - Time.time);
                    skill2Cd.text = MakeCooldownString(uSkills.skill2CdTime - Time.time);
                    skill3Cd.text = "";
                    break;
                case UnitTypes.Behemoth:
                    // For this unit type, the first label shows an attack-type letter instead of a
                    // cooldown.
                    skill1Cd.text = MeleeOrRangedLetter();
                    skill2Cd.text = "";
                    skill3Cd.text = "";
                    break;
                case UnitTypes.Infestor:
                    skill1Cd.text = MakeCooldownString(uSkills.skill1CdTime - Time.time);
                    skill2Cd.text = MakeCooldownString(uSkills.skill2CdTime - Time.time);
                    skill3Cd.text = MakeCooldownString(uSkills.skill3CdTime - Time.time);
                    break;
                default:
                    skill1Cd.text = "";
                    skill2Cd.text = "";
                    skill3Cd.text = "";
                    break;
            }

            // Disable the buttons above if cooldown is on.
            if (skill1Cd.text != "" && skill1Cd.text != "M" && skill1Cd.text != "R")
            {
                // "M" and "R" are attack-type markers, not cooldowns, so the first skill button
                // stays usable while it shows one.
                skill1Icon.enabled = false;
                skill1Button.interactable = false;
            }
            else
            {
                skill1Icon.enabled = true;
                skill1Button.interactable = true;
            }
            if (skill2Cd.text != "")
            {
                skill2Icon.enabled = false;
                skill2Button.interactable = false;
            }
            else
            {
                skill2Icon.enabled = true;
                skill2Button.interactable = true;
            }
            if (skill3Cd.text != "")
            {
                skill3Icon.enabled = false;
                skill3Button.interactable = false;
            }
            else
            {
                skill3Icon.enabled = true;
                skill3Button.interactable = true;
            }
        }
        else
        {
            skill1Cd.text = "";
            skill2Cd.text = "";
            skill3Cd.text = "";
        }
    }
}

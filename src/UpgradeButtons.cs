/*
 * Offers researchable upgrades for the single selected, fully built Building through the HUD
 * button grid, and charges the first player's DNA when one is bought. SetUpgrades copies owned
 * levels and unlocks from PermanentInfo and fills the buttons when asked. ActivateButtons either
 * wires each available upgrade to its press handler or, while the building is producing units,
 * shows it greyed out with a notice. Each handler checks cost and state again, records the type in
 * typesInResearch, starts research on the building and hides its button. Update unlocks a Steam
 * achievement once the five unlock flags are all set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UpgradeButtons : MonoBehaviour
{
    /// <summary>
    /// Attack level from 0 to 3; SetUpgrades clamps stored values above 3 down to 3, and no button
    /// is offered at 3.
    /// </summary>
    public int currentAttackLvl = 0;
    public int currentDefenseLvl = 0;
    public bool waspGot = false;
    public bool medicGot = false;
    public bool rhinoGot = false;
    public bool diveGot = false;
    public bool acidGot = false;
    public bool ressGot = false;
    /// <summary>
    /// Base price per level: level n+1 costs dnaCost*(n+1), so with 250 the three attack or defense
    /// levels cost 250, 500 and 750.
    /// </summary>
    public int dnaCost = 250;
    public AudioClip upAttSound;
    public AudioClip upDefSound;
    /// <summary>
    /// Codes of upgrades whose research has started: 0 attack, 1 defense, 2 wasp, 3 medic, 4 acid,
    /// 5 dive, 6 rhino, 7 regeneration. These codes differ from the button slots below; for
    /// example, dive uses code 5 but slot 7.
    /// </summary>
    public List<int> typesInResearch = new List<int>();
    /// <summary>
    /// Slots in HUDManager's button grid used by each upgrade button; serialized so the layout can
    /// be set in the inspector.
    /// </summary>
    [SerializeField] private int attackIndex = 0;
    [SerializeField] private int defenceIndex = 1;
    [SerializeField] private int waspIndex = 2;
    [SerializeField] private int medicIndex = 3;
    [SerializeField] private int diveIndex = 7;
    [SerializeField] private int rhinoIndex = 4;
    [SerializeField] private int ressIndex = 8;
    /// <summary>
    /// Keeps the all-upgrades achievement from being reported more than once per instance.
    /// </summary>
    private bool upgradesChecked = false;

    public static UpgradeButtons Instance;

    /// <summary>
    /// The first instance registers itself and loads saved upgrade state without touching the
    /// buttons; a later instance removes only this component, not its GameObject.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            SetUpgrades(false);
        }
        else
        {
            Destroy(this);
            return;
        }
    }

    void Update()
    {
        // Checked each frame until Steam is ready and wasp, medic, rhino, dive and regeneration
        // are all owned; attack, defense and acid play no part.
        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null && upgradesChecked == false && medicGot && waspGot && rhinoGot && ressGot && diveGot)
        {
            SteamStatsAndAchievements.instance.AllUpgradesGet();
            upgradesChecked = true;
        }
    }

    /// <summary>
    /// Leaves every field as it is when PermanentInfo is absent. Array lengths are checked before
    /// each read, so shorter saved arrays leave the later flags untouched.
    /// </summary>
    public void SetUpgrades(bool activateButtons)
    {
        if (PermanentInfo.instance != null)
        {
            // For example, a stored level of 5 becomes 3, while a stored 2 is copied as is.
            if (PermanentInfo.instance.currentAttackLvl <= 3)
            {
                currentAttackLvl = PermanentInfo.instance.currentAttackLvl;
            }
            else
            {
                currentAttackLvl = 3;
            }
            if (PermanentInfo.instance.currentDefenseLvl <= 3)
            {
                currentDefenseLvl = PermanentInfo.instance.currentDefenseLvl;
            }
            else
            {
                currentDefenseLvl = 3;
            }
            // unitUpgrades holds wasp, medic and rhino at indices 0, 1 and 2.
            if (PermanentInfo.instance.unitUpgrades.Length > 0)
            {
                waspGot = PermanentInfo.instance.unitUpgrades[0];
                if (PermanentInfo.instance.unitUpgrades.Length > 1)
                {
                    medicGot = PermanentInfo.instance.unitUpgrades[1];
                }
                if (PermanentInfo.instance.unitUpgrades.Length > 2)
                {
                    rhinoGot = PermanentInfo.instance.unitUpgrades[2];
                }
            }
            // Only indices 1 (dive) and 2 (regeneration) of abilityUpgrades are read here; index 0
            // is not.
            if (PermanentInfo.instance.abilityUpgrades.Length > 0)
            {
                if (PermanentInfo.instance.abilityUpgrades.Length > 1)
                {
                    diveGot = PermanentInfo.instance.abilityUpgrades[1];
                }
                if (PermanentInfo.instance.abilityUpgrades.Length > 2)
                {
                    ressGot = PermanentInfo.instance.abilityUpgrades[2];
                }
            }
        }
        if (activateButtons)
        {
            ActivateButtons();
        }
    }

    /// <summary>
    /// Fills buttons only for a selected, fully built building that has upgrades; otherwise nothing
    /// is shown. An upgrade appears only if it is below its cap or not yet owned, is not already in
    /// research, and is listed in the building's upgradeableUpgrades.
    /// </summary>
    void ActivateButtons()
    {
        Building building = GetSelectedBuilding();
        // Idle building: each shown button gets its text, icon name and a click listener.
        if (building && building.hasUpgrades && building.UnitsUnderConstruction.Count == 0)
        {
            // Price text example: at attack level 1 the label reads Level 2 with a cost of 500
            // when dnaCost is 250.
            if (currentAttackLvl < 3 && !typesInResearch.Contains(0) && building.upgradeableUpgrades.Contains(UpgradeTypes.AttackUp))
            {
                HUDSkillButtons.SetButtonInfo(attackIndex, "Attack Upgrade Level " + (currentAttackLvl + 1) + " "
                                                       + "\n \nIncreases attack damage of your insectoid units. \n \n" + dnaCost * (currentAttackLvl + 1) + " <sprite=3>", "scalesCommandAttack");
                HUDManager.Instance.ButtonGridButtons[attackIndex].onClick.AddListener(() => AttackUpPressed());
            }
            if (currentDefenseLvl < 3 && !typesInResearch.Contains(1) && building.upgradeableUpgrades.Contains(UpgradeTypes.DefenseUp))
            {
                HUDSkillButtons.SetButtonInfo(defenceIndex, "Defense Upgrade Level " + (currentDefenseLvl + 1) + " " +
                                                            "\n \nUpgrades the Defense of your units. \n \n" + dnaCost * (currentDefenseLvl + 1) + " <sprite=3>", "scalesCommandHold");
                HUDManager.Instance.ButtonGridButtons[defenceIndex].onClick.AddListener(() => DefenseUpPressed());
            }
            if (!waspGot && !typesInResearch.Contains(2) && building.upgradeableUpgrades.Contains(UpgradeTypes.WaspGet))
            {
                HUDSkillButtons.SetButtonInfo(waspIndex, "Wasp" + "\n\nEnables production of the wasp" + "\n\n400 <sprite=3>", "scalesCommandWasp+");
                HUDManager.Instance.ButtonGridButtons[waspIndex].onClick.AddListener(() => GetWaspPressed());
            }
            if (!medicGot && !typesInResearch.Contains(3) && building.upgradeableUpgrades.Contains(UpgradeTypes.MedicGet))
            {
                HUDSkillButtons.SetButtonInfo(medicIndex, "Medic" + "\n\nEnables production of the Medic" + "\n\n400 <sprite=3>", "scalesCommandMedic");
                HUDManager.Instance.ButtonGridButtons[medicIndex].onClick.AddListener(() => GetMedicPressed());
            }
            // Air Dive needs the wasp to be owned first, and regeneration further down needs the
            // medic.
            if (!diveGot && !typesInResearch.Contains(5) && waspGot && building.upgradeableUpgrades.Contains(UpgradeTypes.DiveGet))
            {
                HUDSkillButtons.SetButtonInfo(diveIndex, "Air Dive" + "\n\nEnables the Air Dive ability for the Wasp" + "\n\n300 <sprite=3>", "scalesDivePressed");
                HUDManager.Instance.ButtonGridButtons[diveIndex].onClick.AddListener(() => GetDivePressed());
            }
            if (!rhinoGot && !typesInResearch.Contains(6) && building.upgradeableUpgrades.Contains(UpgradeTypes.RhinoGet))
            {
                HUDSkillButtons.SetButtonInfo(rhinoIndex, "Rhino" + "\n\nEnables production of the Rhino" + "\n\n400 <sprite=3>", "scalesCommandRhino+");
                HUDManager.Instance.ButtonGridButtons[rhinoIndex].onClick.AddListener(() => GetRhinoPressed());
            }
            if (!ressGot && !typesInResearch.Contains(7) && medicGot && building.upgradeableUpgrades.Contains(UpgradeTypes.RessGet))
            {
                HUDSkillButtons.SetButtonInfo(ressIndex, "Regeneration" + "\n\nEnables the Regeneration ability for the Avatar" + "\n\n300 <sprite=3>", "scalesRess");
                HUDManager.Instance.ButtonGridButtons[ressIndex].onClick.AddListener(() => GetRessPressed());
            }
        }
        else if (building && building.hasUpgrades && building.UnitsUnderConstruction.Count > 0)
        {
            // Building is producing units: the same entries are shown with a notice, but they are
            // made non-interactable and get no listener, since upgrades and units are not built at
            // the same time.
            if (currentAttackLvl < 3 && !typesInResearch.Contains(0) && building.upgradeableUpgrades.Contains(UpgradeTypes.AttackUp))
            {
                HUDSkillButtons.SetButtonInfo(attackIndex, "Attack Upgrade Level " + (currentAttackLvl + 1) + " " +
                                                           "\nUpgrades and units can't be built at the same time " +
                                                           "\nIncreases attack damage of your insectoid units. \n \n" + dnaCost * (currentAttackLvl + 1) + " <sprite=3>", "scalesCommandAttack");
                HUDManager.Instance.ButtonGridButtons[attackIndex].interactable = false;
            }
            if (currentDefenseLvl < 3 && !typesInResearch.Contains(1) && building.upgradeableUpgrades.Contains(UpgradeTypes.DefenseUp))
            {
                HUDSkillButtons.SetButtonInfo(defenceIndex, "Defense Upgrade Level " + (currentDefenseLvl + 1) + " " +
                                                            "\nUpgrades and units can't be built at the same time " +
                                                            "\nUpgrades the Defense of your units. \n \n" + dnaCost * (currentDefenseLvl + 1) + " <sprite=3>", "scalesCommandHold");
                HUDManager.Instance.ButtonGridButtons[defenceIndex].interactable = false;
            }
            if (!waspGot && !typesInResearch.Contains(2) && building.upgradeableUpgrades.Contains(UpgradeTypes.WaspGet))
            {
                HUDSkillButtons.SetButtonInfo(waspIndex, "Wasp" + "\nUpgrades and units can't be built at the same time" +
                                                         "\nEnables production of the wasp" + "\n\n400 <sprite=3>", "scalesCommandWasp+");
                HUDManager.Instance.ButtonGridButtons[waspIndex].interactable = false;
            }
            if (!medicGot && !typesInResearch.Contains(3) && building.upgradeableUpgrades.Contains(UpgradeTypes.MedicGet))
            {
                HUDSkillButtons.SetButtonInfo(medicIndex, "Medic" + "\nUpgrades and units can't be built at the same time" +
                                                          "\nEnables production of the Medic" + "\n\n400 <sprite=3>", "scalesCommandMedic");
                HUDManager.Instance.ButtonGridButtons[medicIndex].interactable = false;
            }
            if (!diveGot && !typesInResearch.Contains(5) && waspGot && building.upgradeableUpgrades.Contains(UpgradeTypes.DiveGet))
            {
                HUDSkillButtons.SetButtonInfo(diveIndex, "Air Dive" + "\nUpgrades and units can't be built at the same time" +
                                                         "\nEnables the Air Dive ability for the Wasp" + "\n\n300 <sprite=3>", "scalesDivePressed");
                HUDManager.Instance.ButtonGridButtons[diveIndex].interactable = false;
            }
            if (!rhinoGot && !typesInResearch.Contains(6) && building.upgradeableUpgrades.Contains(UpgradeTypes.RhinoGet))
            {
                HUDSkillButtons.SetButtonInfo(rhinoIndex, "Rhino" + "\nUpgrades and units can't be built at the same time" +
                                                          "\nEnables production of the Rhino" + "\n\n400 <sprite=3>", "scalesCommandRhino+");
                HUDManager.Instance.ButtonGridButtons[rhinoIndex].interactable = false;
            }
            if (!ressGot && !typesInResearch.Contains(7) && medicGot && building.upgradeableUpgrades.Contains(UpgradeTypes.RessGet))
            {
                HUDSkillButtons.SetButtonInfo(ressIndex, "Regeneration" + "\nUpgrades and units can't be built at the same time" +
                                                         "\nEnables the Regeneration ability for the Avatar" + "\n\n300 <sprite=3>", "scalesRess");
                HUDManager.Instance.ButtonGridButtons[ressIndex].interactable = false;
            }
        }
    }

    /// <summary>
    /// Checks price, cap and research state again at click time, because DNA or state may have
    /// changed since the button was drawn. On success it charges dnaCost*(level+1), marks code 0 as
    /// in research, starts research on the selected building, and hides the button and its icon.
    /// </summary>
    void AttackUpPressed()
    {
        if (GameData.players[0].dna >= dnaCost * (currentAttackLvl + 1) && currentAttackLvl < 3 && !typesInResearch.Contains(0))
        {
            GameData.players[0].RemoveDna(dnaCost * (currentAttackLvl + 1));
            typesInResearch.Add(0);
            GetSelectedBuilding().StartResearch(UpgradeTypes.AttackUp);
            HUDManager.Instance.ButtonGridButtons[attackIndex].gameObject.SetActive(false);
            HUDManager.Instance.ButtonGridButtonsIcons[attackIndex].gameObject.SetActive(false);
        }
        // Runs whether or not the purchase went through, so the grid is redrawn either way.
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Same flow as the attack upgrade, using code 1 and the defense level for the price.
    /// </summary>
    void DefenseUpPressed()
    {
        if (GameData.players[0].dna >= dnaCost * (currentDefenseLvl + 1) && currentDefenseLvl < 3 && !typesInResearch.Contains(1))
        {
            GameData.players[0].RemoveDna(dnaCost * (currentDefenseLvl + 1));
            typesInResearch.Add(1);
            GetSelectedBuilding().StartResearch(UpgradeTypes.DefenseUp);
            HUDManager.Instance.ButtonGridButtons[defenceIndex].gameObject.SetActive(false);
            HUDManager.Instance.ButtonGridButtonsIcons[defenceIndex].gameObject.SetActive(false);
        }
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Flat price of 400; code 2.
    /// </summary>
    void GetWaspPressed()
    {
        if (GameData.players[0].dna >= 400 && !waspGot && !typesInResearch.Contains(2))
        {
            typesInResearch.Add(2);
            GameData.players[0].RemoveDna(400);
            GetSelectedBuilding().StartResearch(UpgradeTypes.WaspGet);
            HUDManager.Instance.ButtonGridButtons[waspIndex].gameObject.SetActive(false);
            HUDManager.Instance.ButtonGridButtonsIcons[waspIndex].gameObject.SetActive(false);
        }
        HUDSkillButtons.SetCorrectButtons();
    }

    void GetMedicPressed()
    {
        if (GameData.players[0].dna >= 400 && !medicGot && !typesInResearch.Contains(3))
        {
            typesInResearch.Add(3);
            GameData.players[0].RemoveDna(400);
            GetSelectedBuilding().StartResearch(UpgradeTypes.MedicGet);
            HUDManager.Instance.ButtonGridButtons[medicIndex].gameObject.SetActive(false);
            HUDManager.Instance.ButtonGridButtonsIcons[medicIndex].gameObject.SetActive(false);
        }
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Code 6, price 400.
    /// </summary>
    void GetRhinoPressed()
    {
        if (GameData.players[0].dna >= 400 && !rhinoGot && !typesInResearch.Contains(6))
        {
            typesInResearch.Add(6);
            GameData.players[0].RemoveDna(400);
            GetSelectedBuilding().StartResearch(UpgradeTypes.RhinoGet);
            HUDManager.Instance.ButtonGridButtons[rhinoIndex].gameObject.SetActive(false);
            HUDManager.Instance.ButtonGridButtonsIcons[rhinoIndex].gameObject.SetActive(false);
        }
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Checks only the DNA amount, records code 4 and hides no button.
    /// </summary>
    void GetAcidPressed()
    {
        if (GameData.players[0].dna >= 400)
        {
            typesInResearch.Add(4);
            GameData.players[0].RemoveDna(400);
            GetSelectedBuilding().StartResearch(UpgradeTypes.AcidGet);
        }
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Code 5, price 300, and only when the wasp is owned.
    /// </summary>
    void GetDivePressed()
    {
        if (GameData.players[0].dna >= 300 && !diveGot && !typesInResearch.Contains(5) && waspGot)
        {
            typesInResearch.Add(5);
            GameData.players[0].RemoveDna(300);
            GetSelectedBuilding().StartResearch(UpgradeTypes.DiveGet);
            HUDManager.Instance.ButtonGridButtons[diveIndex].gameObject.SetActive(false);
            HUDManager.Instance.ButtonGridButtonsIcons[diveIndex].gameObject.SetActive(false);
        }
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Code 7, price 300, and only when the medic is owned.
    /// </summary>
    void GetRessPressed()
    {
        if (GameData.players[0].dna >= 300 && !ressGot && !typesInResearch.Contains(7) && medicGot)
        {
            typesInResearch.Add(7);
            GameData.players[0].RemoveDna(300);
            GetSelectedBuilding().StartResearch(UpgradeTypes.RessGet);
            HUDManager.Instance.ButtonGridButtons[ressIndex].gameObject.SetActive(false);
            HUDManager.Instance.ButtonGridButtonsIcons[ressIndex].gameObject.SetActive(false);
        }
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Returns a building only when exactly one object is selected, that object is a Building, and
    /// it is fully constructed; zero or several selections, a non-building or an unfinished
    /// building all give null.
    /// </summary>
    public static Building GetSelectedBuilding()
    {
        List<HiveObject> selUnits = UnitSelection.selectedUnits;
        if (selUnits.Count == 1)
        {
            if (selUnits[0] is Building)
            {
                Building selBuilding = (Building)selUnits[0];
                if (selBuilding != null && selBuilding.FullyConstructed == true)
                {
                    return selBuilding;
                }
            }
        }
        return null;
    }
}

/*
 * Shows research buttons while a single, fully built building that offers upgrades is selected,
 * charges DNA from player 0 when one is pressed and starts the matching research on that building.
 * Starting state comes from PermanentInfo when present. Every frame all buttons are hidden and
 * only the eligible ones are shown again: not yet owned, below level 3, not already in
 * typesInResearch, and for dive and ress only after Wasp or Medic is owned. typesInResearch holds
 * integer codes: 0 attack, 1 defense, 2 wasp, 3 medic, 4 acid, 5 dive, 6 rhino, 7 ress.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradesGUI : MonoBehaviour
{
    /// <summary>
    /// Base DNA price of attack and defense upgrades; from level n the next costs dnaCost times
    /// (n+1), so with 10 the three steps cost 10, 20 and 30.
    /// </summary>
    public int dnaCost = 10;

    [SerializeField] InterfaceObject attackUpButton;
    [SerializeField] InterfaceObject defenseUpButton;

    [SerializeField] InterfaceObject waspGetButton;
    [SerializeField] InterfaceObject medicGetButton;
    [SerializeField] InterfaceObject rhinoGetButton;
    [SerializeField] InterfaceObject acidGetButton;
    [SerializeField] InterfaceObject diveGetButton;
    [SerializeField] InterfaceObject ressGetButton;

    /// <summary>
    /// Levels run from 0 to 3; at 3 the matching button no longer shows.
    /// </summary>
    public int currentAttackLvl;
    public int currentDefenseLvl;

    public bool waspGot;
    public bool medicGot;
    public bool rhinoGot;
    public bool diveGot;
    public bool acidGot;
    public bool ressGot;

    public AudioClip upAttSound;
    public AudioClip upDefSound;

    public static UpgradesGUI instance;

    public List <int> typesInResearch = new List<int>();

    void Awake()
    {
        instance = this;
        
        // Change based on PermanantInfo script
        if (PermanentInfo.instance != null)
        {
            // Persisted levels above 3 are clamped to 3.
            if (PermanentInfo.instance.currentAttackLvl <= 3)
            {
                currentAttackLvl = PermanentInfo.instance.currentAttackLvl;
            }
            else
            {
                currentAttackLvl = 3;
            }
            if(PermanentInfo.instance.currentDefenseLvl <= 3)
            {
                currentDefenseLvl = PermanentInfo.instance.currentDefenseLvl;
            }
            else
            {
                currentDefenseLvl = 3;
            }

            // Each flag is read only if its persisted array is long enough: unitUpgrades holds
            // wasp, medic and rhino at 0 to 2, and abilityUpgrades holds dive at 1 and ress at 2;
            // index 0 of abilityUpgrades is not read here.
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


        attackUpButton.pressed += AttackUpPressed;
        // Tooltips are built after loading so they price the next level, e.g. a loaded level 1
        // reads "Level 2" at 20 DNA with the default dnaCost.
        attackUpButton.tooltip = "Attack Upgrade Level " + (currentAttackLvl + 1) + " \n \n" + "Increases attack damage of your insectoid units. \n \n" + " Cost: " + dnaCost * (currentAttackLvl+1) + " DNA";

        defenseUpButton.pressed += DefenseUpPressed;
        defenseUpButton.tooltip = "Defense Upgrade Level " + (currentDefenseLvl + 1) + " \n \n" + "Increases defense of your insectoid units. \n \n" + " Cost: " + dnaCost * (currentDefenseLvl + 1) + " DNA";

        waspGetButton.pressed += GetWaspPressed;

        medicGetButton.pressed += GetMedicPressed;

        diveGetButton.pressed += GetDivePressed;

        rhinoGetButton.pressed += GetRhinoPressed;

        ressGetButton.pressed += GetRessPressed;
    }

    /// <summary>
    /// Set once the all-upgrades achievement has been reported, so it is sent at most once per
    /// component.
    /// </summary>
    bool upgradesChecked;


    // Update is called once per frame
    void Update()
    {
        // Hiding first and then re-showing makes visibility depend only on this frame's state and
        // selection.
        HideAllButtons();
        ActivateButtons();

        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null && !upgradesChecked)
        {
            // All five unlock flags must be true; attack and defense levels play no part.
            if (medicGot == true && waspGot == true && rhinoGot == true && ressGot == true && diveGot == true)
            {
                SteamStatsAndAchievements.instance.AllUpgradesGet();
                upgradesChecked = true;
            }
        }
    }

    void AttackUpPressed()
    {
        // DNA is checked and removed before research starts; the level itself is not raised here,
        // so the tooltip is rewritten for the level after the one being researched, e.g. from
        // level 1 it reads "Level 3" at 30 DNA.
        if (GameData.players[0].dna >= dnaCost * (currentAttackLvl + 1))
        {
            GameData.players[0].RemoveDna(dnaCost * (currentAttackLvl + 1));
            // Code 0 keeps the attack button hidden from the next frame on, since ActivateButtons
            // checks the list.
            typesInResearch.Add(0);
            GetSelectedBuilding().StartResearch(UpgradeTypes.AttackUp);
            GetComponent<AudioSource>().clip = upAttSound;
            GetComponent<AudioSource>().Play();
            attackUpButton.tooltip = "Attack Upgrade Level " + (currentAttackLvl + 2) + " \n \n" + "Upgrades the damage of your units. \n \n" + "Cost: " + dnaCost * (currentAttackLvl + 2) +" DNA";
        }
    }

    /// <summary>
    /// Mirrors the attack upgrade with code 1 and the defense sound.
    /// </summary>
    void DefenseUpPressed()
    {
        if (GameData.players[0].dna >= dnaCost * (currentDefenseLvl + 1))
        {
            GameData.players[0].RemoveDna(dnaCost * (currentDefenseLvl + 1));
            typesInResearch.Add(1);
            GetSelectedBuilding().StartResearch(UpgradeTypes.DefenseUp);
            GetComponent<AudioSource>().clip = upDefSound;
            GetComponent<AudioSource>().Play();
            defenseUpButton.tooltip = "Defense Upgrade Level " + (currentDefenseLvl + 2) + " \n \n" + "Upgrades the Defense of your units. \n \n" + " Cost: " + dnaCost * (currentDefenseLvl + 2) + " DNA";
        }
    }

    void GetWaspPressed()
    {
        // Unit unlocks cost a flat 400 DNA and ability unlocks 300.
        if (GameData.players[0].dna >= 400)
        {
            typesInResearch.Add(2);
            GameData.players[0].RemoveDna(400); 
            GetSelectedBuilding().StartResearch(UpgradeTypes.WaspGet); 
        }
    }

    void GetMedicPressed() 
    {
        if (GameData.players[0].dna >= 400)
        {
            typesInResearch.Add(3);
            GameData.players[0].RemoveDna(400);
            GetSelectedBuilding().StartResearch(UpgradeTypes.MedicGet);
        }
    }

    void GetRhinoPressed()
    {
        if (GameData.players[0].dna >= 400)
        {
            typesInResearch.Add(6);
            GameData.players[0].RemoveDna(400);
            GetSelectedBuilding().StartResearch(UpgradeTypes.RhinoGet);
        }
    }

    void GetAcidPressed()
    {
        if (GameData.players[0].dna >= 400)
        {
            typesInResearch.Add(4);
            GameData.players[0].RemoveDna(400);
            GetSelectedBuilding().StartResearch(UpgradeTypes.AcidGet);
        }
    }

    void GetDivePressed()
    {
        if (GameData.players[0].dna >= 300)
        {
            typesInResearch.Add(5);
            GameData.players[0].RemoveDna(300);
            GetSelectedBuilding().StartResearch(UpgradeTypes.DiveGet);
        }
    }

    void GetRessPressed()
    {
        if (GameData.players[0].dna >= 300)
        {
            typesInResearch.Add(7);
            GameData.players[0].RemoveDna(300);
            GetSelectedBuilding().StartResearch(UpgradeTypes.RessGet);
        }
    }

    void HideAllButtons()
    {
        attackUpButton.SetActive(false);
        defenseUpButton.SetActive(false);
        waspGetButton.SetActive(false);
        medicGetButton.SetActive(false);
        rhinoGetButton.SetActive(false);
        diveGetButton.SetActive(false);
        ressGetButton.SetActive(false);
    }

    void ActivateButtons()
    {
        // Buttons appear only when GetSelectedBuilding finds a building with hasUpgrades; the
        // press handlers call StartResearch on that same lookup.
        if (GetSelectedBuilding() != null && GetSelectedBuilding().hasUpgrades)
        {
            if (currentAttackLvl < 3 && !typesInResearch.Contains(0))
            {
                attackUpButton.SetActive(true);
            }

            if (currentDefenseLvl < 3 && !typesInResearch.Contains(1))
            {
                defenseUpButton.SetActive(true);
            }

            if (!waspGot && !typesInResearch.Contains(2))
            {
                waspGetButton.SetActive(true);
            }

            if (!medicGot && !typesInResearch.Contains(3))
            {
                medicGetButton.SetActive(true);
            }

            // Dive needs Wasp owned, and ress needs Medic owned.
            if (!diveGot && !typesInResearch.Contains(5) && waspGot)
            {
                diveGetButton.SetActive(true);
            }

            if (!rhinoGot && !typesInResearch.Contains(6))
            {
                rhinoGetButton.SetActive(true);
            }

            if (!ressGot && !typesInResearch.Contains(7) && medicGot)
            {
                ressGetButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Returns a building only when exactly one object is selected and it is a fully constructed
    /// Building; any other selection, including none, returns null.
    /// </summary>
    public Building GetSelectedBuilding()
    {
        List<HiveObject> selectedUnits = UnitSelection.selectedUnits;
        if (selectedUnits.Count == 1 && selectedUnits[0] is Building)
        {
            Building building = selectedUnits[0] as Building;
            if (building != null && building.FullyConstructed)
                return building;
        }

        return null;
    }

}

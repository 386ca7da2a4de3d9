/*
 * Drives the middle panel of the HUD, rebuilding it every frame from the current UnitSelection.
 * Awake fills lookup tables that map enum values (unit, building, upgrade and targetable types,
 * plus equip slots) to display names and sprite names, and wires the six equip slot buttons.
 * Update reduces the selection to either one object (a unit group, building or targetable) or a
 * list of distinct unit groups. It then toggles the single or multi panel and calls
 * SingleSelection or MultipleSelection to fill it. Button callbacks for group icons, equip slots
 * and queue icons act back on the selection, the equipped items and the building queues, using the
 * doubleClicked and selectedItem state that Update arms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene singleton holding the panel's InterfaceObject widgets, which are serialized fields
/// assigned in the Unity inspector.
/// </summary>
public class MiddleInformationGUI : MonoBehaviour
{

    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    public static MiddleInformationGUI Instance;
    /// <summary>
    /// Which panel was shown last frame: 0 none, 1 single selection, 2 multiple selection. Update
    /// compares against it so it only calls SetActive on the two panels when the mode changes.
    /// </summary>
    private int selected = 0;

    [SerializeField] private InterfaceObject singleSelection;//containter for information of single selected thing
    [SerializeField] private InterfaceObject multiSelection;//when selecting multiple enemies/units
    [SerializeField] private InterfaceObject hiveObjectName;//single selected hiveobject name text
    [SerializeField] private InterfaceObject hiveObjectHealth;//single selected hiveobject health background
    [SerializeField] private InterfaceObject hiveObjectHealthPieces;//single selected hiveobject health pieces
    [SerializeField] private InterfaceObject hiveObjectHealthText;//single selected hiveobject health text
    [SerializeField] private InterfaceObject unitsInSquad;//list of units in the squad
    [SerializeField] private InterfaceObject inventorySlots;//equip slots
    [SerializeField] private InterfaceObject enemyStats;//list of enemy stats
    [SerializeField] private InterfaceObject constructionbarBackground;//single selected hiveobject construction bar background
    [SerializeField] private InterfaceObject constructionbarPieces;//single selected hiveobject construction bar pieces
    [SerializeField] private InterfaceObject constructionText;//single selected hiveobject construction text
    [SerializeField] private InterfaceObject constructionQueue;//construction queue
    [SerializeField] private InterfaceObject unitGroups;//selected unit group display

    /// <summary>
    /// Distinct unit groups of the current multi-selection, rebuilt from scratch every Update;
    /// MultipleSelection indexes it by icon slot and GroupPressed by the pressed index.
    /// </summary>
    private List<UnitGroup> selectedUnits = new List<UnitGroup>();

    /// <summary>
    /// These public arrays are serialized by Unity, but Awake replaces each of them with new arrays
    /// of its own sizes, so the sizes declared here and any inspector values never reach the
    /// lookups. Each table is indexed by casting an enum value to int, so its entries must stay in
    /// the enum's numeric order.
    /// </summary>
    public string[] unitNames = new string[41]; //the names shown in hud on map
    public string[] buildingNames = new string[3]; //the names shown in hud on map
    public string[] targetableNames = new string[5]; //the names shown in hud on map
    public string[] unitSpriteNames = new string[27]; //the icon in queue (bottom)
    public string[] unitBuildingSpriteNames = new string[27]; //the icons in unit spawner hud middle
    public string[] upgradeNames = new string[8]; //the names shown in hud on map
    private string[] upgradeBuildNames = new string[8]; //the icons in unit spawner hud middle
    /// <summary>
    /// Defaults per equip slot index 0 to 5, shown when the slot is empty; the same index is the
    /// parameter passed to EquipSlotPressed and the index into a group's equips.
    /// </summary>
    private string[] inventorySlotSprites = new string[6];
    private string[] inventorySlotNames = new string[6];

    /// <summary>
    /// The single object shown in the single panel this frame, or null; reset at the start of every
    /// Update. CancelPressed reads it to find the building whose queue to change.
    /// </summary>
    private HiveObject selectedHiveObject;
    /// <summary>
    /// Armed by Update on a left double-click and reset by GroupPressed or EquipSlotPressed when
    /// they act on it.
    /// </summary>
    private bool doubleClicked = false;
    /// <summary>
    /// Index of the last group icon pressed, -1 when none; it goes back to -1 after a double-click
    /// reselects a group.
    /// </summary>
    private int pressedGroup = -1;
    /// <summary>
    /// Item in the last equip slot pressed, null for an empty slot; while set, a double-click arms
    /// doubleClicked so the next EquipSlotPressed unequips it.
    /// </summary>
    private ItemStats selectedItem = null;

    private void Awake()
    {
        // Only the first instance registers itself; a later one still runs the rest of Awake on
        // its own fields.
        if(Instance == null) { Instance = this; }

        // The sizes set here are what the length checks in SingleSelection compare against. Adding
        // an entry below without enlarging its array makes the i++ assignment throw
        // IndexOutOfRangeException.
        unitNames = new string[49];
        buildingNames = new string[19];
        targetableNames = new string[5];
        unitSpriteNames = new string[46];
        unitBuildingSpriteNames = new string[30];
        upgradeNames = new string[8];
        upgradeBuildNames = new string[8];
        // One running index is reset to 0 before each table so every entry lands at the position
        // of its enum value.
        int i = 0;

        //unit names used for icons
        unitNames[i++] = "nope";
        unitNames[i++] = "Worker";
        unitNames[i++] = "Hunter";
        unitNames[i++] = "Medic";
        unitNames[i++] = "Salvage";
        unitNames[i++] = "Turtle";
        unitNames[i++] = "Legionnaire";
        unitNames[i++] = "Hive Queen";
        unitNames[i++] = "Ancient";
        unitNames[i++] = "Ara'lok";
        unitNames[i++] = "Ara'lok";
        unitNames[i++] = "Ara'lok";
        unitNames[i++] = "Ara'lok";
        unitNames[i++] = "Ara'lok Damned";
        unitNames[i++] = "Ara'lok Damned";
        unitNames[i++] = "Ara'lok Damned";
        unitNames[i++] = "Ara'lok Damned";
        unitNames[i++] = "Wraith";
        unitNames[i++] = "Chalatoi";
        unitNames[i++] = "Rhino";
        unitNames[i++] = "Dimetrodon";
        unitNames[i++] = "Chalatoi";
        unitNames[i++] = "Chalatoi";
        unitNames[i++] = "Chalatoi";
        unitNames[i++] = "Chalatoi";
        unitNames[i++] = "Chalatoi";
        unitNames[i++] = "Wasp";
        unitNames[i++] = "Necromancer";
        unitNames[i++] = "Avatar";
        unitNames[i++] = "Gatekeeper";
        unitNames[i++] = "Infected Worker";
        unitNames[i++] = "Infected Legionnaire";
        unitNames[i++] = "Infected Hunter";
        unitNames[i++] = "Infected Medic";
        unitNames[i++] = "Infected Wasp";
        unitNames[i++] = "Infected Queen";
        unitNames[i++] = "Arkanoth";
        unitNames[i++] = "Ara'desh";
        unitNames[i++] = "Chalatoi";
        unitNames[i++] = "Necromancer";
        unitNames[i++] = "Tentacle";
        unitNames[i++] = "The Drowned God";
        unitNames[i++] = "Tentacle";
        unitNames[i++] = "Im lost in translation1";
        unitNames[i++] = "Behemoth";
        unitNames[i++] = "Infestor";
        unitNames[i++] = "Im lost in translation3";
        unitNames[i++] = "Im lost in translation4";
        unitNames[i++] = "Im lost in translation5";

        // Sprite names for squad and multi-selection icons; MultipleSelection also uses Outline
        // followed by this name as the highlight sprite of the main group.
        i = 0;
        //unit icon sprite names
        unitSpriteNames[i++] = "nope";
        unitSpriteNames[i++] = "groupMediumMiner";
        unitSpriteNames[i++] = "groupMediumHunter";
        unitSpriteNames[i++] = "groupMediumMedic";
        unitSpriteNames[i++] = "groupMediumMiner"; //salvage
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "groupMediumLegionnaire";
        unitSpriteNames[i++] = "groupMediumHiveQueen";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "groupMediumRhino";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "groupMediumWasp";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "groupAvatar";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[i++] = "";
        unitSpriteNames[44] = "";
        unitSpriteNames[45] = "";


        // Sprite names for the construction queue icons of a unit-producing building, looked up by
        // the queued unit's type after a length check.
        i = 0;
        //unit icon sprite names, used for spawner
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "commandSlotMiner";
        unitBuildingSpriteNames[i++] = "commandSlotHunter";
        unitBuildingSpriteNames[i++] = "commandSlotMedic";
        unitBuildingSpriteNames[i++] = "commandSlotSalvageUnit";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "commandSlotLegionnaire";
        unitBuildingSpriteNames[i++] = "commandSlotHiveQueen";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "commandSlotRhino";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "commandSlotWasp";
        unitBuildingSpriteNames[i++] = "";
        unitBuildingSpriteNames[i++] = "commandSlotAvatar";
        unitBuildingSpriteNames[i++] = "";

        // Looked up by (int)building.BuildingName for the name text.
        i = 0;
        //building names used for icons
        buildingNames[i++] = "Hive";
        buildingNames[i++] = "Barracks";
        buildingNames[i++] = "Worker Den";
        buildingNames[i++] = "Chief's Hut";
        buildingNames[i++] = "Skull Den";
        buildingNames[i++] = "Hut";
        buildingNames[i++] = "Hut";
        buildingNames[i++] = "Forge";
        buildingNames[i++] = "Turret";
        buildingNames[i++] = "Infected Hive";
        buildingNames[i++] = "Infected Barracks";
        buildingNames[i++] = "Infected Worker Den";
        buildingNames[i++] = "Burrow";
        buildingNames[i++] = "Burrow";
        buildingNames[i++] = "Burrow";
        buildingNames[i++] = "Burrow";
        buildingNames[i++] = "Spring";
        buildingNames[i++] = "Nestling Mound";
        buildingNames[i++] = "Conch";

        // Looked up by (int)upgrade.upgradeType for the construction text and the queue tooltips.
        i = 0;
        //upgrade names used for icon 
        upgradeNames[i++] = "Attack Upgrade";
        upgradeNames[i++] = "Defense Upgrade";
        upgradeNames[i++] = "Research: Wasp";
        upgradeNames[i++] = "Research: Medic";
        upgradeNames[i++] = "Research: Corrosive Acid";
        upgradeNames[i++] = "Research: Air Dive";
        upgradeNames[i++] = "Research: Rhino";
        upgradeNames[i++] = "Research: Regeneration";

        // Queue icon sprite names per upgrade type, in the same order as upgradeNames.
        i = 0;
        //upgrade names used for icon 
        upgradeBuildNames[i++] = "commandSlotAttack";
        upgradeBuildNames[i++] = "commandSlotHold";
        upgradeBuildNames[i++] = "commandSlotWasp";
        upgradeBuildNames[i++] = "commandSlotMedic";
        upgradeBuildNames[i++] = "";
        upgradeBuildNames[i++] = "commandSlotDive";
        upgradeBuildNames[i++] = "commandSlotRhino";
        upgradeBuildNames[i++] = "commandSlotRess";

        // Looked up by (int)TargetableType for the name of a selected targetable.
        i = 0;
        //targetable,,
        targetableNames[i++] = "Sandpile";
        targetableNames[i++] = "Mineral Vein";
        targetableNames[i++] = "Fishing spot";
        targetableNames[i++] = "Turtle Carcass";
        targetableNames[i++] = "Chest";

        i = 0;
        //equip names
        inventorySlotNames[i++] = "Shield";
        inventorySlotNames[i++] = "Armor";
        inventorySlotNames[i++] = "Ring";
        inventorySlotNames[i++] = "Weapon";
        inventorySlotNames[i++] = "Helmet";
        inventorySlotNames[i++] = "Ring";

        i = 0;
        //sprite names for equips
        inventorySlotSprites[i++] = "Icon_Shield"; 
        inventorySlotSprites[i++] = "Icon_Armor"; 
        inventorySlotSprites[i++] = "Icon_Trink1"; 
        inventorySlotSprites[i++] = "Icon_Weapon"; 
        inventorySlotSprites[i++] = "Icon_HeadGear"; 
        inventorySlotSprites[i++] = "Icon_Trink2"; 
        // Creates six slot groups, one per equip index, before the loop below wires them.
        inventorySlots.SetGroups(6);

        int j = 0;
        // Each Slot button calls EquipSlotPressed with its own index j (0 to 5) as the delegate
        // parameter, and its text carries the same index.
        foreach (InterfaceGroup g in inventorySlots.groups)
        {
            g.interfaceObjectsByName["Slot"].pressedWithParameter = EquipSlotPressed;
            g.interfaceObjectsByName["Slot"].delegateParameter = j;
            g.interfaceObjectsByName["Slot"].Text = j + "";
            j += 1;
        }
    }

    /// <summary>
    /// Runs every frame and rebuilds the view from UnitSelection.selectedUnits, so nothing of the
    /// previous frame's selection survives except the panel mode kept in selected.
    /// </summary>
    private void Update()
    {
        selectedUnits = new List<UnitGroup>();
        selectedHiveObject = null;
        // A double-click counts only after a press on the main selected group or while an equip
        // slot holding an item is selected; the flag then waits for GroupPressed or
        // EquipSlotPressed.
        if (Controls.mouseLeftDoubleClick)
        {
            if (pressedGroup == UnitSelection.mainSelectionIndex || selectedItem != null)
            {
                doubleClicked = true;
            }
        }

        // With exactly one selected object, it becomes the single view: a unit is shown through
        // its group, otherwise a building or a targetable is shown. A unit without a group that is
        // neither stays unshown. With several objects, only units that belong to a group are
        // collected.
        foreach (HiveObject t in UnitSelection.selectedUnits)
        {
            Unit u = t as Unit;
            if (UnitSelection.selectedUnits.Count == 1)
            {
                if (u != null && u.Group != null)
                {
                    selectedHiveObject = u.Group;
                }
                else
                {
                    Building b = t as Building;
                    if (b != null)
                    {
                        selectedHiveObject = b;
                    }
                    else
                    {
                        Targetable targetable = t as Targetable;
                        if (targetable != null)
                        {
                            selectedHiveObject = targetable;
                        }
                    }
                }
            }
            else if (u != null && u.Group != null)
            {
                selectedUnits.Add(u.Group);
            }
        }
        // Several selected units of one squad collapse into one entry, e.g. three units of group A
        // and two of group B give two entries.
        selectedUnits = selectedUnits.Distinct().ToList();

        // A multi-selection covering only one group is shown like a single selection of that
        // group.
        if (selectedUnits.Count == 1)
        {
            selectedHiveObject = selectedUnits[0];
            selectedUnits.Clear();
        }

        // Nothing showable is selected: both panels are hidden and the mode resets, so the next
        // selection re-activates its panel.
        if (selectedUnits.Count == 0 && selectedHiveObject == null)
        {
            multiSelection.SetActive(false);
            singleSelection.SetActive(false);
            selected = 0;
            return;
        }

        if (selectedHiveObject != null)
        {
            // Panels are toggled only when the mode changes, while their content is refilled every
            // frame.
            if (selected != 1)
            {
                multiSelection.SetActive(false);
                singleSelection.SetActive(true);
            }
            selected = 1;
            SingleSelection();
        }
        else
        {
            if (selected != 2)
            {
                singleSelection.SetActive(false);
                multiSelection.SetActive(true);
            }
            selected = 2;
            MultipleSelection();
        }
    }

    /// <summary>
    /// Fills the single panel for selectedHiveObject by its runtime type. Each case first calls
    /// HideUnHideBetweenBuildingAndUnit to restore widgets that another case or an earlier frame
    /// may have hidden, then fills health, name and the construction area.
    /// </summary>
    void SingleSelection()
    {
        HiveObject h = selectedHiveObject;
        switch (h)
        {
            case UnitGroup _:
                HideUnHideBetweenBuildingAndUnit(true);
                UnitGroup unitGroup = h as UnitGroup;
                // Bar width is the life fraction, e.g. Life 30 of MaxLife 40 gives an x scale of
                // 0.75.
                hiveObjectHealthPieces.CustomScale = new Vector2(unitGroup.Life / unitGroup.MaxLife, 1);
                hiveObjectHealthText.Text = Mathf.RoundToInt(unitGroup.Life) + "/" + unitGroup.MaxLife;
                hiveObjectHealthPieces.Color = new Color(1, 0, 0);
                hiveObjectHealth.tooltip = unitGroup.Life + "/" + unitGroup.MaxLife;
                // The squad's first unit supplies the name, the stats and the icon type for the
                // whole squad.
                Unit firstUnitInSquad = unitGroup.Units[0];

                // A unit's own Name wins; an empty one falls back to the table entry for its
                // UnitType.
                if (firstUnitInSquad.Name != "")
                {
                    hiveObjectName.Text = firstUnitInSquad.Name;
                }
                else
                {
                    hiveObjectName.Text = unitNames[(int)firstUnitInSquad.UnitType];
                }

                // Player 0's squads reuse the construction bar as an experience bar and the two
                // queue slots as stat slots; other players' squads hide that area.
                if (unitGroup.Player == 0)
                {
                    constructionText.Text = "Level " + unitGroup.CurrentLevel;
                    // Both operands are cast to float so the division gives a fraction, e.g. 150
                    // of 200 experience gives 0.75.
                    constructionbarPieces.CustomScale = new Vector2((float) unitGroup.ExpAmount / (float) LevelupManager.Instance.xpRequirement, 1);
                    constructionbarBackground.tooltip = unitGroup.ExpAmount + "/" + LevelupManager.Instance.xpRequirement;
                    constructionbarPieces.Color = new Color(0.4f, 0, 1);
                    constructionQueue.SetGroups(2);
                    for (int i = 0; i < 2; i++)
                    {
                        InterfaceGroup group = constructionQueue.groups[i];
                        InterfaceObject groupImage = group.interfaceObjectsByName["ConstructionIcon"];
                        InterfaceObject statValue = group.interfaceObjectsByName["Value"];
                        if (i == 0)
                        {
                            groupImage.SpriteName = "ActionIcon_Attack_AlphaSmall";
                            if (unitGroup.UnitCount > 1)
                            {

                                // For a squad of more than one unit, a leader stronger than the
                                // default shows both values, e.g. defaultDamage 10 and Damage 14
                                // give the text 10 (14) and a two-line tooltip; otherwise only
                                // Damage is shown.
                                groupImage.tooltip = firstUnitInSquad.Damage > firstUnitInSquad.defaultDamage ? "Squad's Attack " + firstUnitInSquad.defaultDamage + "\nLeader's Attack " + firstUnitInSquad.Damage : "Squad's Attack " + firstUnitInSquad.Damage;
                                statValue.Text = firstUnitInSquad.Damage > firstUnitInSquad.defaultDamage ? firstUnitInSquad.defaultDamage + " (" + firstUnitInSquad.Damage + ")" : "" + firstUnitInSquad.Damage;
                            }
                            else
                            {
                                groupImage.tooltip = "Attack " + firstUnitInSquad.Damage;
                                statValue.Text = "" + firstUnitInSquad.Damage;
                            }
                        }
                        else if (i == 1)
                        {
                            groupImage.SpriteName = "ActionIcon_Defence_AlphaSmall";
                            if (unitGroup.UnitCount > 1)
                            {

                                // Same rule as the attack slot, using defense and defaultDefense.
                                groupImage.tooltip = firstUnitInSquad.defense > firstUnitInSquad.defaultDefense ? "Squad's Defense " + firstUnitInSquad.defaultDefense + "\nLeader's Defense " + firstUnitInSquad.defense : "Squad's Defense " + firstUnitInSquad.defense;
                                statValue.Text = firstUnitInSquad.defense > firstUnitInSquad.defaultDefense ? firstUnitInSquad.defaultDefense + " (" + firstUnitInSquad.defense + ")" : "" + firstUnitInSquad.defense;
                            }
                            else
                            {
                                groupImage.tooltip = "Defense " + firstUnitInSquad.defense;
                                statValue.Text = "" + firstUnitInSquad.defense;
                            }
                        }
                    }
                }
                else
                {
                    constructionbarBackground.SetActive(false);
                    constructionText.SetActive(false);
                    constructionQueue.SetActive(false);
                }

                // Fills all six equip slots from the group of the first object in
                // UnitSelection.selectedUnits, skipping every slot when that object is null or not
                // a Unit.
                for (int i = 0; i < 6; i++)
                {
                    HiveObject u = UnitSelection.selectedUnits[0];
                    if (u == null) continue;
                    if (!(u is Unit)) continue;
                    var itemStats = (UnitSelection.selectedUnits[0] as Unit).Group.equips[i];

                    InterfaceObject obj = inventorySlots.groups[i].interfaceObjectsByName["Slot"];

                    // Another player's unit shows every slot as an empty icon with no tooltip.
                    if (u.Player != 0)
                    {
                        obj.SpriteName = "item_icon_empty";
                        obj.tooltip = "";
                    }
                    else if (itemStats != null)
                    {
                        // Uses the item's icon sprite name if it has one, otherwise builds one
                        // from the item's name with (Clone) removed, e.g. Sword(Clone) gives
                        // item_icon_Sword.
                        obj.SpriteName = itemStats.icon != null ? itemStats.icon.name : "item_icon_" + itemStats.name.Replace("(Clone)", "");
                        obj.tooltip = itemStats.itemFullName + "\n\n";
                        obj.tooltip += itemStats.itemType + "\n";
                        // A bonus line appears only when the value is non-zero; positive values
                        // get a plus sign and negative ones print with their own minus, e.g. -2
                        // shows Health -2.
                        if (itemStats.hpplus > 0 || itemStats.hpplus < 0)
                            obj.tooltip += itemStats.hpplus > 0 ? "Health +" + itemStats.hpplus + "\n" : "Health " + itemStats.hpplus + "\n";
                        if (itemStats.attackplus > 0 || itemStats.attackplus < 0)
                            obj.tooltip += itemStats.attackplus > 0 ? "Attack +" + itemStats.attackplus + "\n" : "Attack " + itemStats.attackplus + "\n";
                        if (itemStats.defplus > 0 || itemStats.defplus < 0)
                            obj.tooltip += itemStats.defplus > 0 ? "Defense +" + itemStats.defplus + "\n" : "Defense " + itemStats.defplus + "\n";
                        // These bonuses are listed only when positive; zero or negative values add
                        // nothing.
                        if (itemStats.armorPierce > 0)
                            obj.tooltip += "Armor Pierce +" + itemStats.armorPierce + "\n";
                        if (itemStats.lifeLeech > 0)
                            obj.tooltip += "Life Leech +" + itemStats.lifeLeech + "%\n";
                        if (itemStats.critChance > 0)
                            obj.tooltip += "Chance to Critical Strike +" + itemStats.critChance + "%\n";
                        if (itemStats.poisonChance > 0)
                            obj.tooltip += "Chance to Poison on hit +" + itemStats.poisonChance + "%\n";
                        if (itemStats.maimChance > 0)
                            obj.tooltip += "Chance to Maim on hit +" + itemStats.maimChance + "%\n";
                        if (itemStats.cleaveChance > 0)
                            obj.tooltip += "Chance to inflict Area damage +" + itemStats.cleaveChance + "%\n";
                        if (itemStats.dodgeChance > 0)
                            obj.tooltip += "Chance to Dodge attacks +" + itemStats.dodgeChance + "%\n";
                        if (itemStats.blockAmount > 0)
                            obj.tooltip += "35% Chance to Block " +itemStats.blockAmount+ " damage\n";
                        if (itemStats.thornsAmount > 0)
                            obj.tooltip += "Reflect " + itemStats.thornsAmount + " damage when hit\n";
                    } else
                    {
                        // An empty own slot shows that slot's default icon, with the slot name as
                        // tooltip.
                        obj.SpriteName = inventorySlotSprites[i];
                        obj.tooltip = inventorySlotNames[i];
                    }
                }

                if (unitGroup.Player == 0)
                {
                    // One icon per squad member; all use the first unit's type sprite, and each is
                    // tinted toward red by its own missing life, e.g. 25 of 100 life gives a blend
                    // weight of 0.75 toward red.
                    unitsInSquad.SetGroups(unitGroup.Units.Count);
                    for (int i = 0; i < unitGroup.Units.Count; i++)
                    {
                        InterfaceObject obj = unitsInSquad.groups[i].interfaceObjectsByName["UnitIcon"];
                        obj.SpriteName = unitSpriteNames[(int)firstUnitInSquad.UnitType];
                        float t = unitGroup.Units[i].Life / unitGroup.Units[i].maxLife;
                        obj.Color = Color.Lerp(obj.defaultColor, Color.red, 1 - t);
                    }
                }
                else
                {
                    // Other players' squads show a plain attack and defense list instead of the
                    // squad icons.
                    unitsInSquad.SetActive(false);

                    enemyStats.SetActive(true);
                    enemyStats.SetGroups(2);
                    for (int i = 0; i < 2; i++)
                    {
                        InterfaceGroup group = enemyStats.groups[i];
                        InterfaceObject groupImage = group.interfaceObjectsByName["StatIcon"];
                        InterfaceObject statValue = group.interfaceObjectsByName["Value"];
                        if (i == 0)
                        {
                            groupImage.SpriteName = "ActionIcon_Attack_AlphaSmall";
                            statValue.Text = "" + firstUnitInSquad.Damage;
                            groupImage.tooltip = "Attack: " + firstUnitInSquad.Damage;

                        }
                        else if (i == 1)
                        {
                            groupImage.SpriteName = "ActionIcon_Defence_AlphaSmall";
                            statValue.Text = "" + firstUnitInSquad.defense;
                            groupImage.tooltip = "Defense: " + firstUnitInSquad.defense;

                        }
                    }

                }
                break;

            // Buildings hide the squad and equip widgets, and take their name from buildingNames
            // by BuildingName.
            case Building _:
                HideUnHideBetweenBuildingAndUnit(false);
                Building building = h as Building;
                hiveObjectHealthPieces.CustomScale = new Vector2(building.Life / building.maxLife, 1);
                hiveObjectHealthText.Text = Mathf.RoundToInt(building.Life) + "/" + building.maxLife;
                hiveObjectHealthPieces.Color = new Color(1, 0, 0);
                hiveObjectHealth.tooltip = building.Life + "/" + building.maxLife;

                hiveObjectName.Text = buildingNames[(int)building.BuildingName];

                // Another player's building shows only health and name.
                if (building.Player != 0)
                {
                    constructionbarBackground.SetActive(false);
                    constructionText.SetActive(false);
                    constructionQueue.SetActive(false);
                    break;
                }
                
                constructionbarPieces.Color = new Color(1f, 0.64f, 0.22f);
                // While being built the bar shows PercentDone, with an infinite value treated as
                // 0; the tooltip is the truncated percentage, e.g. 0.456 gives 45, and the queue
                // is emptied.
                if (!building.FullyConstructed)
                {
                    constructionText.Text = "CONSTRUCTING";
                    constructionbarPieces.CustomScale = new Vector2(float.IsInfinity(building.PercentDone) ? 0 : building.PercentDone, 1);
                    constructionbarBackground.tooltip = float.IsInfinity(building.PercentDone) ? "0" : "" + (int)(building.PercentDone * 100);
                    constructionQueue.SetGroups(0);
                }
                else
                {
                    // A unit queue shows at most four icons, e.g. six queued units give four
                    // slots.
                    if (building.UnitsUnderConstruction.Count > 0)
                    {
                        float size = building.UnitsUnderConstruction.Count;
                        
                        if (size > 4)
                        {
                            size = 4;
                        }
                        int i = 0;

                        constructionQueue.SetGroups((int)size);
                        // Walks building.unitsList; reaching the slot limit returns from
                        // SingleSelection, which ends the whole method since no work follows the
                        // switch.
                        foreach (var unit in building.unitsList)
                        {
                            if (i >= size) return;
                            // The first entry drives the construction text and bar, so the bar
                            // shows progress of the item at the front of the list.
                            if (i == 0)
                            {
                                if ((int) unit.UnitType < unitNames.Length)
                                {
                                    constructionText.Text = unitNames[(int) unit.UnitType];
                                }

                                constructionbarPieces.CustomScale = new Vector2(unit.PercentDone, 1);
                                constructionbarBackground.tooltip = float.IsInfinity(unit.PercentDone) ? "0" : "" + (int)(unit.PercentDone * 100);
                            }

                            InterfaceGroup group = constructionQueue.groups[i];
                            InterfaceObject groupImage = group.interfaceObjectsByName["ConstructionIcon"];
                            group.interfaceObjectsByName["Value"].Text = "";
                            // The length checks leave a slot's previous sprite or tooltip
                            // unchanged when the type has no table entry.
                            if ((int) unit.UnitType < unitBuildingSpriteNames.Length)
                            {
                                groupImage.SpriteName = unitBuildingSpriteNames[(int) unit.UnitType];
                                
                            }

                            if ((int) unit.UnitType < unitNames.Length)
                            {
                                groupImage.tooltip = unitNames[(int) unit.UnitType];
                            }

                            i += 1;
                            // Every queue slot is rebound to CancelPressed with its position as
                            // parameter, so pressing slot 2 cancels index 2 of the queue; the
                            // rebinding repeats once per listed entry.
                            int m = 0;
                            foreach (InterfaceGroup intg in constructionQueue.groups)
                            {
                                intg.interfaceObjectsByName["ConstructionIcon"].pressedWithParameter = CancelPressed;
                                intg.interfaceObjectsByName["ConstructionIcon"].delegateParameter = m;
                                intg.interfaceObjectsByName["ConstructionIcon"].Text = m + "";
                                m += 1;
                            }
                        }
                    }
                    else if (building.hasUpgrades && building.UpgradesUnderResearch.Count > 0)
                    {
                        // Research is listed only when no units are queued, with the same
                        // four-slot limit and first-entry bar as the unit queue.
                        float size = building.UpgradesUnderResearch.Count;

                        if (size > 4)
                        {
                            size = 4;
                        }

                        int i = 0;

                        constructionQueue.SetGroups((int)size);
                        foreach (var upgrade in building.upgradesList)
                        {
                            if (i >= size) return;
                            if (i == 0)
                            {
                                if ((int)upgrade.upgradeType < unitNames.Length)
                                {
                                    constructionText.Text = upgradeNames[(int)upgrade.upgradeType];
                                }

                                constructionbarPieces.CustomScale = new Vector2(upgrade.PercentDone, 1);
                                constructionbarBackground.tooltip = float.IsInfinity(upgrade.PercentDone) ? "0" : "" + (int)(upgrade.PercentDone * 100);
                            }

                            InterfaceGroup group = constructionQueue.groups[i];
                            InterfaceObject groupImage = group.interfaceObjectsByName["ConstructionIcon"];
                            group.interfaceObjectsByName["Value"].Text = "";
                            if ((int)upgrade.upgradeType < upgradeBuildNames.Length)
                            {
                                groupImage.SpriteName = upgradeBuildNames[(int)upgrade.upgradeType];

                            }

                            if ((int)upgrade.upgradeType < upgradeNames.Length)
                            {
                                groupImage.tooltip = upgradeNames[(int)upgrade.upgradeType];
                            }

                            i += 1;
                            int m = 0;
                            foreach (InterfaceGroup intg in constructionQueue.groups)
                            {
                                intg.interfaceObjectsByName["ConstructionIcon"].pressedWithParameter = CancelPressed;
                                intg.interfaceObjectsByName["ConstructionIcon"].delegateParameter = m;
                                intg.interfaceObjectsByName["ConstructionIcon"].Text = m + "";
                                m += 1;
                            }
                        }
                    }
                    else
                    {
                        // A finished, idle building with Damage shows one attack stat slot and an
                        // empty bar; one without Damage shows an empty queue and bar.
                        if (building.Damage > 0)
                        {
                            constructionQueue.SetGroups(1);
                            InterfaceGroup group = constructionQueue.groups[0];
                            InterfaceObject groupImage = group.interfaceObjectsByName["ConstructionIcon"];
                            InterfaceObject attackValue = group.interfaceObjectsByName["Value"];
                            groupImage.SpriteName = "ActionIcon_Attack_AlphaSmall";
                            groupImage.tooltip = "Attack " + building.Damage;
                            attackValue.Text = "" + building.Damage;
                            constructionbarPieces.CustomScale = new Vector2(0, 1);
                            constructionText.Text = "";
                            constructionbarBackground.tooltip = "";
                        }
                        else
                        {
                            constructionQueue.SetGroups(0);
                            constructionbarPieces.CustomScale = new Vector2(0, 1);
                            constructionText.Text = "";
                            constructionbarBackground.tooltip = "";
                        }
                    }
                }
                break;

            case Targetable _:
                HideUnHideBetweenBuildingAndUnit(false);
                Targetable targetable = h as Targetable;
                // Resource targetables show their remaining resources in the health bar; chests
                // and dead turtles take the other branch.
                if (targetable.TargetableType != TargetableTypes.Chest && targetable.TargetableType != TargetableTypes.Dead_turtle)
                {
                    // Bar width is resourcesNow over resourcesMax, and the text shows both values.
                    hiveObjectHealthPieces.CustomScale = new Vector2(targetable.resourcesNow / targetable.resourcesMax, 1);
                    hiveObjectHealthPieces.Color = new Color(1f, 0.64f, 0.22f);
                    hiveObjectHealthText.Text = targetable.resourcesNow + "/" + targetable.resourcesMax;
                    hiveObjectHealth.tooltip = "Resources " + targetable.resourcesNow + "/" + targetable.resourcesMax;
                } else
                {
                    // A dead turtle shows food read from a Unit component on the same GameObject,
                    // with 250 as the full amount, e.g. FoodAmount 125 gives a half bar.
                    if(targetable.TargetableType == TargetableTypes.Dead_turtle)
                    {
                        Unit unit = selectedHiveObject.GetComponent<Unit>();
                        hiveObjectHealthPieces.CustomScale = new Vector2(unit.FoodAmount / 250f, 1);
                        hiveObjectHealthPieces.Color = new Color(1f, 0.64f, 0.22f);
                        hiveObjectHealthText.Text = unit.FoodAmount + "/" + 250;
                        hiveObjectHealth.tooltip = "Food " + unit.FoodAmount + "/" + 250;
                    } else
                    {
                        // A chest shows no bar; the next selection re-enables it through
                        // HideUnHideBetweenBuildingAndUnit.
                        hiveObjectHealth.SetActive(false);
                        hiveObjectHealthPieces.SetActive(false);
                    }
                    
                }

                // Name comes from targetableNames, and the construction area is hidden for every
                // targetable.
                hiveObjectName.Text = targetableNames[(int)targetable.TargetableType];
                constructionbarBackground.SetActive(false);
                constructionText.SetActive(false);
                constructionQueue.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Fills one icon per distinct selected group, capped at the widget's configured group.amount;
    /// groups beyond it are not shown.
    /// </summary>
    void MultipleSelection()
    {
        unitGroups.SetGroups(selectedUnits.Count > unitGroups.group.amount ? unitGroups.group.amount : selectedUnits.Count);

        for(int i = 0; i < selectedUnits.Count; i++)
        {
            if (i >= unitGroups.group.amount) break;
            UnitGroup group = selectedUnits[i];
            InterfaceGroup interfaceGroup = unitGroups.groups[i];
            InterfaceObject unitIcon = interfaceGroup.interfaceObjectsByName["UnitIcon"];
            InterfaceObject unitCount = interfaceGroup.interfaceObjectsByName["UnitCount"];
            InterfaceObject highlightBG = interfaceGroup.interfaceObjectsByName["Highlight"];

            // Each icon calls GroupPressed with its index, which matches the index into
            // selectedUnits because both are filled in the same order.
            unitIcon.SpriteName = unitSpriteNames[(int)group.Units[0].UnitType];
            unitIcon.pressedWithParameter = GroupPressed;
            unitIcon.delegateParameter = i;
            unitIcon.Color = unitIcon.defaultColor;

            // The tint toward red grows with missing squad life, e.g. 30 of 40 life gives t 0.75
            // and a blend weight of 0.25.
            float t = group.Life / group.MaxLife;
            unitIcon.Color = Color.Lerp(unitIcon.defaultColor, Color.red, 1 - t);

            // The main selected group gets an outline sprite named Outline plus its icon name,
            // darkened toward dark red by the same weight; other groups get the invisible sprite.
            if (UnitSelection.mainSelectionIndex == i)
            {
                highlightBG.SpriteName = "Outline" + unitSpriteNames[(int)group.Units[0].UnitType];
                highlightBG.Color = highlightBG.defaultColor;
                Color tempColor = Color.Lerp(highlightBG.defaultColor, new Color(0.5f, 0, 0), 1 - t);
                highlightBG.Color = tempColor;
            }
            else
            {
                highlightBG.SpriteName = "invisible";
            }
        }
    }

    /// <summary>
    /// Resets the single panel before a case fills it: the squad list and equip slots follow the
    /// flag, the construction and health widgets are shown again and the enemy stats are hidden,
    /// undoing SetActive(false) calls made for enemies, other players' buildings and targetables.
    /// </summary>
    void HideUnHideBetweenBuildingAndUnit(bool unit)
    {
        unitsInSquad.SetActive(unit);
        inventorySlots.SetActive(unit);
        constructionbarBackground.SetActive(true);
        constructionText.SetActive(true);
        constructionQueue.SetActive(true);
        hiveObjectHealth.SetActive(true);
        hiveObjectHealthPieces.SetActive(true);
        enemyStats.SetActive(false);
    }

    /// <summary>
    /// Pressing a group icon makes it the main selection; if a double-click is pending and the
    /// index lies within selectedUnits, the selection is replaced by that group alone.
    /// </summary>
    void GroupPressed(object group)
    {
        pressedGroup = (int)group;
        UnitSelection.mainSelectionIndex = (int)group;
        // mainSelectionIndex was just set to the same index, so the branch turns on the index
        // range and doubleClicked.
        if (pressedGroup == UnitSelection.mainSelectionIndex && pressedGroup < selectedUnits.Count && doubleClicked)
        {
            UnitSelection.Instance.DeselectAllUnits();
            selectedUnits[pressedGroup].Select();
            doubleClicked = false;
            pressedGroup = -1;
        }
    }

    /// <summary>
    /// Remembers the pressed slot's item so Update can arm a double-click; a right-button release
    /// or a pending double-click on a filled slot moves the item to EquipsInventory and unequips
    /// the slot.
    /// </summary>
    void EquipSlotPressed(object slot)
    {
        int selectedSlot = (int)slot;
        // Reads the equips of the first selected object's group, the same ones SingleSelection
        // shows in the slots.
        var unitEquips = (UnitSelection.selectedUnits[0] as Unit).Group.equips;
        selectedItem = unitEquips[selectedSlot];
        if (unitEquips[selectedSlot] != null)
        {
            if(Input.GetMouseButtonUp(1) || doubleClicked)
            {
                // The item is read from the slot and added to the inventory first, then
                // UnequipItem is called for the same index.
                EquipsInventory.instance.AddItem(unitEquips[selectedSlot]);
                (UnitSelection.selectedUnits[0] as Unit).Group.UnequipItem(selectedSlot);
                selectedItem = null;
                doubleClicked = false;
            }
            
        }
    }

    /// <summary>
    /// Only buildings have a queue to cancel. A building with upgrades and no queued units cancels
    /// research at that index, and otherwise a queued unit is cancelled.
    /// </summary>
    void CancelPressed(object slot)
    {
        if (!(selectedHiveObject is Building)) return;
        Building building = selectedHiveObject as Building;
        int selectedSlot = (int)slot;

        // This condition mirrors SingleSelection, which lists research only when no units are
        // queued, so the slot index refers to the list that was on screen.
        if (building.hasUpgrades && building.UnitsUnderConstruction.Count == 0)
        {
            building.CancelUpgrade(selectedSlot);
        }
        else
        {
            building.CancelUnit(selectedSlot);
        }
    }
}

/*
 * Applies configured stat rewards to a unit when it levels up, and builds the rich-text tooltip
 * that describes those rewards. Level-up tables come from two serialized arrays: entries for
 * particular unit types in LevelUps, and a shared GenericLevelUps list that is used only for unit
 * types with no entry of their own. GrantLevelUp changes the unit's health, damage, defense and
 * heal values in place. GetMaxLevel reports the highest configured level from the same tables, and
 * GetTooltipString uses it to decide whether to describe a next level. A single scene instance is
 * exposed through the static Instance field, which Awake sets and OnDestroy clears.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Both GrantLevelUp and GetTooltipString choose a table the same way. If any LevelUps entry has
/// the unit's UnitType, only the LevelUps entries are read, even when none of them lists the unit's
/// current level. Otherwise GenericLevelUps is read.
/// </summary>
public class LevelupManager : MonoBehaviour
{
    /// <summary>
    /// Type-specific level tables. Every entry whose UnitType matches is read, so two entries for
    /// the same type both apply.
    /// </summary>
    public SpecifiedUnitLevelUps[] LevelUps;
    /// <summary>
    /// Fallback table, used only when no LevelUps entry matches the unit's type.
    /// </summary>
    public LevelUpDetails[] GenericLevelUps;
    public int xpRequirement = 500;
    /// <summary>
    /// Wraps stat values through the {2}/{3} placeholders in the tooltip text; only the RGB
    /// channels are written into the colour tag.
    /// </summary>
    public Color statPlusColor = Color.white;
    /// <summary>
    /// Wraps the level number through the {0}/{1} placeholders in the tooltip text.
    /// </summary>
    public Color levelColor = Color.white;

    /// <summary>
    /// Holds the first manager that ran Awake; other code reaches the tables through it.
    /// </summary>
    public static LevelupManager Instance;

    /// <summary>
    /// Keeps a single instance. A second manager destroys its whole GameObject rather than just
    /// this component, so nothing else should be placed on that object.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Clears Instance only when the live manager goes away. When a duplicate is destroyed in
    /// Awake, this check leaves the first manager registered.
    /// </summary>
    private void OnDestroy()
    {
        if(Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Applies every reward listed for the unit's CurrentLevel exactly, matched by equality, so the
    /// value must already be the level being granted. Calling it twice for the same level applies
    /// the rewards twice. Flat rewards add Amount. Perc rewards treat Amount as a fraction, so 0.1
    /// means ten percent, and scale the stat with equipment bonuses removed.
    /// </summary>
    public void GrantLevelUp(Unit unit)
    {
        // Becomes true as soon as any LevelUps entry has this unit's type, and then blocks the
        // generic pass below.
        bool unitSpecific = false;
        // Totals of the positive hpplus, attackplus and defplus values on the group's equips. A
        // negative or zero bonus is skipped, so it is never taken out of the stat.
        float equipHp = 0;
        float equipAtk = 0;
        float equipDef = 0;

        // A unit with no Group, or a group with a null equips array, keeps all three totals at
        // zero. Null slots inside the array are skipped.
        if(unit.Group != null)
        {
            if (unit.Group.equips != null)
            {
                for (int i = 0; i < unit.Group.equips.Length; i++)
                {
                    if (unit.Group.equips[i] != null)
                    {
                        if (unit.Group.equips[i].hpplus > 0)
                        {
                            equipHp += unit.Group.equips[i].hpplus;
                        }
                        if (unit.Group.equips[i].attackplus > 0)
                        {
                            equipAtk += unit.Group.equips[i].attackplus;
                        }
                        if (unit.Group.equips[i].defplus > 0)
                        {
                            equipDef += unit.Group.equips[i].defplus;
                        }
                    }
                }
            }
        }
        

        // All matching entries and all level rows equal to CurrentLevel are applied, in array
        // order. Duplicate rows therefore stack.
        for (int i = 0; i < LevelUps.Length; i++)
        {
            if(LevelUps[i].UnitType == unit.UnitType)
            {
                unitSpecific = true;
                for(int j = 0; j < LevelUps[i].levelUps.Length; j++)
                {
                    if(unit.CurrentLevel == LevelUps[i].levelUps[j].level)
                    {
                        for(int k = 0; k < LevelUps[i].levelUps[j].UpStats.Length; k++)
                        {
                            switch (LevelUps[i].levelUps[j].UpStats[k].Type)
                            {
                                case LevelUpRewardType.Health:
                                    // The equipment total is removed first and added back
                                    // afterwards. For a flat amount the two steps cancel out, but
                                    // the same pattern in the Perc cases keeps the percentage off
                                    // equipment bonuses.
                                    unit.maxLife = unit.maxLife - equipHp;
                                    unit.maxLife += LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    unit.Life += LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    unit.defaultLife += LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    // Life may have grown past the restored maxLife; the check
                                    // below caps it there.
                                    unit.maxLife = unit.maxLife + equipHp;

                                    if (unit.Life > unit.maxLife)
                                    {
                                        unit.Life = unit.maxLife;
                                    }
                                    break;
                                // Worked example: maxLife 150 with equipHp 50 and Amount 0.1
                                // becomes 100, then 110, then 160 with equipment restored. Life
                                // and defaultLife are each scaled by their own current value, with
                                // no equipment adjustment.
                                case LevelUpRewardType.HealthPerc:
                                    unit.maxLife = unit.maxLife - equipHp;
                                    unit.maxLife += unit.maxLife * LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    // Life grows in proportion to its current value, not to the
                                    // maxLife gain. A unit at 80 of 150 gains 8 here, while
                                    // maxLife gains 10.
                                    unit.Life += unit.Life * LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    unit.defaultLife += unit.defaultLife * LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    unit.maxLife = unit.maxLife + equipHp;

                                    if (unit.Life > unit.maxLife)
                                    {
                                        unit.Life = unit.maxLife;
                                    }
                                    break;
                                // Only the equipment attack total is removed and restored around
                                // the change. Any other additions already in Damage stay inside
                                // the base that is changed.
                                case LevelUpRewardType.Attack:
                                    unit.Damage = unit.Damage - equipAtk;
                                    unit.Damage += LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    unit.Damage = unit.Damage + equipAtk;
                                    break;
                                // Example: Damage 30 with equipAtk 10 and Amount 0.5 becomes 20,
                                // then 30, then 40.
                                case LevelUpRewardType.AttackPerc:
                                    unit.Damage = unit.Damage - equipAtk;
                                    unit.Damage += unit.Damage * LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    unit.Damage = unit.Damage + equipAtk;
                                    break;
                                // Same flat pattern as Attack, with the defense equipment total.
                                case LevelUpRewardType.Defence:
                                    unit.defense = unit.defense - equipDef;
                                    unit.defense += LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    unit.defense = unit.defense + equipDef;
                                    break;
                                // Example: defense 12 with equipDef 2 and Amount 0.2 becomes 10,
                                // then 12, then 14.
                                case LevelUpRewardType.DefencePerc:
                                    unit.defense = unit.defense - equipDef;
                                    unit.defense += unit.defense * LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    unit.defense = unit.defense + equipDef;
                                    break;
                                case LevelUpRewardType.Boss_Slayer:
                                    Debug.LogError("Boss_Slayer not implemented yet");
                                    break;
                                // Heal amount has no equipment part, so it is changed directly.
                                case LevelUpRewardType.Heal_Power:
                                    unit.HealAmount += LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    break;
                                // Scales the current HealAmount; an Amount of 0.25 turns 8 into
                                // 10.
                                case LevelUpRewardType.Heal_PowerPerc:
                                    unit.HealAmount += unit.HealAmount * LevelUps[i].levelUps[j].UpStats[k].Amount;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }


        // The generic table is read only when no type-specific entry exists. Its cases repeat the
        // arithmetic of the specific pass above.
        if(!unitSpecific)
        {
            // Every generic row equal to CurrentLevel is applied, so repeated level numbers stack
            // here as well.
            for (int j = 0; j < GenericLevelUps.Length; j++)
            {
                if (unit.CurrentLevel == GenericLevelUps[j].level)
                {
                    for (int k = 0; k < GenericLevelUps[j].UpStats.Length; k++)
                    {
                        switch (GenericLevelUps[j].UpStats[k].Type)
                        {
                            case LevelUpRewardType.Health:
                                unit.maxLife = unit.maxLife - equipHp;
                                unit.maxLife += GenericLevelUps[j].UpStats[k].Amount;
                                unit.Life += GenericLevelUps[j].UpStats[k].Amount;
                                unit.defaultLife += GenericLevelUps[j].UpStats[k].Amount;
                                unit.maxLife = unit.maxLife + equipHp;

                                if (unit.Life > unit.maxLife)
                                {
                                    unit.Life = unit.maxLife;
                                }
                                break;
                            case LevelUpRewardType.HealthPerc:
                                unit.maxLife = unit.maxLife - equipHp;
                                unit.maxLife += unit.maxLife * GenericLevelUps[j].UpStats[k].Amount;
                                unit.Life += unit.Life * GenericLevelUps[j].UpStats[k].Amount;
                                unit.defaultLife += unit.defaultLife * GenericLevelUps[j].UpStats[k].Amount;
                                unit.maxLife = unit.maxLife + equipHp;

                                if (unit.Life > unit.maxLife)
                                {
                                    unit.Life = unit.maxLife;
                                }
                                break;
                            case LevelUpRewardType.Attack:
                                unit.Damage = unit.Damage - equipAtk;
                                unit.Damage += GenericLevelUps[j].UpStats[k].Amount;
                                unit.Damage = unit.Damage + equipAtk;
                                break;
                            case LevelUpRewardType.AttackPerc:
                                unit.Damage = unit.Damage - equipAtk;
                                unit.Damage += unit.Damage * GenericLevelUps[j].UpStats[k].Amount;
                                unit.Damage = unit.Damage + equipAtk;
                                break;
                            case LevelUpRewardType.Defence:
                                unit.defense = unit.defense - equipDef;
                                unit.defense += GenericLevelUps[j].UpStats[k].Amount;
                                unit.defense = unit.defense + equipDef;
                                break;
                            case LevelUpRewardType.DefencePerc:
                                unit.defense = unit.defense - equipDef;
                                unit.defense += unit.defense * GenericLevelUps[j].UpStats[k].Amount;
                                unit.defense = unit.defense + equipDef;
                                break;
                            case LevelUpRewardType.Boss_Slayer:
                                Debug.LogError("Boss_Slayer not implemented yet");
                                break;
                            case LevelUpRewardType.Heal_Power:
                                unit.HealAmount += GenericLevelUps[j].UpStats[k].Amount;
                                break;
                            case LevelUpRewardType.Heal_PowerPerc:
                                unit.HealAmount += unit.HealAmount * GenericLevelUps[j].UpStats[k].Amount;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the largest level number in the table that applies to this unit's type. The rows
    /// need not be sorted: levels 2, 5 and 3 give 5.
    /// </summary>
    public int GetMaxLevel(Unit unit)
    {
        // Stays -1 when the chosen table has no rows. Any unit level is then not below the
        // maximum, and the tooltip shows no next level.
        int highestLevel = -1;
        // A type with a LevelUps entry that has an empty levelUps array still returns -1 and never
        // falls back to the generic table.
        bool unitSpecific = false;

        for (int i = 0; i < LevelUps.Length; i++)
        {
            if (unit.UnitType == LevelUps[i].UnitType)
            {
                unitSpecific = true;
                for (int j = 0; j < LevelUps[i].levelUps.Length; j++)
                {
                    if (LevelUps[i].levelUps[j].level > highestLevel)
                    {
                        highestLevel = LevelUps[i].levelUps[j].level;
                    }
                }
            }
        }

        if(!unitSpecific)
        {
            for (int j = 0; j < GenericLevelUps.Length; j++)
            {
                if (GenericLevelUps[j].level > highestLevel)
                {
                    highestLevel = GenericLevelUps[j].level;
                }
            }
        }

        // The result is the highest configured level, not a count of rows, so gaps in the
        // numbering do not change it.
        return highestLevel;
    }

    /// <summary>
    /// Same search as the Unit overload, keyed directly by a type value, for callers that have no
    /// Unit instance.
    /// </summary>
    public int GetMaxLevel(UnitTypes type)
    {
        int highestLevel = -1;
        bool unitSpecific = false;

        for (int i = 0; i < LevelUps.Length; i++)
        {
            if (type == LevelUps[i].UnitType)
            {
                unitSpecific = true;
                for (int j = 0; j < LevelUps[i].levelUps.Length; j++)
                {
                    if (LevelUps[i].levelUps[j].level > highestLevel)
                    {
                        highestLevel = LevelUps[i].levelUps[j].level;
                    }
                }
            }
        }

        if (!unitSpecific)
        {
            for (int j = 0; j < GenericLevelUps.Length; j++)
            {
                if (GenericLevelUps[j].level > highestLevel)
                {
                    highestLevel = GenericLevelUps[j].level;
                }
            }
        }

        return highestLevel;
    }

    /// <summary>
    /// Builds two strings. Index 0 sums every reward from all rows at or below the unit's level.
    /// Index 1 lists only the rows for the next level, and is empty when the unit is at or above
    /// GetMaxLevel. Both contain {0} to {3} placeholders until the final string.Format replaces
    /// them with colour tags.
    /// </summary>
    public string[] GetTooltipString(Unit unit)
    {
        // Both slots start empty, so a caller still gets an empty second string when there is no
        // next level.
        string[] tooltip = new string[2] { "", "" };
        List<string> currentLevelsData = new List<string>();
        string currentLevelString = "";
        List<string> nextLevelsData = new List<string>();
        string nextLevelString = "";
        bool unitSpecific = false;

        // Running totals per reward type. Perc and boss totals are stored ×100, so an Amount of
        // 0.15 shows as 15.
        float attackPlus = 0;
        float defensePlus = 0;
        float healthPlus = 0;
        float healPowerPlus = 0;
        float attackPlusPerc = 0;
        float defensePlusPerc = 0;
        float healthPlusPerc = 0;
        float bossSlayerPlus = 0;
        float healPowerPlusPerc = 0;
        // Records reward types in the order they are first seen. That order sets the order of the
        // tooltip lines, one line per type however many rows gave it.
        List<LevelUpRewardType> HasRewardTypes = new List<LevelUpRewardType>();

        // First pass only decides which table applies, with the same rule as GrantLevelUp, before
        // any totals are gathered.
        foreach (var item in LevelUps)
        {
            if (item.UnitType == unit.UnitType)
            {
                unitSpecific = true;
            }
        }

        if (unitSpecific)
        {
            foreach (var i in LevelUps)
            {
                if (i.UnitType == unit.UnitType)
                {
                    foreach (var j in i.levelUps)
                    {
                        // Every row at or below the current level adds to the totals. Example:
                        // rows at level 2 with Attack 5 and at level 3 with Attack 5 give a
                        // level-3 unit "Attack +10".
                        if (unit.CurrentLevel >= j.level)
                        {
                            // The header appears only for a row that equals the current level
                            // exactly. A level with no row of its own still gets stat lines from
                            // lower rows but no header.
                            if (unit.CurrentLevel == j.level)
                            {
                                currentLevelString += "Current level: {0}" + j.level + "{1}" + "\n\n";
                                currentLevelsData.Add("Level: " + j.level);
                            }

                            // All rows for the same level add to the same totals, so duplicated
                            // rows are summed.
                            foreach (var k in j.UpStats)
                            {
                                switch (k.Type)
                                {
                                    case LevelUpRewardType.Health:
                                        healthPlus += k.Amount;
                                        break;
                                    case LevelUpRewardType.HealthPerc:
                                        // Amount is a fraction; ×100 turns 0.1 into the 10 that is
                                        // later printed with a % sign.
                                        healthPlusPerc += k.Amount*100;
                                        break;
                                    case LevelUpRewardType.Attack:
                                        attackPlus += k.Amount;
                                        break;
                                    case LevelUpRewardType.AttackPerc:
                                        attackPlusPerc += k.Amount*100;
                                        break;
                                    case LevelUpRewardType.Defence:
                                        defensePlus += k.Amount;
                                        break;
                                    case LevelUpRewardType.DefencePerc:
                                        defensePlusPerc += k.Amount*100;
                                        break;
                                    case LevelUpRewardType.Boss_Slayer:
                                        bossSlayerPlus += k.Amount*100;
                                        break;
                                    case LevelUpRewardType.Heal_Power:
                                        healPowerPlus += k.Amount;
                                        break;
                                    case LevelUpRewardType.Heal_PowerPerc:
                                        healPowerPlusPerc += k.Amount * 100;
                                        break;
                                    default:
                                        break;
                                }

                                // Contains keeps one line per type even when the type appears at
                                // several levels.
                                if (!HasRewardTypes.Contains(k.Type))
                                {
                                    HasRewardTypes.Add(k.Type);
                                }                                
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Generic branch: same totals and header rule as the type-specific branch, read from
            // GenericLevelUps.
            foreach (var j in GenericLevelUps)
            {
                if (unit.CurrentLevel >= j.level)
                {
                    if (unit.CurrentLevel == j.level)
                    {
                        currentLevelString += "Current level: {0}" + j.level + "{1}" + "\n\n";
                        currentLevelsData.Add("Level: " + j.level);
                    }

                    foreach (var k in j.UpStats)
                    {
                        switch (k.Type)
                        {
                            case LevelUpRewardType.Health:
                                healthPlus += k.Amount;
                                break;
                            case LevelUpRewardType.HealthPerc:
                                healthPlusPerc += k.Amount * 100;
                                break;
                            case LevelUpRewardType.Attack:
                                attackPlus += k.Amount;
                                break;
                            case LevelUpRewardType.AttackPerc:
                                attackPlusPerc += k.Amount * 100;
                                break;
                            case LevelUpRewardType.Defence:
                                defensePlus += k.Amount;
                                break;
                            case LevelUpRewardType.DefencePerc:
                                defensePlusPerc += k.Amount * 100;
                                break;
                            case LevelUpRewardType.Boss_Slayer:
                                bossSlayerPlus += k.Amount * 100;
                                break;
                            case LevelUpRewardType.Heal_Power:
                                healPowerPlus += k.Amount;
                                break;
                            case LevelUpRewardType.Heal_PowerPerc:
                                healPowerPlusPerc += k.Amount * 100;
                                break;
                            default:
                                break;
                        }

                        if (!HasRewardTypes.Contains(k.Type))
                        {
                            HasRewardTypes.Add(k.Type);
                        }                        
                    }
                }
            }
        }

        // Writes one line per collected type in first-seen order. Flat and Perc versions of a stat
        // share the same label and differ only by the % suffix.
        foreach (var i in HasRewardTypes)
        {
            // Builds the label from the enum name: AttackPerc becomes "Attack" and Heal_Power
            // becomes "Heal Power". {2} opens the stat colour before the plus sign.
            string currentDataString = i.ToString().Replace("Perc", "").Replace("_", " ") + " {2}+";
            currentLevelString += i.ToString().Replace("Perc", "").Replace("_", " ") + " {2}+";
            switch (i)
            {
                case LevelUpRewardType.Health:
                    // A float written through += uses the current culture's default formatting, so
                    // 12.5 may print with a comma in some cultures.
                    currentLevelString += healthPlus + "{3}";
                    currentLevelsData.Add(currentDataString + healthPlus.ToString() + "{3}");
                    break;
                case LevelUpRewardType.HealthPerc:
                    currentLevelString += healthPlusPerc + "%{3}";
                    currentLevelsData.Add(currentDataString + healthPlusPerc.ToString() + "%{3}");
                    break;
                case LevelUpRewardType.Attack:
                    currentLevelString += attackPlus + "{3}";
                    currentLevelsData.Add(currentDataString + attackPlus.ToString() + "{3}");
                    break;
                case LevelUpRewardType.AttackPerc:
                    currentLevelString += attackPlusPerc + "%{3}";
                    currentLevelsData.Add(currentDataString + attackPlusPerc.ToString() + "%{3}");
                    break;
                case LevelUpRewardType.Defence:
                    currentLevelString += defensePlus + "{3}";
                    currentLevelsData.Add(currentDataString + defensePlus.ToString() + "{3}");
                    break;
                case LevelUpRewardType.DefencePerc:
                    currentLevelString += defensePlusPerc + "%{3}";
                    currentLevelsData.Add(currentDataString + defensePlusPerc.ToString() + "%{3}");
                    break;
                case LevelUpRewardType.Boss_Slayer:
                    currentLevelString += bossSlayerPlus + "%{3}";
                    currentLevelsData.Add(currentDataString + bossSlayerPlus.ToString() + "%{3}");
                    break;
                // Heal rows are added to the tooltip text, with no entry in the data list.
                case LevelUpRewardType.Heal_Power:
                    currentLevelString += healPowerPlus + "{3}";
                    break;
                case LevelUpRewardType.Heal_PowerPerc:
                    currentLevelString += healPowerPlusPerc + "%{3}";
                    break;
                default:
                    break;
            }

            currentLevelString += "\n";
        }

        // The totals and type list are reused for the next-level section. Without this reset the
        // next-level figures would include every current-level bonus.
        attackPlus = 0;
        defensePlus = 0;
        healthPlus = 0;
        healPowerPlus = 0;
        attackPlusPerc = 0;
        defensePlusPerc = 0;
        healthPlusPerc = 0;
        bossSlayerPlus = 0;
        healPowerPlusPerc = 0;
        HasRewardTypes.Clear();

        // Only empty when no applicable row is at or below the current level. It then shows level
        // 1 with no bonuses, whatever CurrentLevel actually is.
        if (currentLevelString.Equals(""))
        {
            currentLevelString += "Current level: {0}1" + "{1}" + "\n\n" + "No bonuses";
            currentLevelsData.Add("Level: 1");
            currentLevelsData.Add("Base stats");
        }

        // Levels are assumed to go up by one. Only rows equal to CurrentLevel + 1 are read, and a
        // gap in the numbering leaves just the header.
        if(unit.CurrentLevel < GetMaxLevel(unit))
        {
            if (unitSpecific)
            {
                foreach (var i in LevelUps)
                {
                    if (unit.UnitType == i.UnitType)
                    {
                        foreach (var j in i.levelUps)
                        {
                            // Only the single next level is summed, not everything up to it, so
                            // index 1 shows what the next GrantLevelUp would add.
                            if (unit.CurrentLevel + 1 == j.level)
                            {
                                foreach (var k in j.UpStats)
                                {
                                    switch (k.Type)
                                    {
                                        case LevelUpRewardType.Health:
                                            healthPlus += k.Amount;
                                            break;
                                        case LevelUpRewardType.HealthPerc:
                                            healthPlusPerc += k.Amount * 100;
                                            break;
                                        case LevelUpRewardType.Attack:
                                            attackPlus += k.Amount;
                                            break;
                                        case LevelUpRewardType.AttackPerc:
                                            attackPlusPerc += k.Amount * 100;
                                            break;
                                        case LevelUpRewardType.Defence:
                                            defensePlus += k.Amount;
                                            break;
                                        case LevelUpRewardType.DefencePerc:
                                            defensePlusPerc += k.Amount * 100;
                                            break;
                                        case LevelUpRewardType.Boss_Slayer:
                                            bossSlayerPlus += k.Amount * 100;
                                            break;
                                        case LevelUpRewardType.Heal_Power:
                                            healPowerPlus += k.Amount;
                                            break;
                                        case LevelUpRewardType.Heal_PowerPerc:
                                            healPowerPlusPerc += k.Amount * 100;
                                            break;
                                        default:
                                            break;
                                    }

                                    if (!HasRewardTypes.Contains(k.Type))
                                    {
                                        HasRewardTypes.Add(k.Type);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Generic counterpart of the next-level pass above, with the same CurrentLevel + 1
                // match.
                foreach (var j in GenericLevelUps)
                {
                    if (unit.CurrentLevel + 1 == j.level)
                    {
                        foreach (var k in j.UpStats)
                        {
                            switch (k.Type)
                            {
                                case LevelUpRewardType.Health:
                                    healthPlus += k.Amount;
                                    break;
                                case LevelUpRewardType.HealthPerc:
                                    healthPlusPerc += k.Amount * 100;
                                    break;
                                case LevelUpRewardType.Attack:
                                    attackPlus += k.Amount;
                                    break;
                                case LevelUpRewardType.AttackPerc:
                                    attackPlusPerc += k.Amount * 100;
                                    break;
                                case LevelUpRewardType.Defence:
                                    defensePlus += k.Amount;
                                    break;
                                case LevelUpRewardType.DefencePerc:
                                    defensePlusPerc += k.Amount * 100;
                                    break;
                                case LevelUpRewardType.Boss_Slayer:
                                    bossSlayerPlus += k.Amount * 100;
                                    break;
                                case LevelUpRewardType.Heal_Power:
                                    healPowerPlus += k.Amount;
                                    break;
                                case LevelUpRewardType.Heal_PowerPerc:
                                    healPowerPlusPerc += k.Amount * 100;
                                    break;
                                default:
                                    break;
                            }

                            if (!HasRewardTypes.Contains(k.Type))
                            {
                                HasRewardTypes.Add(k.Type);
                            }                            
                        }
                    }
                }
            }

            // The header is written even when no row exists for the next level, because the
            // maximum-level check above has already passed.
            nextLevelString += "Next Level: {0}" + (unit.CurrentLevel + 1) + "{1}" + "\n\n";
            nextLevelsData.Add("Level: " + (unit.CurrentLevel + 1));

            // Uses the same labels and formats as the current-level lines, fed by the reset
            // totals.
            foreach (var i in HasRewardTypes)
            {
                string currentDataString = i.ToString().Replace("Perc", "").Replace("_", " ") + " {2}+";
                nextLevelString += i.ToString().Replace("Perc", "").Replace("_", " ") + " {2}+";
                switch (i)
                {
                    case LevelUpRewardType.Health:
                        nextLevelString += healthPlus + "{3}";
                        nextLevelsData.Add(currentDataString + healthPlus.ToString() + "{3}");
                        break;
                    case LevelUpRewardType.HealthPerc:
                        nextLevelString += healthPlusPerc + "%{3}";
                        nextLevelsData.Add(currentDataString + healthPlusPerc.ToString() + "%{3}");
                        break;
                    case LevelUpRewardType.Attack:
                        nextLevelString += attackPlus + "{3}";
                        nextLevelsData.Add(currentDataString + attackPlus.ToString() + "{3}");
                        break;
                    case LevelUpRewardType.AttackPerc:
                        nextLevelString += attackPlusPerc + "%{3}";
                        nextLevelsData.Add(currentDataString + attackPlusPerc.ToString() + "%{3}");
                        break;
                    case LevelUpRewardType.Defence:
                        nextLevelString += defensePlus + "{3}";
                        nextLevelsData.Add(currentDataString + defensePlus.ToString() + "{3}");
                        break;
                    case LevelUpRewardType.DefencePerc:
                        nextLevelString += defensePlusPerc + "%{3}";
                        nextLevelsData.Add(currentDataString + defensePlusPerc.ToString() + "%{3}");
                        break;
                    case LevelUpRewardType.Boss_Slayer:
                        nextLevelString += bossSlayerPlus + "%{3}";
                        nextLevelsData.Add(currentDataString + bossSlayerPlus.ToString() + "%{3}");
                        break;
                    case LevelUpRewardType.Heal_Power:
                        nextLevelString += healPowerPlus + "{3}";
                        break;
                    case LevelUpRewardType.Heal_PowerPerc:
                        nextLevelString += healPowerPlusPerc + "%{3}";
                        break;
                    default:
                        break;
                }

                nextLevelString += "\n";
            }

        
        }

        // Placeholders are still raw here. The format step below must run last, because the level
        // and stat text is inserted between tags that must wrap it.
        tooltip[0] = currentLevelString;
        tooltip[1] = nextLevelString;

        // {0}/{1} become a colour tag around level numbers and {2}/{3} a colour tag around stat
        // values. ToHtmlStringRGB gives six hex digits, so alpha is not written.
        tooltip[0] = string.Format(tooltip[0], "<color=#" + ColorUtility.ToHtmlStringRGB(levelColor) + ">", "</color>", "<color=#" + ColorUtility.ToHtmlStringRGB(statPlusColor) + ">", "</color>");
        tooltip[1] = string.Format(tooltip[1], "<color=#"+ColorUtility.ToHtmlStringRGB(levelColor)+">", "</color>", "<color=#" + ColorUtility.ToHtmlStringRGB(statPlusColor) + ">", "</color>");

        return tooltip;
    }

    /// <summary>
    /// One row of a level table: the level it applies to and the rewards granted there. Several
    /// rows may share a level number.
    /// </summary>
    [System.Serializable]
    public struct LevelUpDetails
    {
        public int level;
        /// <summary>
        /// May hold any mix of reward types, including the same type more than once; each is
        /// applied on its own.
        /// </summary>
        public LevelUpStats[] UpStats;
    }

    [System.Serializable]
    public struct LevelUpStats
    {
        public LevelUpRewardType Type;
        /// <summary>
        /// Added as-is for flat types. For the Perc types and Boss_Slayer it is read as a fraction,
        /// with 0.1 meaning ten percent.
        /// </summary>
        public float Amount;
    }

    /// <summary>
    /// Perc members scale a stat by a fraction of its current value. Other members add a fixed
    /// value.
    /// </summary>
    public enum LevelUpRewardType
    {
        /// <summary>
        /// Matches no case in GrantLevelUp, so a None row changes no stat.
        /// </summary>
        None,
        Health,
        HealthPerc,
        Attack,
        AttackPerc,
        Defence,
        DefencePerc,
        Boss_Slayer,
        Heal_Power,
        Heal_PowerPerc
    }

    /// <summary>
    /// Binds a level table to one unit type. Having any such entry for a type replaces the generic
    /// table for that type completely.
    /// </summary>
    [System.Serializable]
    public struct SpecifiedUnitLevelUps
    {
        public UnitTypes UnitType;
        public LevelUpDetails[] levelUps;
    }
}

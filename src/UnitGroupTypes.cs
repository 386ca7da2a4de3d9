/// <summary>
/// Group kinds for units. Order matches UnitTypes only up to Skeleton_King. After that,
/// Necromancer2 and Chalatoi_Bow sit at different values, so do not cast between the two enums.
/// </summary>
public enum UnitGroupTypes
{
    None,
    Worker,
    HunterSquad,
    Medic,
    Salvage_unit,
    Turtle,
    LegionnaireSquad,
    HiveQueen,
    Crab_Boss,
    Lizardman_Axe,
    Lizardman_SwordShield,
    Lizardman_Spear,
    Lizardman_bow,
    Skeleton_Axe,
    Skeleton_SwordShield,
    Skeleton_Spear,
    Skeleton_Bow,
    Wraith,
    Chalatoi,
    Rhino,
    Dimetrodon,
    Chalatoi_Worker,
    Chalatoi_Sword,
    Chalatoi_Axe,
    Chalatoi_Armored,
    Chalatoi_Spear,
    Wasp,
    Necromancer,
    Avatar,
    Scorpion,
    Shadow_Worker,
    Shadow_Legionnaire,
    Shadow_Hunter,
    Shadow_Medic,
    Shadow_Wasp,
    Shadow_HiveQueen,
    Arkanoth,
    Skeleton_King,
    Necromancer2,
    Tentacle,
    Drowned_God,
    BasicUnit,
    Chalatoi_Spear_Small,
    Chalatoi_Bow,
    Behemoth,

    /// <summary>
    /// Amount equals the number of real entries, 45. Keep it last so it works as an array size.
    /// </summary>
    Amount,

    /// <summary>
    /// "Any type" for the event conditions. It sits after Amount so Amount still counts the real groups.
    /// </summary>
    NoneType
}

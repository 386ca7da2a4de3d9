/// <summary>
/// Unit kinds. This enum has entries absent from UnitGroupTypes, such as Nestling and Infestor, and
/// a different tail order.
/// </summary>
public enum UnitTypes
{
    None,
    Worker,
    Hunter,
    Medic,
    Salvage_unit,
    Turtle,
    Legionnaire,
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
    Chalatoi_Bow,
    Necromancer2,
    Tentacle,
    Drowned_God,
    BasicUnit,
    Behemoth,
    Nestling,
    Infestor,
    /// <summary>
    /// Amount is the entry count, 46. Keep it last so loops and arrays sized by it stay correct.
    /// </summary>
    Amount,
    /// <summary>
    /// "Any type" for the event conditions. It sits after Amount so Amount still counts the real types.
    /// </summary>
    NoneType
}

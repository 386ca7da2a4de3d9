/// <summary>
/// Specific buildings by name, including Shadow_ variants and four burrows, valued upward from zero
/// in declaration order.
/// </summary>
public enum BuildingNames
{
    Hive,
    Barracks,
    Worker_Den,
    ChiefHut,
    SkullDen,
    Hut01,
    Hut02,
    Forge,
    Turret,

    Shadow_Hive,
    Shadow_Barracks,
    Shadow_Worker_Den,

    Burrowa,
    Burrowb,
    Burrowc,
    Burrowd,
    Spring,
    Nestling_Mound,
    Conch
}

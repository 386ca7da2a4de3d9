/// <summary>
/// Building tasks as combinable bit flags, then plain building categories.
/// </summary>
[System.FlagsAttribute]
public enum BuildingTasks
{
    Attack = 0x0001,
    RangedAttack = 0x0002
}

public enum BuildingTypes
{
    Hive,
    Barracks,
    Worker_Den,
    Hut,
    Turret,
    Burrow,
    Spring,
    Nestling_Mound,
    Conch,
    Eggpod
}

/// <summary>
/// Bit flags, so a unit can carry several task abilities at once.
/// </summary>
[System.FlagsAttribute]
public enum UnitTasks
{
    Move = 0x0001,
    Attack = 0x0002,
    RangedAttack = 0x0004,
    Mine = 0x0008,
    Build = 0x0010,
    Fishing = 0x0020,
    PickUpResources = 0x0040,
    GatherMeat = 0x0080,
    GatherMinerals = 0x0100,
    ObstacleClear = 0x0200,
    Heal = 0x0400,
    /// <summary>
    /// No task at all, the empty set that task unions start from.
    /// </summary>
    Null = 0x0000
}

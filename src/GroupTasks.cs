/// <summary>
/// Group tasks as single choices rather than flags; Null is zero.
/// </summary>
public enum GroupTasks
{
    Null,
    Move,
    Attack,
    Mine,
    Build,
    Fishing,
    GatherMeat,
    GatherMinerals,
    Heal
}

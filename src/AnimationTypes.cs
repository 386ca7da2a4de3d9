/// <summary>
/// Animation kinds looked up in AnimationHandler.Animations. None is 0, the default type that may be
/// culled off screen like Idle; Null marks that nothing has played yet.
/// </summary>
public enum AnimationTypes
{
    None,
    Idle,
    Move,
    Attack,
    BattleIdle,
    Death,
    Build,
    DigDown,
    DigUp,
    GatherMeat,
    GatherMinerals,
    DigChest,
    Mine,
    Fishing,
    Heal,
    Special,
    Special2,
    Open,
    Close,
    Null
}

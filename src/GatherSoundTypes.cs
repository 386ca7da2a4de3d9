/// <summary>
/// Kinds of gathering sound: mining, fishing and turtle meat.
/// </summary>
public enum GatherSoundTypes
{
    Mining,
    Fishing,
    TurtleMeat
}

/// <summary>
/// Kinds of targetable map object, from sand piles to chests.
/// </summary>
public enum TargetableTypes
{
    Sandpile,
    Mineral_Vein,
    Fishingspot,
    Dead_turtle,
    Chest
}

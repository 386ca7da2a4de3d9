/// <summary>
/// One cell of a building footprint. WALKABLE is 0, the free cell that is not written to the A* map.
/// </summary>
public enum BuildingGridTypes
{
    WALKABLE,
    NONWALKABLE,
    WALKABLEIMPORTANT,
    GOLDRETURNPOINT
}

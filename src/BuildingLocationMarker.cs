/// <summary>
/// Names two marked points on a building: its center and its spawning point.
/// </summary>
public enum BuildingLocationMarker
{
    Center,
    SpawningPoint
}

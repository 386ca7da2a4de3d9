/// <summary>
/// Why a building count went down; Destroyed, with value 0, is its only reason.
/// </summary>
public enum BuildingCountDecreaseReason
{
    Destroyed
}

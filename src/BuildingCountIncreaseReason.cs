/// <summary>
/// Why a building count went up; Created, with value 0, is its only reason.
/// </summary>
public enum BuildingCountIncreaseReason
{
    Created
}

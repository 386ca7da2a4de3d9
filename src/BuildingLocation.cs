using UnityEngine;

/// <summary>
/// A place where a computer player may build: the kind of building, its prefab's index in the AI's
/// BuildableBuildings, and a grid for the footprint check. The building raised here is linked back
/// through building, and timer holds the earliest fixed time the place may be used again.
/// </summary>
public class BuildingLocation : MonoBehaviour
{
    public BuildingTypes buildingType;
    public int buildingInList;
    public BuildingGrid buildingGrid;

    /// <summary>
    /// Quarter turns of the footprint, read from this transform's yaw, which the building is also
    /// placed with.
    /// </summary>
    [HideInInspector]
    public int rotation;

    [HideInInspector]
    public Building building;
    [HideInInspector]
    public float timer = 0f;

    void Awake()
    {
        if (buildingGrid == null)
        {
            buildingGrid = GetComponent<BuildingGrid>();
        }

        rotation = Mathf.RoundToInt(transform.eulerAngles.y / 90f) % 4;
    }
}

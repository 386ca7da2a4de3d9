/*
 * Plain container for one building's saved state, including position, rotation, health, type,
 * queued units and research, progress, owner, control groups and rally point. Start and Update are
 * empty.
 */
using UnityEngine;

public class SavedBuildingStats : MonoBehaviour
{
    public Vector3 position;
    public float health;
    public int buildingType;
    public Vector3 rotation;
    public int[] unitsUnderCon;
    public float percentDone;
    public int[] researchUnderCon;
    public int player;
    public bool[] partOfControlGroup;
    public bool underConstruction;
    public Vector3 rallyPoint;
    public Vector3 origPosition;

    void Start()
    {
    }

    void Update()
    {
    }
}

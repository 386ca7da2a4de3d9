/*
 * Marks an object as a resource target and registers it with GameData as a food or mineral spot,
 * depending on its task flags. It also stores the starting amount as fullResources.
 */
using UnityEngine;

public class TargetDetails : MonoBehaviour {

    public void Awake() {
        if (PermanentInfo.instance != null && PermanentInfo.instance.difficulty == 3) {
            // On difficulty 3 the amount is halved using integer division, so 7 becomes 3.
            // fullResources records the halved value.
            resourceAmount /= 2;
        }

        fullResources = resourceAmount;

        // Only the first matching flag, checked in the order fishing, minerals, meat, registers
        // the object. Fishing and meat both count as food spots.
        if ((task & UnitTasks.Fishing) == UnitTasks.Fishing) {
            GameData.Instance.foodSpots.Add(transform);
        } else if ((task & UnitTasks.GatherMinerals) == UnitTasks.GatherMinerals) {
            GameData.Instance.mineralSpots.Add(transform);
        } else if ((task & UnitTasks.GatherMeat) == UnitTasks.GatherMeat) {
            unit = GetComponent<Unit>();
            // Meat targets keep a unit reference only if that unit is edible.
            if (!unit.Edible) {
                unit = null;
            }

            GameData.Instance.foodSpots.Add(transform);
        }

        if (GetComponent<Collider>() == null || !GetComponent<Collider>().enabled) {
            Debug.LogError("TargetDetails needs collider in a gameObject: " + name);
        }
    }

    public bool AddResource = true;
    public bool Targetable = true;
    public int fullResources { get; private set; }
    public UnitTasks task;
    public int resourceAmount;
    public Unit unit;
}

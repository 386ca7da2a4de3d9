using UnityEngine;

/// <summary>
/// Class holds resources for stacks
/// </summary>
public class WorkerBuildingStacks : MonoBehaviour
{
    /// <summary>
    /// These hold the food and mineral stacks that belong to this building.
    /// </summary>
    public ResourceStack resourceStackFood;
    public ResourceStack resourceStackMinerals;

}

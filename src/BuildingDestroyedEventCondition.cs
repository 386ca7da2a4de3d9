/// <summary>
/// Counts destroyed buildings of buildingType that the player created, as reported through player
/// 0's BuildingDestroyed event, and is met once countRequired is reached. When requireReason is
/// set, a destruction counts only if its decrease reason equals the reason field; otherwise any
/// reason counts. Counting happens only while the component is enabled.
/// </summary>
public class BuildingDestroyedEventCondition : EventConditionBase
{
    public BuildingTypes buildingType;

    public int countRequired = 1;

    private bool requireReason;

    private BuildingCountDecreaseReason reason;

    private int okCount;

    private void OnEnable()
    {
        GameData.players[0].BuildingDestroyed += new PlayerClass.BuildingDestroyedEventHandler(this.BuildingDestroyed);
    }

    private void OnDisable()
    {
        GameData.players[0].BuildingDestroyed -= new PlayerClass.BuildingDestroyedEventHandler(this.BuildingDestroyed);
    }

    private void BuildingDestroyed(Building building, BuildingCountDecreaseReason reason)
    {
        if (this.buildingType == building.BuildingType && building.CreatedByPlayer && (!this.requireReason || (this.requireReason && reason == this.reason)))
        {
            this.okCount++;
        }
    }

    public override bool IsOk()
    {
        return this.okCount >= this.countRequired;
    }
}

/*
 * Counts player-created buildings of buildingType reported by player 0's BuildingCreated event,
 * and is met once countRequired is reached. When requireFullyConstructed is set, a building counts
 * only when its own FullyConstructedHandler event fires. Each such building is therefore kept in
 * listenedBuildings so OnDisable can unsubscribe from it.
 */
using System.Collections.Generic;

public class BuildingCreatedEventCondition : EventConditionBase
{
    public BuildingTypes buildingType;

    public int countRequired = 1;

    public bool requireFullyConstructed = true;

    private List<Building> listenedBuildings = new List<Building>();

    private int okCount;

    private void OnEnable()
    {
        GameData.players[0].BuildingCreated += new PlayerClass.BuildingCreatedEventHandler(this.BuildingCreated);
    }

    private void OnDisable()
    {
        GameData.players[0].BuildingCreated -= new PlayerClass.BuildingCreatedEventHandler(this.BuildingCreated);
        foreach (Building building in this.listenedBuildings)
        {
            building.FullyConstructedHandler -= new Building.FullyConstructedEventHandler(this.FullyConstructedHandler);
        }
    }

    private void BuildingCreated(Building building, BuildingCountIncreaseReason reason)
    {
        if (this.buildingType == building.BuildingType && building.CreatedByPlayer)
        {
            if (!this.requireFullyConstructed)
            {
                this.okCount++;
            }
            else
            {
                // The building stays in the list and subscribed after it completes; only OnDisable
                // removes the subscriptions.
                this.listenedBuildings.Add(building);
                building.FullyConstructedHandler += new Building.FullyConstructedEventHandler(this.FullyConstructedHandler);
            }
        }
    }

    private void FullyConstructedHandler(Building building)
    {
        if (this.buildingType == building.BuildingType && building.CreatedByPlayer)
        {
            this.okCount++;
        }
    }

    public override bool IsOk()
    {
        // With countRequired at 0 the condition holds from the start, since okCount begins at 0.
        return this.okCount >= this.countRequired;
    }
}

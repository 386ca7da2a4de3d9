/// <summary>
/// Sums the amounts reported by player 0's OnFoodGot event for the matching unitType while enabled,
/// and is met once that sum reaches countRequired. For example, gains of 3 and 2 together meet a
/// requirement of 5.
/// </summary>
public class FoodGotEventCondition : EventConditionBase
{
    public UnitTypes unitType;

    public int countRequired = 1;

    private int okCount;

    private void OnEnable()
    {
        GameData.players[0].OnFoodGot += new PlayerClass.FoodGotEventHandler(this.OnFoodGot);
    }

    private void OnDisable()
    {
        GameData.players[0].OnFoodGot -= new PlayerClass.FoodGotEventHandler(this.OnFoodGot);
    }

    private void OnFoodGot(int amount, UnitTypes unitType)
    {
        if (unitType == this.unitType)
        {
            this.okCount += amount;
        }
    }

    public override bool IsOk()
    {
        return this.okCount >= this.countRequired;
    }
}

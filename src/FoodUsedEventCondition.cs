/// <summary>
/// Sums every amount reported by player 0's OnFoodUsed event while enabled, whatever the unitType
/// field holds, and is met once the sum reaches countRequired; for example, uses of 4 and 6 meet a
/// requirement of 10.
/// </summary>
public class FoodUsedEventCondition : EventConditionBase
{
    public UnitTypes unitType;

    public int countRequired = 1;

    private int okCount;

    private void OnEnable()
    {
        GameData.players[0].OnFoodUsed += new PlayerClass.FoodUsedEventHandler(this.OnFoodUsed);
    }

    private void OnDisable()
    {
        GameData.players[0].OnFoodUsed -= new PlayerClass.FoodUsedEventHandler(this.OnFoodUsed);
    }

    private void OnFoodUsed(int amount)
    {
        this.okCount += amount;
    }

    public override bool IsOk()
    {
        return this.okCount >= this.countRequired;
    }
}

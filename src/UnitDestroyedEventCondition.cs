/*
 * Counts destroyed player-created units of the chosen type, as reported by the first player while
 * this is enabled, and is met once the count reaches countRequired.
 */
using UnityEngine;

public class UnitDestroyedEventCondition : EventConditionBase
{
    public int countRequired = 1;

    public UnitTypes unitType;

    private bool requireReason;
    private UnitCountDecreaseReason reason;

    private int okCount;

    private void OnEnable()
    {
        GameData.players[0].UnitDestroyed += UnitDestroyed;
    }

    private void OnDisable()
    {
        GameData.players[0].UnitDestroyed -= UnitDestroyed;
    }

	private void UnitDestroyed(Unit unit, UnitCountDecreaseReason reason)
    {
        if (unitType == unit.UnitType && unit.CreatedByPlayer)
        {
            // The reason filter applies only when requireReason is set; otherwise any destruction
            // reason counts.
            if (!requireReason || requireReason && reason == this.reason)
            {
                ++okCount;
            }
        }
    }

    public override bool IsOk()
    {
        return okCount >= countRequired;
    }
}

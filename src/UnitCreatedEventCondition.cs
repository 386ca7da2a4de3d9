/*
 * Counts unit-created notifications from the first player while enabled and is met once the count
 * reaches countRequired.
 */
using UnityEngine;

public class UnitCreatedEventCondition : EventConditionBase
{
    public int countRequired = 1;

    public UnitTypes unitType;

    private bool requireReason;
    private UnitCountIncreaseReason reason;

    private int okCount;

    private void OnEnable()
    {
        // Subscribing in OnEnable and removing in OnDisable means units created while this is
        // disabled are not counted.
        GameData.players[0].UnitCreated += UnitCreated;
    }

    private void OnDisable()
    {
        GameData.players[0].UnitCreated -= UnitCreated;
    }

	private void UnitCreated(Unit unit, UnitCountIncreaseReason reason)
	{
	    // A matching type counts only for player-created units, and the reason is compared only
	    // when requireReason is set. NoneType instead counts any non-salvage unit, and BasicUnit
	    // any Legionnaire or Hunter, without the player-created test. Example: countRequired 2
	    // with BasicUnit is met after a Hunter and a Legionnaire appear.
	    if (unitType == unit.UnitType && unit.CreatedByPlayer)
	    {
	        if (!requireReason || requireReason && reason == this.reason)
	        {
	            ++okCount;
	        }
	    } else if (unitType == UnitTypes.NoneType)
	    {
            if (unit.UnitType != UnitTypes.Salvage_unit)
            {
                ++okCount;
            }
        }
        else if (unitType == UnitTypes.BasicUnit)
        {
            if (unit.UnitType == UnitTypes.Legionnaire || unit.UnitType == UnitTypes.Hunter)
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

/*
 * Counts unit-group-created notifications from the first player while enabled and is met once
 * countRequired is reached.
 */
using UnityEngine;

public class UnitGroupCreatedCond : EventConditionBase
{
    public int countRequired = 1;

    public UnitGroupTypes unitType;

    private bool requireReason;
    private UnitCountIncreaseReason reason;

    private int okCount;

    private void OnEnable()
    {
        GameData.players[0].UnitGroupCreated += UnitGroupCreated;
    }

    private void OnDisable()
    {
        GameData.players[0].UnitGroupCreated -= UnitGroupCreated;
    }

	private void UnitGroupCreated(UnitGroup unit, UnitCountIncreaseReason reason)
	{
	    // Counting happens only when unitType is NoneType, and then for any group except salvage
	    // units.
	    if (unitType == UnitGroupTypes.NoneType && unit.UnitGroupType != UnitGroupTypes.Salvage_unit)
	    {
	        ++okCount;
        }
	}

    public override bool IsOk()
    {
        return okCount >= countRequired;
    }
}

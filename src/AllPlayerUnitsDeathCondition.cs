/*
 * Reports the condition as met once the population of the player at index PlayerNo in
 * GameData.players drops to zero or below, checked every frame in Update. While enabled it also
 * follows player 0's unit created and destroyed events, adjusting unitCount for player-created
 * units of unitType.
 */
using UnityEngine;

public class AllPlayerUnitsDeathCondition : EventConditionBase
{
	private void Update()
	{
		if (GameData.players[this.PlayerNo].population <= 0)
		{
			// The flag latches, because nothing here clears it, so IsOk stays true even if the
			// population later rises again.
			this.AllDead = true;
		}
	}

	private void OnEnable()
	{
		GameData.players[0].UnitCreated += this.UnitCreated;
		GameData.players[0].UnitDestroyed += this.UnitDestroyed;
	}

	private void OnDisable()
	{
		GameData.players[0].UnitCreated -= this.UnitCreated;
		GameData.players[0].UnitDestroyed -= this.UnitDestroyed;
	}

	private void UnitCreated(Unit unit, UnitCountIncreaseReason reason)
	{
		if (this.unitType == unit.UnitType && unit.CreatedByPlayer)
		{
			this.unitCount++;
		}
	}

	private void UnitDestroyed(Unit unit, UnitCountDecreaseReason reason)
	{
		Debug.Log("Unit killed");
		if (this.unitType == unit.UnitType && unit.CreatedByPlayer)
		{
			this.unitCount--;
		}
	}

	public override bool IsOk()
	{
		return this.AllDead;
	}

	public UnitTypes unitType = UnitTypes.Worker;

	private bool AllDead;

	public bool onlyOneUnitType;

	private int unitCount;

	public int PlayerNo;
}

/// <summary>
/// Holds once the Unit on this same object, fetched in Awake, has life at or below zero; without a
/// Unit it never holds.
/// </summary>
public class DeathEventCondition : EventConditionBase
{
	private void Awake()
	{
		this.unit = base.GetComponent<Unit>();
	}

	public override bool IsOk()
	{
		return this.unit != null && this.unit.Life <= 0f;
	}

	private Unit unit;
}

/*
 * Latches true the first time Testi is seen selected while IsOk is polled.
 */
using UnityEngine;

public class ClickedEventCondition : EventConditionBase
{
	public override bool IsOk()
	{
		if (this.Testi.Selected)
		{
			this.Done = true;
		}
		return this.Done;
	}

	public HiveObject Testi;

	private bool Done;
}

/*
 * Flips whether the target can be targeted on each firing, or forces it targetable when
 * forceTargetable is set.
 */
using UnityEngine;

public class ToggleTargetableEvent : EventBase
{

    public TargetDetails targetDetails;
    public bool forceTargetable;

	public override void FireEvent()
	{
	    if (forceTargetable)
	    {
	        targetDetails.Targetable = true;
	    }
	    else
	    {
            targetDetails.Targetable = !targetDetails.Targetable;
	    }
	}
}

/*
 * Met when the torch on this object is lit, or when it is unlit if RequireOn is false.
 */
using UnityEngine;

public class TorchEventCondition : EventConditionBase
{
    public bool RequireOn = true;
    TorchNew torch; 

	void Start () {
        torch = GetComponent<TorchNew>();
	}
	
	public override bool IsOk()
	{
	    bool state = torch.FireOn;

        return RequireOn ? state : !state;
	}
}

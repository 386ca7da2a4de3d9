/*
 * Becomes met when a collider on the Unit layer enters this trigger. With severalHits off, the
 * first hit latches onHit permanently. With severalHits on, a hit sets onHit once, and Update
 * clears it after timeToResetTrigger seconds of level time so that a later hit can set it again.
 */
using UnityEngine;

public class CollideEventCondition : EventConditionBase
{
	public bool onHit;

	public bool severalHits;

	private float helpTime;

	private bool triggered;

	public float timeToResetTrigger = 5f;

	public override bool IsOk()
	{
		if (this.onHit)
		{
			return true;
		}
		return false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!this.triggered && this.severalHits && other.gameObject.layer == LayerMask.NameToLayer("Unit"))
		{
			this.triggered = true;
			this.onHit = true;
			this.helpTime = Time.timeSinceLevelLoad;
		}
		else if (!this.severalHits && other.gameObject.layer == LayerMask.NameToLayer("Unit"))
		{
			this.onHit = true;
		}
	}

	private void Update()
	{
		if (this.triggered && this.severalHits && this.timeToResetTrigger < Time.timeSinceLevelLoad - this.helpTime)
		{
			this.onHit = false;
			this.triggered = false;
		}
	}
}

/*
 * Separates touching units: while two colliders on the unit layer stay in contact, each side moves
 * its own body away from the other, scaled by their sizes and mass ratio, and only toward a
 * walkable pathfinding node. StatusCheck caches per-frame values so the two sides can read each
 * other's mass and status.
 */
using System;
using UnityEngine;

public class UnitCollision : MonoBehaviour
{
	private void Awake()
	{
		this.unit = base.GetComponent<Unit>();
		this.layer = LayerMask.NameToLayer("Unit");
	}

	public bool StatusCheck()
	{
		// Recomputes once per frame; frameCount starts at -1 so the first call always fills the
		// cache.
		if (this.frameCount != Time.frameCount)
		{
			this.unitMass = ((this.unit.mass <= 0f) ? 1f : this.unit.mass);
			this.taskMass = (this.unit.HasTasks() ? 4f : 1f);
			this.statusCheck = this.unit.CheckStatus();
			this.ignoreCollision = (!this.statusCheck || this.unit.Frozen || Time.timeScale <= 0f || this.unit.boss);
			this.frameCount = Time.frameCount;
		}
		return this.statusCheck;
	}

	private void OnCollisionStay(Collision info)
	{
		this.StatusCheck();
		if (this.ignoreCollision)
		{
			return;
		}
		if (info.gameObject.layer == this.layer)
		{
			UnitCollision other = info.gameObject.GetComponent<UnitCollision>();
			if (!other.StatusCheck())
			{
				return;
			}
			Vector3 otherPosition = other.unit.Body.position;
			Vector3 ownPosition = this.unit.Body.position;
			float massRatio = other.unitMass / this.unitMass;
			// Example: sizes 1 and 1, taskMass 1, other mass 2, own mass 1 gives ratio 2, capped
			// at 1, so distance 2; with own mass 4, ratio 0.5 gives 1.
			float pushDistance = (other.unit.UnitSize + this.unit.UnitSize) / this.taskMass * ((massRatio > 1f) ? 1f : massRatio);
			// Tiny random jitter keeps the direction defined when both positions coincide.
			Vector3 pushTarget = ownPosition - otherPosition + new Vector3(UnityEngine.Random.Range(-0.00001f, 0.00001f), 0f, UnityEngine.Random.Range(-0.00001f, 0.00001f));
			pushTarget.y = 0f;
			pushTarget = pushTarget.normalized * pushDistance;
			pushTarget += ownPosition;
			if (AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(pushTarget)].walkable)
			{
				this.unit.Body.position = Vector3.Lerp(ownPosition, pushTarget, Time.fixedDeltaTime * 1.5f);
			}
		}
	}

	public Unit unit;

	public float unitMass;

	public bool statusCheck;

	public int frameCount = -1;

	private float taskMass;

	private bool ignoreCollision;

	private int layer;
}

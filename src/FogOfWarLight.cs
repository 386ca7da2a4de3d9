/*
 * Adds this transform to FogOfWarGenerator.Instance.lights so fog clears around it, and draws its
 * radius as a gizmo.
 */
using UnityEngine;

public class FogOfWarLight : HiveObject
{
	public Transform body;

	public override void Start ()
	{
		body =transform;
		FogOfWarGenerator.Instance.lights.Add(this);
	}
	
	void FixedUpdate ()
	{

	}

	public override void Select ()
	{

	}

	public override void Deselect ()
	{

	}

	private void OnDrawGizmosSelected()
	{
		body =transform;
		Gizmos.DrawWireSphere(body.position,fogOfWarSize);
	}
}

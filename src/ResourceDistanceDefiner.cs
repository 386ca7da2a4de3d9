/*
 * Holds resource spots and a radius, drawn as a white wire sphere around the object while it is
 * selected in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceDistanceDefiner : MonoBehaviour {
	[SerializeField]
	public List<ResourceSpot> spots = new List<ResourceSpot>();

    public float distance;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, distance);
    }
}

/*
 * Draws a cyan wire sphere of radius distance around the object while it is selected in the
 * editor.
 */
using UnityEngine;

public class ResourceLocator : MonoBehaviour {
	public float distance = 5;
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(transform.position,distance);
	}
}

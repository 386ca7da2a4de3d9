/*
 * Holds only a rise value, 40 by default, on an object that must carry a BoxCollider.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]
public class HighGroundElevation : MonoBehaviour
{
	public float highGroundElevationRise = 40;
}

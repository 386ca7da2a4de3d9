/*
 * Builds a sampled path from the world positions of this object's child transforms, taken in
 * hierarchy order. Each run of three points is one curve segment, and it shares its end point with
 * the next run; the segment is evaluated at every sampling step of t. CalculateSamples rebuilds
 * both lists on Start, on Reset, and on every gizmo draw outside play mode. GetSamples hands out a
 * copy, so callers cannot change the stored path.
 */
using UnityEngine;
using System.Collections.Generic;

//Creates a bezier curve with points based on controlPoints, sampling (how often the curve is calculated).

public class CurvedPath : MonoBehaviour {
	
	/// <summary>
	/// Step in t between samples; 0.02 gives roughly fifty samples per segment.
	/// </summary>
	[SerializeField, Range(0.005f, 0.2f)]
	float sampling = 0.02f;
	
	List<Vector3> samples = new List<Vector3>();
	List<Vector3> controlPoints = new List<Vector3>();

	void Start() {
		CalculateSamples();
	}

	void OnDrawGizmos() {
		if (!Application.isPlaying) {
			CalculateSamples();
		}

		for (int i = 0; i < controlPoints.Count - 1; i++) {

			Gizmos.color = Color.red;
			Vector3 From = controlPoints[i]; 
			Vector3 to = controlPoints[i + 1]; 
			Gizmos.DrawLine(From, to);

		}

		for (int i = 0; i < controlPoints.Count; i++) {
			if (i % 2 == 0) {
				Gizmos.color = Color.green;
			}else {
				Gizmos.color = Color.yellow;
			}

			Gizmos.DrawWireSphere(controlPoints[i],0.2f);	
		}

		for (int i = 0; i < samples.Count - 1; i++) {
			if (i % 2 == 0) {
				Gizmos.color = Color.green;
			}else {
				Gizmos.color = Color.yellow;
			}
			Vector3 from = samples[i];
			Vector3 to = samples[i + 1];
			Gizmos.DrawLine(from, to);	
		}
	}

	void Reset() {
		CalculateSamples();
	}

	public List<Vector3> GetSamples() {
		return new List<Vector3>(samples);
	}

	public void CalculateSamples() {
		samples = new List<Vector3>();
		controlPoints = new List<Vector3>();
		// GetComponentsInChildren includes this object's own transform and all nested descendants,
		// so the root is skipped explicitly.
		foreach (Transform child in GetComponentsInChildren<Transform>()) {
			if (child != transform) {
				controlPoints.Add(child.position);

			}
		}
		Debug.Log("Calculating: " + controlPoints.Count);
		if (controlPoints.Count < 2) {
			Debug.LogWarning("Not enough control points in " + gameObject.name + ". Add empty child objects.");
		}else if (controlPoints.Count % 2 == 0) {
			Debug.LogWarning("Wrong amount of control points in " + gameObject.name + ". Should be an uneven number.");
		}
		// Segments start at even indices and step by two, so five points give segments (0,1,2) and
		// (2,3,4). With an even count, the last segment has no third point and p3 falls back to
		// p2.
		for (int i = 0; i < controlPoints.Count - 1; i += 2) {
			Vector3 p1 = controlPoints[i];
			Vector3 p2 = controlPoints[i + 1];
			Vector3 p3 = Vector3.zero;

			if (i + 2 <= controlPoints.Count - 1) {
				p3 = controlPoints[i + 2];
			}else {
				p3 = p2;
			}
			Vector3 p4 = p3;

			
			for (float t = 0; t <= 1; t += sampling) {
				// Because p4 equals p3, the nested lerps give (1-t)·p1 + t(1-t)·p2 + t²·p3, which
				// runs from p1 at t = 0 to p3 at t = 1.
				Vector3 result = Vector3.Lerp(p1, Vector3.Lerp(p2, Vector3.Lerp(p3, p4, t), t), t);
				samples.Add(result);
			}
		}
	}

	/// <summary>
	/// Ray keeps its direction normalized, so the cross product's length is the perpendicular
	/// distance from point to the infinite line through the ray.
	/// </summary>
	static float DistanceToLine(Ray ray, Vector3 point) {
		return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
	}
}

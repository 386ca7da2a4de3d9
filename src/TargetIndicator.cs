/*
 * Shrinks a projector's orthographic size by 0.5 per second and resets it to radius when it
 * reaches zero, so the marker pulses repeatedly.
 */
using UnityEngine;

public class TargetIndicator : MonoBehaviour {

	public Projector projector;

	private float startPoint;
	private float endPoint;

	public float delay;
	public float radius;

	// Use this for initialization
	void Start () {
		if (projector == null) {
			projector = GetComponent<Projector>();
		}
		Refresh ();
	}
	
	// Update is called once per frame
	void Update () {
		if (projector.orthographicSize <= 0) {
			projector.orthographicSize = radius;
			Refresh();
		} else {
			// A radius of 2 gives a four-second cycle.
			projector.orthographicSize -= 0.5f * Time.deltaTime;
	}
	}

	void Refresh(){
		startPoint = Time.time;
		endPoint = delay; 
		endPoint += Time.time;
	}
}

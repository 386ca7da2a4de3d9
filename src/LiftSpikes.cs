/*
 * After Lift is called, raises the object from its starting local height to local y 0 over
 * liftTime seconds, then lowers it back over twice that time. Start records the start and target
 * heights, and Update interpolates by elapsed time.
 */
using UnityEngine;

public class LiftSpikes : MonoBehaviour {

	public Vector3 targetPos;
	public Vector3 startPos;
	public float liftTime; // time it takes to get to target
	private bool rising = false;
	private bool lowering = false;
	private bool first = false;
	private float startTime;
	private float travelTime;
	private float myX;


	void Start () {
		startPos = transform.localPosition;
		myX = startPos.x;
		targetPos = new Vector3 (transform.localPosition.x, 0, transform.localPosition.z); 
	}
	
	// Update is called once per frame
	void Update () {

		// The object moves only while below y 0, so one that starts at or above 0 never rises.
		if (transform.localPosition.y < targetPos.y && rising) {
			transform.localPosition = new Vector3(myX, startPos.y + Mathf.InverseLerp(startTime, travelTime, Time.time) * (targetPos.y - startPos.y), startPos.z);
		}

		if (rising && Time.time >= travelTime) {
			rising = false;
			lowering = true;
			startTime = Time.time;
			// With liftTime 1, the object takes 1 second up and 2 seconds down.
			travelTime = Time.time + liftTime * 2;
		}

		if (transform.localPosition.y > startPos.y && lowering) {
			transform.localPosition = new Vector3(myX, targetPos.y + Mathf.InverseLerp(startTime, travelTime, Time.time) * (startPos.y - targetPos.y), startPos.z);
		}

		if (lowering && Time.time >= travelTime) {
			lowering = false;
		}
	}

	public void Lift(){
		startTime = Time.time;
		travelTime = Time.time + liftTime;
		rising = true;
		lowering = false;
		first = true;
	}
}

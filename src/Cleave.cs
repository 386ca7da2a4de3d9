/*
 * Sweeps a trail object from p1 toward p2 along a spherical path while its TrailRenderer is on.
 * InitiateCleave starts the sweep, Update advances it each frame, and EndCleave snaps the trail
 * back to p1.
 */
using UnityEngine;

public class Cleave : MonoBehaviour
{
	public GameObject p1;
	public GameObject p2;
	public GameObject trail;
	private bool cleaving;
	private float t;
	private float startTime;
	private float timeToEnd;

	void Start ()
	{
		
	}
	
	void Update ()
	{
		if (cleaving) {
			GoCleave();
		}
	}

	public void GoCleave(){
		// The trail reaches p2 after 0.25 seconds, but the sweep ends no sooner than one second
		// after starting.
		float mySpot = (Time.time - startTime) * 4;
		trail.transform.position = Vector3.Slerp(p1.transform.position, p2.transform.position, mySpot);
		if (mySpot >= 0.7 && Time.time >= timeToEnd) {
			EndCleave();
		}
	}

	public void EndCleave(){
			trail.transform.position = p1.transform.position;
			trail.GetComponent<TrailRenderer>().enabled = false;
			cleaving = false;
	}

	public void InitiateCleave(){
		startTime = Time.time;
		trail.GetComponent<TrailRenderer>().enabled = true;
		cleaving = true;
		timeToEnd = Time.time + 1f;
		Debug.Log ("INTISIATZE");
	}
}

/*
 * Shows the target circle when a left click is released over this object's collider and hides it
 * when a left click is released elsewhere. A right click over the collider while units are
 * selected shows it for circleTime seconds.
 */
using UnityEngine;

public class SelectionCircle : MonoBehaviour {

	public float circleTime = 0.5f;
	public GameObject targetCircle;
	RaycastHit hit;

	void Update()
	{
		// Left-click handling is skipped unless Time.timeScale is above 0.99, so releases while
		// the game is paused or slowed leave the circle as it is.
		if(Input.GetMouseButtonUp(0) && Time.timeScale > 0.99f)
		{
			if(GetComponent<Collider>() != null && GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000))
				targetCircle.SetActive(true);
			else
				targetCircle.SetActive(false);
		}

		if(GetComponent<Collider>() != null && GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000) 
			&& Input.GetMouseButtonDown(1) && UnitSelection.selectedUnits.Count > 0)
		{
			targetCircle.SetActive(true);
			Invoke("DisableTargetCircle", circleTime);
		}
	}

	void DisableTargetCircle()
	{
		targetCircle.SetActive(false);
	}
}

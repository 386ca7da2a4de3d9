/*
 * Each frame, shows the objects in Hover while the mouse ray hits this object's collider within
 * 1000 units, and hides them otherwise. During a cutscene it hides them. While the cursor is
 * locked or there is no collider, nothing changes and the objects keep their last state.
 */
using UnityEngine;
using System.Collections.Generic;

public class HoverActiveObjects : MonoBehaviour
{
	public List<GameObject> Hover = new List<GameObject> ();
		
	private RaycastHit hit;
	
	
	// Update is called once per frame
	private void Update ()
	{
		if(GameData.CutSceneIsPlaying()){
			foreach(GameObject go in Hover){
				go.SetActive(false);
			}
		} else if (GetComponent<Collider>() != null && !Screen.lockCursor){
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			if (GetComponent<Collider>().Raycast (ray, out hit, 1000.0f))
			{
				foreach (GameObject go in Hover)
				{
					go.SetActive (true);
				}
			} else {
				foreach (GameObject go in Hover)
				{
					go.SetActive (false);
				}
			}
		}
	}
	
	
}

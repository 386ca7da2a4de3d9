/*
 * Spawns a single wave of adds the first time the watched unit falls to half its max life or
 * below. One unit is placed at each child point, and that point's particles play.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnAdds : MonoBehaviour {
	
	public List<Unit> spawnableUnits = new List<Unit>();
	public Unit SkeletonKing;
	public int wavesSpawned;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (SkeletonKing != null && SkeletonKing.Life <= SkeletonKing.maxLife * 0.5f && wavesSpawned == 0) {
			Spawn ();
			wavesSpawned ++;
		}
	}

	void Spawn(){
		for (int i=0; i< transform.childCount; i++) {
			if (transform.GetChild(i) != null) {
				// Child i takes spawnableUnits[i], so the list needs at least as many entries as
				// there are children.
				Instantiate(spawnableUnits[i].gameObject, transform.GetChild(i).transform.position, transform.rotation).GetComponent<Unit>().createdByScript = true;
				transform.GetChild(i).GetComponent<ParticleSystem>().Play();
				transform.GetChild(i).GetComponentInChildren<ParticleSystem>().Play();
			}
		}
	}
}

using UnityEngine;

public class SpawnEvent : EventBase {
	public GameObject Tyyppi;
	public GameObject SpawnPosition;

	public override void FireEvent(){
		Debug.Log("Synnytetään tyyppi");
		// The field keeps the original prefab, so each firing clones that prefab.
		Instantiate(Tyyppi, SpawnPosition.transform.position, transform.rotation);
		
	} 
}

using UnityEngine;

public class SpawnEvent : EventBase {
	public GameObject Tyyppi;
	public GameObject SpawnPosition;

	public override void FireEvent(){
		Debug.Log("Synnytetään tyyppi");
		// The field is overwritten with the spawned copy, so the next firing clones that instance.
		Tyyppi = (GameObject)Instantiate(Tyyppi, SpawnPosition.transform.position, transform.rotation);
		
	} 
}

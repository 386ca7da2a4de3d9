/*
 * A growing hit zone that stretches its z scale by one each frame until it reaches 11, then
 * deactivates itself. It damages each player-0 unit that enters its trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerDamage : MonoBehaviour {

    public float damage = 5;
    public List<Unit> damagedUnits = new List<Unit>();
	private bool started = false;
	private float finalZ = 11;

	void Start () {
		// Any SwordEffect particles are stopped when the zone appears.
		if (GameObject.Find ("SwordEffect") != null)
			GameObject.Find ("SwordEffect").GetComponent<ParticleSystem> ().Stop ();
	}
	
	// Update is called once per frame
	void Update () {
	

		if (transform.localScale.z < finalZ) {
			transform.localScale += new Vector3(0,0,1);
		} else {
			gameObject.SetActive(false);
		}
	
	}

	void OnTriggerEnter(Collider other){
		if (other.gameObject.layer == LayerMask.NameToLayer ("Unit")) {
			Unit tmp = other.gameObject.GetComponent<Unit> ();
			
			// damagedUnits keeps a unit from being hit twice by this zone.
			if (!damagedUnits.Contains (tmp) && tmp.Player == 0) {
				tmp.Life -= damage;
				damagedUnits.Add (tmp);
			}
		}
	}
}

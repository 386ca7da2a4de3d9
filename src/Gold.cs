/*
 * Destroys its game object once the stored amount drops to zero or below.
 */
using UnityEngine;

public class Gold : MonoBehaviour {

	public float amount;

	void Start () {
	
	}

	void Update () {
		if(amount <= 0){
			Destroy (gameObject);
		}
	}
}

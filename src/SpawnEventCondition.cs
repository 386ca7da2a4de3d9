/*
 * A MonoBehaviour whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class SpawnEventCondition : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}

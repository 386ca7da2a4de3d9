using UnityEngine;

/// <summary>
/// Has no behaviour of its own and works as a marker component.
/// </summary>
public class ResourceSpot : MonoBehaviour {
    
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

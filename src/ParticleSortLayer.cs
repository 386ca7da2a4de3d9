using UnityEngine;

public class ParticleSortLayer : MonoBehaviour {

    public int sortOrder;

	// Use this for initialization
	void Start () {
        // Uses the particle system's renderer sorting order so these particles draw correctly
        // against other renderers.
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortOrder;
	}
	
	// Update is called once per frame
	void Update () {
        
	}
}

/*
 * Swaps this object's material to the Unlit/Texture shader while the mouse ray hits its collider.
 * It restores the shader recorded in Start when the ray misses, during cutscenes, and on disable.
 * Reading rend.material gives this renderer its own material instance, so other objects that share
 * the material keep their shader.
 */
using UnityEngine;

public class HoverHighlight : MonoBehaviour {

	// Use this for initialization
	private void Start () {
		rend = gameObject.GetComponent<Renderer>();
		coll = gameObject.GetComponent<Collider>();
		currentShader = rend.material.shader;
		illuminated = Shader.Find ("Unlit/Texture");
	}
	
	// Update is called once per frame
	private void Update () {

		if (GameData.CutSceneIsPlaying())
		{
			if (rend.material.shader != currentShader)
				rend.material.shader = currentShader;
		}
		// The cutscene restore above does not return, so a hit here can apply the highlight again
		// in the same frame.
		if (coll != null && !Screen.lockCursor)
		{
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			if (coll.Raycast(ray, out hit, 1000.0f))
			{
				// The ray is cast only against this object's collider, so the hit renderer belongs
				// to this object.
				Renderer hitRenderer = hit.collider.gameObject.GetComponent<Renderer>();
				if (hitRenderer.material.shader != illuminated){
					hitRenderer.material.shader = illuminated;
				}
			} else {
				if (rend.material.shader != currentShader)
					rend.material.shader = currentShader;
			}
		}
	}

	void OnDisable()
	{
		if (rend != null && currentShader != null)
			rend.material.shader = currentShader;
	}

	private RaycastHit hit;
	private Shader currentShader;
	private Shader illuminated;
	private Renderer rend;
	private Collider coll;
}

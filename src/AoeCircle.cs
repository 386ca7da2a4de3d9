/*
 * Each frame, moves a projected circle to the floor point under the mouse cursor; other code
 * reaches it through the static instance to show it or reset its colour.
 */
using UnityEngine;

public class AoeCircle : MonoBehaviour {

	// Public Var
	public Vector3 lastMousePos;
	public Vector3 mousePos;
	public Projector circle;

	Transform myTransform;
	public int groundLayer;
	public static AoeCircle instance;
	public Color myColor;

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	void Start () {
		groundLayer = LayerMask.NameToLayer("Floor");
		myTransform = transform;
		circle = GetComponentInChildren<Projector> ();
		myColor = new Color (.0f, .62f, 1.0f);
	}
	
	// Update is called once per frame
	void Update () {
		mousePos = Input.mousePosition;

		RaycastHit rayHit;
		// The mask 1 << groundLayer limits the 300-unit ray to the Floor layer; on a miss the
		// circle stays where it was.
		if (Physics.Raycast (Camera.main.ScreenPointToRay (mousePos), out rayHit, 300, 1 << groundLayer)) {
			myTransform.position = rayHit.point;
		}

		lastMousePos = mousePos;
	}

	public void ShowCircle(float size)
	{
		if (!circle.enabled) 
		{
			circle.enabled = true;
			circle.orthographicSize = size;
		}

	}

	public void ResetColor()
	{
		circle.material.color = myColor;
	}

}

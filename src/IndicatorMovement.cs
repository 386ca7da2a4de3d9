/*
 * Bobs the object between its starting local position and one unit above it while spinning it
 * about its z axis at a fixed 270 degree x tilt; it hides itself in Start.
 */
using UnityEngine;

public class IndicatorMovement : MonoBehaviour {

	public	Transform	body;
	
	public	Vector3		minPosition;
	public	Vector3		maxPosition;
	public	Vector3		nextPosition;

	public float		angle;

	// Use this for initialization
	void Start () 
	{
		body 			= transform;
		minPosition		= body.localPosition;
		maxPosition		= minPosition + new Vector3(0f, 1f, 0f);
		
		// Deactivated only after minPosition is captured, so the bob range stays based on its
		// placed position.
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void FixedUpdate () 
	{
		// Lerp approaches the target without reaching it, so the target flips once within 0.075 of
		// either end.
		if (body.localPosition.y - minPosition.y < 0.075f)
		{
			nextPosition	= maxPosition;
		}
		else
		if (maxPosition.y - body.localPosition.y < 0.075f)
		{
			nextPosition	= minPosition;
		}
		
		body.localPosition	= Vector3.Lerp(body.localPosition, nextPosition, Time.fixedDeltaTime * 3);
		
		// Adds 5 degrees every fixed step before passing the angle through CorrectRotation.
		angle += 5;
		angle = ExtensionMethods.CorrectRotation(angle);

        body.eulerAngles = new Vector3(270, 0, angle);
	}
}

/*
 * Cycles speakerIcon through twelve sprite names, SpeakerShadow01 up to SpeakerShadow012,
 * advancing one frame every frameTime seconds.
 */
using UnityEngine;

public class SpeakerAnimation : MonoBehaviour {

	public InterfaceObject speakerIcon;
	public float frameTime = 0.25f;
	public float frameChange;
	public float frame;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (gameObject.activeSelf)
		{
			speakerIcon.SpriteName = "SpeakerShadow0" + (frame+1);
			// frameChange holds the time of the next step, and frame wraps from 11 back to 0.
			if (Time.time > frameChange)
			{
				if (frame < 11)
				{
					frame++;
				}
				else
				{
					frame = 0;
				}
				frameChange = Time.time + frameTime;
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// Reapplied every frame so later changes to the field take effect.
/// </summary>
public class SetCaptureFramerate : MonoBehaviour {
	public int captureFramerate = 30;
	void Awake () {
		Time.captureFramerate = captureFramerate;
	}
	// Use this for initialization
	void Start () {
		Time.captureFramerate = captureFramerate;
	}
	
	// Update is called once per frame
	void Update () {
		Time.captureFramerate = captureFramerate;
	}
}

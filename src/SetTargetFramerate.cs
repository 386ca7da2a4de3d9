using UnityEngine;

/// <summary>
/// Reapplied every frame, overriding other scripts that set targetFrameRate.
/// </summary>
public class SetTargetFramerate : MonoBehaviour {
	public int targetFramerate = 60;
	void Awake () {
		Application.targetFrameRate = targetFramerate;
	}
	// Use this for initialization
	void Start () {
		Application.targetFrameRate = targetFramerate;
	}
	
	// Update is called once per frame
	void Update () {
		Application.targetFrameRate = targetFramerate;
	}
}

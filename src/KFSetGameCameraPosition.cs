/*
 * A cutscene keyframe that waits for the next fixed update, then moves and turns the scene's
 * CameraMovement to match target. ApplyEffects only logs and leaves the camera where it is.
 */
using System.Collections;
using UnityEngine;

public class KFSetGameCameraPosition : CutsceneKeyframe
{
	[SerializeField]
	private Transform target;

	private CameraMovement cameraMovement;

	private void Awake()
	{
		// Looked up once in Awake, so a CameraMovement must exist in the scene before this
		// keyframe plays.
		cameraMovement = FindObjectOfType(typeof(CameraMovement)) as CameraMovement;
	}

	public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
	{
		IsPlaying = true;
		yield return new WaitForFixedUpdate();
		cameraMovement.SetPosition(target.position, true);
		cameraMovement.SetRotation(target.rotation);
		IsPlaying = false;
		yield break;
	}

	public override void ApplyEffects()
	{
		Debug.Log("KFSetGameCameraPosition: NOT moving camera");
	}
}

/*
 * Enables or disables a list of Behaviours as a cutscene step. CameraMovement components instead
 * get their disable flag set. When one is re-enabled, the camera first returns to the pose saved
 * by the last disabling step. The saved pose and the first-cutscene flag are static, so all
 * instances share them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KFActivateComponents : CutsceneKeyframe
{
    [SerializeField] private List<Behaviour> components;
    [SerializeField] private bool deactivate;

    public bool Deactivate { 
		get { return deactivate; } 	
	}

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        foreach (var component in components)
        {
            if (component is CameraMovement)
            {
                var movement = component as CameraMovement;

				// Disabling records the main camera's pose. The first enable after Awake only
				// clears firstCutscene. Any later enable starts the return and waits 1.3 seconds
				// before handing control back.
				if (deactivate)
				{
					returnPos = Camera.main.transform.position;
					returnRot = Camera.main.transform.rotation;
				}
				else if (!deactivate && firstCutscene)
				{
					firstCutscene = false;
				}
				else
				{
					movement.InitiateReturn(returnPos, returnRot); 
					yield return new WaitForSeconds(1.3f);
				}

				movement.disableCameraMovement = deactivate;
				movement.cameraReturn = false;
				                       
            }
            else
            {
                component.enabled = !deactivate;
            }
        }

        IsPlaying = false;

        yield return 0;

    }

    /// <summary>
    /// The Awake of any instance sets the shared flag back to true.
    /// </summary>
    private void Awake()
    {
		firstCutscene = true;

    }

	public static bool firstCutscene = true;
	public static Vector3 returnPos;
	public static Quaternion returnRot;

    /// <summary>
    /// Sets only the movement flag, without saving the camera pose or returning the camera to it.
    /// </summary>
    public override void ApplyEffects()
    {
        foreach (var component in components)
        {
            if (component is CameraMovement)
            {
                (component as CameraMovement).disableCameraMovement = deactivate;
            }
            else
            {
                component.enabled = !deactivate;
            }
        }
    }
}

/*
 * Holding A, S, D and F together outside a cutscene spins every unit in UnitSelection.Units two
 * full turns. It fires once per component, because used is set and the component is disabled as
 * soon as the coroutines start. Rotate advances a local copy of the euler angles each frame and
 * writes it to the unit's body.
 */
using UnityEngine;
using System.Collections;

public class HIVEEasterEgg : MonoBehaviour {

	//text that can be used find out how to use the cheat
	[SerializeField]
	private string ActivateWith = "A-S-D-F together";
	
	[SerializeField]
	private bool used = false;
	
	private void Update () {
		
		if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.S) && Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.F) && !GameData.CutSceneIsPlaying() && !used){
			
			foreach(Unit unit in UnitSelection.Units){
				Vector3 newLook = unit.Body.eulerAngles;
				
				// The target is 720 degrees past the current yaw. Only the assigned eulerAngles
				// wrap; the local copy keeps counting, so the loop covers both full turns.
				float angle = unit.Body.eulerAngles.y + 720;
				float speed = 120;
				
				//have them spin around twice
				StartCoroutine(Rotate(newLook, angle, speed, unit));
			}
			used = true;
			enabled = false;
		}
		
		
	}
	
	
	
    public IEnumerator Rotate(Vector3 rotation, float newAngle, float speed, Unit unit)
    {
	    while(rotation.y < newAngle){
			
			// At full speed while more than 180 degrees remain. In the last half turn, speed drops
			// by 1 each frame from 120 until it is below 20, and then stays constant.
			if ((rotation.y + 180) < newAngle)
			{
			
				rotation.y = Mathf.MoveTowards (rotation.y, newAngle, speed * Time.deltaTime);
			}
			else if (rotation.y <= newAngle && speed < 20)
			{
				rotation.y = Mathf.MoveTowards (rotation.y, newAngle, speed * Time.deltaTime);
			}
			else 
			{
				speed--;
				rotation.y = Mathf.MoveTowards (rotation.y, newAngle, speed * Time.deltaTime);
			}
			unit.Body.eulerAngles = rotation;
		    // A plain yielded value resumes the coroutine on the next frame.
		    yield return rotation;
		}
    }
	
}

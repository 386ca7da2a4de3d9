using UnityEngine;

public class HideUI : MonoBehaviour {



	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
	
		// J toggles this camera. The cursor shows only while the camera is off.
		if (Input.GetKeyUp (KeyCode.J)) {
			
			GetComponent<Camera>().enabled = !GetComponent<Camera>().enabled;
			Cursor.visible = !GetComponent<Camera>().enabled;
			
		}
	
	}
}

/*
 * Keeps a static instance and handles pausing: ActiveStateChanged sets Time.timeScale to 0 while
 * MenuActive is set and to 1 otherwise, and shows InGameInterface to match.
 */
using UnityEngine;

public class InGameMenu : MonoBehaviour {
	
	public static InGameMenu instance;
	
	public GameObject InGameInterface;
	public GameObject MainCamera;
	
	public bool MenuActive;
	
	bool paused;
	
	private void Awake()
	{
		// If several menus exist, the last one to run Awake becomes the instance.
		instance = this;
	}
	
	private void Start () {
		// Applies the MenuActive value set in the scene at startup.
		ActiveStateChanged();
	}
	
	private void Update () {
	}
	
	public void ActiveStateChanged (){

		if(MenuActive){
				Time.timeScale = 0;
		}else{
				Time.timeScale = 1;
		}
		InGameInterface.SetActive(MenuActive);
	}
	
}

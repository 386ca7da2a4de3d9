/*
 * Clicking this object closes the in-game menu: it clears MenuActive, lets ActiveStateChanged
 * restore time and hide the interface, and turns scrolling back on.
 */
using UnityEngine;

public class InGameContinue : MonoBehaviour
{
	public InGameMenu gameMenu;
	
	private void Awake()
	{
		// When none is assigned, uses the menu on the main camera.
		if (gameMenu == null && (Controls.MainCamera != null))
		{
			gameMenu = Controls.MainCamera.GetComponent<InGameMenu>();
		}		
	}

	private void OnMouseOver ()
	{
		if (Input.GetMouseButtonUp (0) && gameMenu != null)
		{
			gameMenu.MenuActive = false;
			gameMenu.ActiveStateChanged();
			Controls.scrollOff = false;
		}
	}
}

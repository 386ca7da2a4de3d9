/*
 * On click, opens the options GUI on the save page with startWithSaving set, or discards and
 * closes it when it is already open. Update finds the InterfaceObject and the menu the first time
 * it needs them. While the in-game interface is shown, it dims the button to quarter alpha and
 * blocks clicks during cutscenes.
 */
using UnityEngine;

public class InGameSaveGame : MonoBehaviour
{
	private InterfaceObject interfaceObject;
	private Color disabledColor = new Color (1, 1, 1, 0.25f);
	private Color enabledColor = new Color (1, 1, 1, 1);
	private InGameMenu gameMenu;
	
	private bool canClick = true;

	private void OnMouseOver ()
	{
		if (Input.GetMouseButtonUp (0) && canClick && Options.instance != null)
		{
			if (Options.instance.optionsGUI == null)
			{
                Options.instance.CreateOptionsGUI();
			}
			if (Options.instance.optionsGUI != null)
			{
				if (Options.instance.optionsGUI.optionsMenu.activeInHierarchy)
				{
					Options.instance.optionsGUI.DiscardAndClose();
				} else {
					Options.instance.optionsGUI.optionsMenu.SetActive(true);
					Options.instance.optionsGUI.SetActiveSave();
					Options.instance.optionsGUI.startWithSaving = true;
				}
			}
		}
	}

	private void Update()
	{
		// Only one lookup runs per frame, so the menu is fetched on a later frame than the
		// InterfaceObject.
		if (interfaceObject == null)
		{
			interfaceObject = GetComponent<InterfaceObject>();
		} else if (gameMenu == null) {
			gameMenu = GameData.Instance.GetComponent<InGameMenu>();
		}
		
		
		// The enabled state changes only while the menu is visible; while hidden, the button keeps
		// its last color and canClick.
		if (interfaceObject != null && gameMenu != null && gameMenu.InGameInterface.activeInHierarchy)
		{
			if (GameData.CutSceneIsPlaying())
			{
				interfaceObject.Color = disabledColor;
				canClick = false;
			} else {
				interfaceObject.Color = enabledColor;
				canClick = true;
			}
		}
	}

}

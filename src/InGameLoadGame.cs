/*
 * On click, opens the options GUI on its load/save page with startWithLoading set, creating the
 * GUI first if needed. If the menu is already open, it discards changes and closes it instead.
 */
using UnityEngine;

public class InGameLoadGame : MonoBehaviour
{
	private InterfaceObject interfaceObject;
	private Color color1 = new Color(1, 1, 1, 0.25f);
	private Color color2 = new Color(1, 1, 1, 1);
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
			// Checked again so nothing happens if the GUI is still missing after CreateOptionsGUI.
			if (Options.instance.optionsGUI != null)
			{
				if (Options.instance.optionsGUI.optionsMenu.activeInHierarchy)
				{
					Options.instance.optionsGUI.DiscardAndClose();
				} else {
					Options.instance.optionsGUI.optionsMenu.SetActive(true);
					Options.instance.optionsGUI.SetActiveLoadSave ();
					Options.instance.optionsGUI.startWithLoading = true;
				}
			}
		}
	}
}

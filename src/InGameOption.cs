/*
 * On click, opens the options GUI on the graphics page, creating it first if needed. If it is
 * already open, it discards changes and closes it.
 */
using UnityEngine;

public class InGameOption : MonoBehaviour
{
	private void OnMouseOver ()
	{
		if (Input.GetMouseButtonUp (0) && Options.instance != null)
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
					Options.instance.optionsGUI.optionsMenu.SetActive (true);
					Options.instance.optionsGUI.SetActiveGraphics ();
				}
			}
		}
	}
}

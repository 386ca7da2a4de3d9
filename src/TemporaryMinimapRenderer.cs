/*
 * Draws the assigned texture unscaled, 10 pixels in from the GUI's top-left corner.
 */
using UnityEngine;

public class TemporaryMinimapRenderer : MonoBehaviour
{
    public Texture2D minimap;

	void OnGUI()
	{
		GUI.DrawTexture(new Rect(10.0f, 10.0f, minimap.width, minimap.height), minimap);
	}
}

/*
 * Mirrors two scene fade meshes onto a UI Image. Start finds both objects by name and takes their
 * materials. Update then shows the Image while either fade object is active and copies whichever
 * color is more opaque.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinkInterfaceFades : MonoBehaviour
{
	private GameObject origFade;

	private GameObject origFadeTwo;

	public Image NewFade;

	private Material origMat;

	private Material origMatTwo;

	private void Start()
	{
		if (origFade == null)
		{
			origFade = GameObject.Find("Camera Fade");
		}
		if (origFadeTwo == null)
		{
			origFadeTwo = GameObject.Find("Camera Fade Skip");
		}
		// If any piece is missing, the link destroys its own GameObject and disables itself so
		// that Update never reads null references.
		if (origFade == null || origFadeTwo == null || NewFade == null)
		{
			Debug.LogWarning("Failed to find fade object, destroying link.");
			Object.Destroy(base.gameObject);
			base.enabled = false;
			return;
		}
		origMat = origFade.GetComponent<MeshRenderer>().material;
		origMatTwo = origFadeTwo.GetComponent<MeshRenderer>().material;
	}

	private void Update()
	{
		if (origFade.activeSelf || origFadeTwo.activeSelf)
		{
			NewFade.enabled = true;
		}
		else
		{
			NewFade.enabled = false;
		}
		if (origMat.color.a > origMatTwo.color.a)
		{
			NewFade.color = origMat.color;
		}
		else
		{
			NewFade.color = origMatTwo.color;
		}
	}
}

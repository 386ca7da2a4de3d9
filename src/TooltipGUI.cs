/*
 * Shows one tooltip whose background is resized around its text and placed next to a given point,
 * reached through the static Instance set in Awake. It stays visible only while SetTooltip is
 * called again and again: each call sets a flag, Update clears it, and the next Update without a
 * call hides it. If either reference is missing, Start, Update and SetTooltip return early.
 */
using UnityEngine;

public class TooltipGUI : MonoBehaviour {

	[SerializeField]
	InterfaceObject TooltipBackground;
	[SerializeField]
	InterfaceObject TooltipText;

	Transform tooltipTransform;

	public static TooltipGUI Instance {
		get;
		private set;
	}

	void Awake() {
		Instance = this;
	}

	void Start () {
		if (TooltipBackground == null || TooltipText == null) {
			Debug.LogWarning("There is no Tooltip set!");
			return;
		}
		tooltipTransform = TooltipBackground.transform;
	}

	bool tooltipVisible = true;
	Vector3 lastPosition = Vector3.zero;
	void Update() {
		if (TooltipBackground == null || TooltipText == null) {
			return;
		}
		if (tooltipVisible) {
			tooltipVisible = false;
		} else {
			TooltipBackground.SetActive(false, true);

		}
	}

	public void SetTooltip(Vector3 position, string text) {
		if (TooltipBackground == null || TooltipText == null) {
			return;
		}
		TooltipBackground.SetActive(true, true);
		tooltipVisible = true;

		TooltipText.Text = text;
		// Layout is recalculated only when the point moves more than 0.01 in x or y (z is dropped
		// by the Vector2 conversion) or when the text reports reDraw.
		if (Vector2.Distance(lastPosition, position) > 0.01f || TooltipText.reDraw) {
			lastPosition = position;
			// The scale comes to 1 + textSize / ScaledSize on each axis: text 200 wide on a
			// background 50 wide gives 250 / 50 = 5.
			Vector2 newCustomSize = new Vector2(TooltipText.textSize.x + TooltipBackground.ScaledSize.x, TooltipText.textSize.y + TooltipBackground.ScaledSize.y);
			newCustomSize.x /= TooltipBackground.ScaledSize.x;
			newCustomSize.y /= TooltipBackground.ScaledSize.y;
			TooltipBackground.CustomScale = newCustomSize;

			// On the right half of the UI camera, the box moves left by half its scaled width (50
			// × 5 / 2 = 125), and otherwise right, so it grows toward the screen centre.
			if (Input.mousePosition.x > Controls.UICamera.pixelWidth / 2) {
				position.x -= (TooltipBackground.ScaledSize.x * TooltipBackground.CustomScale.x) / 2;
			}
			else {
				position.x += (TooltipBackground.ScaledSize.x * TooltipBackground.CustomScale.x) / 2;
			}
			position.z  = tooltipTransform.position.z;
			position.y += (TooltipBackground.ScaledSize.y * TooltipBackground.CustomScale.y) / 2;
			tooltipTransform.position = position;
			
			TooltipText.ReDraw(true);
			TooltipBackground.ReDraw(true);
		}
	}
}

/*
 * Shows, every LateUpdate, the value of the Slider on the parent's second child as this object's
 * text with a percent sign.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Sliders percentage checker.
/// </summary>
public class SliderPercent : MonoBehaviour {
    private Slider slider;
    private TextMeshProUGUI percentText;

	private void Awake () {
        slider = transform.parent.GetChild(1).GetComponent<Slider>();
        percentText = GetComponent<TextMeshProUGUI>();
    }
	
	void LateUpdate () {
        percentText.text = slider.value + "%";
	}
}

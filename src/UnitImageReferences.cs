/*
 * Holds one selection-panel entry's image and count label. SelectThis makes the entry's position
 * among its siblings the main selection index, then refreshes the HUD buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UnitImageReferences : MonoBehaviour
{
    public Image UnitImage;

    public TextMeshProUGUI UnitCountText;

    public void SetImages(Sprite image)
    {
        UnitImage.sprite = image;
    }

    public void SetActive(bool b)
    {
        UnitImage.enabled = b;
    }

    public void SelectThis(Transform t)
    {
        UnitSelection.mainSelectionIndex = t.GetSiblingIndex();
        HUDSkillButtons.SetCorrectButtons();
    }
}

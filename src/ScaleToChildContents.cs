using UnityEngine;

[ExecuteInEditMode]
public class ScaleToChildContents : MonoBehaviour
{
    [SerializeField]
    private bool scaleVertical = false;
    [SerializeField]
    private bool scaleHorizontal = false;

    private RectTransform mySize;
    private RectTransform childSize;

    /// <summary>
    /// Sizes this rect to its first child along the chosen axes. An axis left unchecked keeps its
    /// current size.
    /// </summary>
    void Start()
    {
        mySize = GetComponent<RectTransform>();
        childSize = transform.GetChild(0).GetComponent<RectTransform>();
    }

    /// <summary>
    /// Runs in LateUpdate, after the child's layout has settled, and also in the editor.
    /// </summary>
    void LateUpdate()
    {
        float xSize = mySize.sizeDelta.x;
        float ySize = mySize.sizeDelta.y;

        mySize.sizeDelta = new Vector2(scaleHorizontal ? childSize.rect.width : xSize,            //If horizontal is true, scale to child size, otherwise, this window's original size
                                           scaleVertical ? childSize.rect.height : ySize);          //If vertical is true, scale to child size, otherwise, keep this window's original size
    }
}

/*
 * Stores the bar's starting RectTransform size in Awake, so resizing always scales from it rather
 * than from the current size.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasLifeBar : MonoBehaviour
{
    public MultiLifebarLerp Bar;

    public int objectID;

    public RectTransform rect;

    public Vector2 origSize = Vector2.zero;
    void Awake()
    {
        rect = GetComponent<RectTransform>();
        origSize = rect.sizeDelta;
    }

    public void ResetSize()
    {
        rect.sizeDelta = origSize;
    }

    public void MultiplySize(Vector2 sizeMult)
    {
        // origSize (100, 10) times (2, 1) gives (200, 10), however many times this is called.
        rect.sizeDelta = new Vector2(origSize.x * sizeMult.x, origSize.y * sizeMult.y);
    }
}

/*
 * Shows construction progress as a row of parts under PartContainer, switching on the first parts
 * in proportion to the progress value.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasConstructionBar : MonoBehaviour
{
    int partCount;

    public Transform PartContainer;

    private void Awake()
    {
        partCount = PartContainer.childCount;
    }

    public void SetProgress(float p)
    {
        // Subtracts a third of one part's share before rounding up. With 10 parts, p 0.5 becomes
        // about 0.467, and ceiling of 4.67 shows 5 parts.
        float off = 1.0f / partCount / 3;
        p -= off;
        p = Mathf.Clamp01(p);
        int show = Mathf.CeilToInt(partCount * p);
        for (int i = 0; i < partCount; i++)
        {
            if (i < show)
                PartContainer.GetChild(i).gameObject.SetActive(true);
            else
                PartContainer.GetChild(i).gameObject.SetActive(false);
        }
    }
}

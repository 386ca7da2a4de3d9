/*
 * At start, sets each listed Image's alpha hit-test threshold to minAlpha, so clicks on more
 * transparent pixels pass through.
 */
using UnityEngine.UI;
using UnityEngine;

public class SetImageRaycastAlpha : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float minAlpha = 0.5f;
    public Image[] Images;

    void Start()
    {
        if (Images != null)
        {
            foreach(Image image in Images)
                image.alphaHitTestMinimumThreshold = minAlpha;
        }
    }
}

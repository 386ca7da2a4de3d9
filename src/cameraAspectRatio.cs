/*
 * Each frame sets this camera's orthographic size from its aspect ratio, matching seven ratios
 * approximately. Any other ratio keeps the previous size.
 */
using UnityEngine;

public class cameraAspectRatio : MonoBehaviour
{

    void Update()
    {
        // Each size keeps the visible width near 17.8 units, since width is twice the size times
        // the aspect: 16:9 gives 2 × 5 × 1.778 ≈ 17.8, and 4:3 gives 2 × 6.67 × 1.333 ≈ 17.8.
        if (Mathf.Approximately(GetComponent<Camera>().aspect, 1.7777778f)) // 16:9
        {
            GetComponent<Camera>().orthographicSize = 5;
        }

        if (Mathf.Approximately(GetComponent<Camera>().aspect, 1.3333334f)) // 4:3
        {
            GetComponent<Camera>().orthographicSize = 6.67f;
        }

        if (Mathf.Approximately(GetComponent<Camera>().aspect, 1.25f)) // 5:4
        {
            GetComponent<Camera>().orthographicSize = 7.12f;
        }

        if (Mathf.Approximately(GetComponent<Camera>().aspect, 1.5f)) // 3:2
        {
            GetComponent<Camera>().orthographicSize = 5.96f;
        }

        if (Mathf.Approximately(GetComponent<Camera>().aspect, 1.6f)) // 16:10
        {
            GetComponent<Camera>().orthographicSize = 5.56f;
        }

        if (Mathf.Approximately(GetComponent<Camera>().aspect, 1.6666666f)) // 5:3
        {
            GetComponent<Camera>().orthographicSize = 5.32f;
        }

        if (Mathf.Approximately(GetComponent<Camera>().aspect, 1.5625f)) // 25:16
        {
            GetComponent<Camera>().orthographicSize = 5.7f;
        }

    }
}

/*
 * Releasing the O key turns the mouse position over the minimap into a world point and adds a
 * Battle event marker there. It needs a Minimap on the same object and uses only the first-pass
 * mapping, without MinimapClick's depth-scaled second pass.
 */
using UnityEngine;

public class MinimapMouseTeleporter : MonoBehaviour
{
    Minimap minimap;

	void Start()
    {
        minimap = GetComponent<Minimap>();
    }

    void Update()
    {
        if (minimap.minimapInterfaceObject == null)
        {
            Debug.LogError("There is no Minimap Interface set on Minimap!");
            return;
        }

        if (Input.GetKeyUp(KeyCode.O))
        {
            Vector2 positionOnMinimap = Input.mousePosition;
            Vector2 minimapPosition = Controls.UICamera.WorldToScreenPoint(minimap.minimapInterfaceObject.transform.position + minimap.minimapInterfaceObject.ScaledSize);
            Vector2 minimapOffset = Controls.UICamera.WorldToScreenPoint(minimap.minimapInterfaceObject.transform.position);
            positionOnMinimap -= minimapOffset;
            // As in MinimapClick, the size here is measured relative to the offset.
            minimapPosition -= minimapOffset;
            // Example: the origin is at screen (100, 50), the size is 200 by 200, and the mouse is
            // at (150, 150). This gives u 0.75 and v 0.5, so a 500 by 500 world yields (250, 50,
            // 375). The Y of 50 has no effect, because WorldPosToMinimapPos ignores Y.
            float u = 1.0f - positionOnMinimap.x / minimapPosition.x;
            float v = positionOnMinimap.y / minimapPosition.y;
            Vector3 worldPos = new Vector3(minimap.sizeOfTheWorld.x * v, 50.0f, minimap.sizeOfTheWorld.z * u);

            minimap.AddEventMarker(worldPos, MinimapEventMarkerType.Battle);
        }
    }
}

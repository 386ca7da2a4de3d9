// Stand-in for UnityEngine.UI.GridLayoutGroup as a scene holds it (upper-left start, horizontal, as many cells to
// a row as its rect is wide): sizes its active children to cellSize and sets them in rows from its rect's top-left
// corner, each frame before the canvases are drawn (Canvas.willRenderCanvases), as the engine lays out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;

        void OnEnable() { Canvas.willRenderCanvases += SetCells; }
        void OnDisable() { Canvas.willRenderCanvases -= SetCells; }

        void SetCells()
        {
            Rect r = ((RectTransform)transform).rect;
            int columns = Mathf.Max(1, Mathf.FloorToInt((r.width + spacing.x) / (cellSize.x + spacing.x)));
            int i = 0;
            foreach (Transform child in transform)
            {
                if (!(child is RectTransform cell) || !child.gameObject.activeSelf) continue;
                cell.sizeDelta = cellSize;
                cell.anchoredPosition = new Vector2(r.xMin + i % columns * (cellSize.x + spacing.x) + cellSize.x * cell.pivot.x,
                    r.yMax - i / columns * (cellSize.y + spacing.y) - cellSize.y * (1 - cell.pivot.y));
                i++;
            }
        }
    }
}

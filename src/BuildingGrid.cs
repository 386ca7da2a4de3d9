/*
 * Stores a building's footprint as a row-major list of cell types and turns cells into positions.
 * RotateGrid writes a quarter-turned copy into tempwalkable and tempGridSize, which
 * GetGridPosition, GetWalkablePosition and the placement code read, so it must run after rotation
 * changes. GetFirstRotationPositionInOriginal finds the original cell the rotation puts first and
 * returns its world position through GetPosition. OnDrawGizmos draws each cell as a wire cube
 * coloured by its type.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingGrid : MonoBehaviour
{
    [System.NonSerialized]
    [HideInInspector]
    public int rotation = 0;

    [System.NonSerialized]
    [HideInInspector]
    public bool invertGizmoColors;

    [SerializeField]
    [HideInInspector]
    public Vector2 GridSize = Vector2.zero;
    [SerializeField]
    [HideInInspector]
    public Vector3 Size = Vector3.zero;

    [SerializeField]
    [HideInInspector]
    public List<BuildingGridTypes> walkable = new List<BuildingGridTypes>();

    [SerializeField]
    [HideInInspector]
    public Vector3 OffSet = Vector3.zero;

    [SerializeField]
    [HideInInspector]
    public bool AutoCenter = true;

    [System.NonSerialized]
    [HideInInspector]
    public List<BuildingGridTypes> tempwalkable = new List<BuildingGridTypes>();
    [System.NonSerialized]
    [HideInInspector]
    public Vector2 tempGridSize = Vector2.zero;
    public void RotateGrid()
    {
        // tempGridSize is only written inside the loop, so an empty walkable leaves it unchanged.
        tempwalkable = new List<BuildingGridTypes>();
        int col = -1;
        for (int i = 0; i < walkable.Count; i++)
        {
            if (rotation == 1)
            {
                tempGridSize.x = GridSize.y;
                tempGridSize.y = GridSize.x;
                int row = i / (int)tempGridSize.x;
                int column = i - row * (int)tempGridSize.x;
                // Output cell (row, column) reads source row column, source column GridSize.x - 1
                // - row; with GridSize (3,2), output 0 reads source 2 and output 1 reads source 5.
                col = (int)GridSize.x - 1 - row + column * (int)GridSize.x;
                tempwalkable.Add(walkable[col]);
            }
            else if (rotation == 2)
            {
                tempGridSize.x = GridSize.x;
                tempGridSize.y = GridSize.y;
                int row = i / (int)tempGridSize.x;
                int column = i - row * (int)tempGridSize.x;
                int mirroredRow = (int)GridSize.y - 1 - row;
                // Half turn mirrors both row and column, so the list comes out reversed; with
                // GridSize (3,2), output 0 reads source 5.
                col = (int)GridSize.x - 1 - column + mirroredRow * (int)GridSize.x;
                tempwalkable.Add(walkable[col]);
            }
            else if (rotation == 3)
            {
                tempGridSize.x = GridSize.y;
                tempGridSize.y = GridSize.x;
                int row = i / (int)tempGridSize.x;
                int column = i - row * (int)tempGridSize.x;
                int sourceRow = (int)GridSize.y - 1 - column;
                // Output cell (row, column) reads source column row, source row GridSize.y - 1 -
                // column; with GridSize (3,2), output 0 reads source 3.
                col = row + sourceRow * (int)GridSize.x;
                tempwalkable.Add(walkable[col]);
            }
            else
            {
                tempGridSize.x = GridSize.x;
                tempGridSize.y = GridSize.y;
                tempwalkable.Add(walkable[i]);
            }
        }
    }
    public Vector3 GetWalkablePosition(int index)
    {
        Vector3 firstCellPosition = GetFirstRotationPositionInOriginal();

        // A zero width means RotateGrid has not filled tempGridSize yet, so the unrotated size is
        // used.
        if (tempGridSize.x == 0)
        {
            tempGridSize = GridSize;
        }

        int row = index / (int)tempGridSize.x;
        int column = index - row * (int)tempGridSize.x;
        Vector3 p = new Vector3(column * Size.z, 0, row * Size.x);

        return firstCellPosition + p;
    }

    /// <summary>
    /// Returns cell i of the rotated layout as a local offset, shifted by transform.position when
    /// only rotate is false, or turned about y by angle in radians (the transform's yaw by default)
    /// and shifted when local is false and rotate is true.
    /// </summary>
    public Vector3 GetGridPosition(int i, bool local = true, bool rotate = true, float angle = float.PositiveInfinity)
    {
        if (tempGridSize.x == 0)
        {
            tempGridSize = GridSize;
        }
        int row = i / (int)tempGridSize.x;
        int column = i - row * (int)tempGridSize.x;
        Vector3 p = new Vector3(column * Size.z, 0, row * Size.x);
        Vector3 half = Size / 2;

        if (AutoCenter)
        {
            // Centres the grid: with tempGridSize (3,2) and unit cells this subtracts (1, 0, 0.5),
            // putting cell 0 at (-1, 0, -0.5) and cell 2 at (1, 0, -0.5).
            p -= new Vector3(tempGridSize.x * half.x - half.x, 0, tempGridSize.y * half.z - half.z);
        }
        else
        {
            p += OffSet;
        }

        if (!local & rotate)
        {
            if (float.IsInfinity(angle)) {
                Vector3 euler = transform.eulerAngles;
                angle = Mathf.Deg2Rad * euler.y;
            }

            float zPos = p.z * Mathf.Cos(angle) - p.x * Mathf.Sin(angle);
            p = new Vector3(p.z * Mathf.Sin(angle) + p.x * Mathf.Cos(angle), half.y, zPos) + transform.position;
        }
        else if (!local && !rotate)
        {
            p += transform.position;
        }
        return p;
    }

    public Vector3 GetFirstRotationPositionInOriginal(float angle = float.PositiveInfinity)
    {
        // XGrid and YGrid stay 0, so the index is GridSize.x - 1 for rotation 1, the last cell for
        // 2, (GridSize.y - 1) * GridSize.x for 3 and 0 otherwise; with GridSize (3,2) that is 2,
        // 5, 3 and 0.
        int row = 0;
        int column = 0;
        if (rotation == 1)
        {
            float GridSizee = GridSize.y;
            int XGrid = 0;
            column = 0 - XGrid * (int)GridSizee;
            row = (int)GridSize.x - 1 - XGrid;
        }
        else if (rotation == 2)
        {
            float GridSizee = GridSize.x;
            int XGrid = 0;
            int YGrid = 0- XGrid * (int)GridSizee;
            column = (int)GridSize.y - 1 - XGrid;
            row = (int)GridSize.x - 1 - YGrid;
        }
        else if (rotation == 3)
        {
            float GridSizee = GridSize.y;
            int XGrid = 0;
            int YGrid = 0- XGrid * (int)GridSizee;
            column = (int)GridSize.y - 1 - YGrid;
            row = XGrid;
        }

        return GetPosition(row + column * (int)GridSize.x, angle);
    }

    public Vector3 GetPosition(int i, float angle)
    {
        int row = i / (int)GridSize.x;
        int column = i - row * (int)GridSize.x;
        Vector3 p = new Vector3(column * Size.z, 0, row * Size.x);
        Vector3 half = Size / 2;

        if (AutoCenter)
        {
            p -= new Vector3(GridSize.x * half.x - half.x, 0, GridSize.y * half.z - half.z);
        }
        else
        {
            p += OffSet;
        }

        if (float.IsInfinity(angle))
        {
            Vector3 euler = transform.eulerAngles;
            angle = Mathf.Deg2Rad * euler.y;
        }

        float zPos = p.z * Mathf.Cos(angle) - p.x * Mathf.Sin(angle);
        p = new Vector3(p.z * Mathf.Sin(angle) + p.x * Mathf.Cos(angle), half.y, zPos) + transform.position;

        return p;
    }

    public void OnDrawGizmos()
    {
        float angle = Mathf.Deg2Rad * transform.eulerAngles.y;

        // Play mode draws the grid unrotated; only rotation is restored, so tempwalkable and
        // tempGridSize keep the layout drawn here.
        int rotationBefore = rotation;

        if (Application.isPlaying)
            rotation = 0;

        RotateGrid();
        for (int i = 0; i < tempwalkable.Count; i++)
        {
            Vector3 gridPosition = GetGridPosition(i, true, false, angle);

            if ((int)tempwalkable[i] == 0)
                Gizmos.color = Color.green;
            else if (tempwalkable[i] == BuildingGridTypes.WALKABLEIMPORTANT)
                Gizmos.color = Color.blue;
            else if (tempwalkable[i] == BuildingGridTypes.GOLDRETURNPOINT)
                Gizmos.color = Color.yellow;
            else
                Gizmos.color = Color.red;

            if (invertGizmoColors)
                Gizmos.color = Gizmos.color.InvertColor();

            Gizmos.matrix = transform.localToWorldMatrix;

            Gizmos.DrawWireCube(gridPosition, Size);
        }

        rotation = rotationBefore;
    }

    public void Clone(BuildingGrid buildingGrid)
    {
        GridSize = buildingGrid.GridSize;
        Size = buildingGrid.Size;
        // New lists, so later edits to one grid's cells leave the other's alone.
        walkable = new List<BuildingGridTypes>(buildingGrid.walkable);
        AutoCenter = buildingGrid.AutoCenter;
        OffSet = buildingGrid.OffSet;
        tempwalkable = new List<BuildingGridTypes>(buildingGrid.tempwalkable);
        tempGridSize = buildingGrid.tempGridSize;
        rotation = buildingGrid.rotation;
        invertGizmoColors = buildingGrid.invertGizmoColors;
    }

}

/*
 * Draws a wire cube for each grid cell of the building being placed, colored by cell type. It
 * first applies the placement rotation to the building's grid so RotateGrid fills tempwalkable and
 * tempGridSize. After drawing it resets the rotation to 0.
 */
using UnityEngine;
public class GridGizmoHelper : MonoBehaviour
{

	public void OnDrawGizmos()
	{
        if (BuildingPlacement.Instance == null)
            return;
		HiveObject handler = BuildingPlacement.Instance.currentBuilding;
        if (handler == null)
            return;

        Building building = handler as Building;
        building.buildingGrid.rotation =  BuildingPlacement.Instance.rotation;
        building.buildingGrid.RotateGrid();

        Vector3 origin = building.buildingGrid.GetFirstRotationPositionInOriginal();

        Vector3 Gridsize = building.buildingGrid.tempGridSize;
        Vector3 Nodesize = building.buildingGrid.Size;


        for (int i = 0; i < building.buildingGrid.tempwalkable.Count; i++)
        {
            // Cells are row-major with Gridsize.x per row. With width 4, i = 9 gives row = 2 and
            // column = 1, and the column steps along world x.
            int row = i / (int)Gridsize.x;
            int column = i - row * (int)Gridsize.x;

            Vector3 point = origin + new Vector3(column * Nodesize.z, 0, row * Nodesize.x);

            if (building.buildingGrid.tempwalkable[i] == BuildingGridTypes.WALKABLE)
            {
                Gizmos.color = Color.green;
            }
            else if (building.buildingGrid.tempwalkable[i] == BuildingGridTypes.WALKABLEIMPORTANT)
            {
                Gizmos.color = Color.blue;
            }
            else if (building.buildingGrid.tempwalkable[i] == BuildingGridTypes.GOLDRETURNPOINT)
            {
                Gizmos.color = Color.yellow;
            }
            else
            {
                Gizmos.color = Color.red;
            }
            // The color picked above is passed through the InvertColor extension before drawing,
            // so the branch colors are its inputs, not the drawn result.
            Gizmos.color = Gizmos.color.InvertColor();
            Gizmos.DrawWireCube(point, building.buildingGrid.Size);
            
        }
        // Resets the rotation so the value set at the top applies only while the gizmos are drawn.
        building.buildingGrid.rotation =  0;
	}
}

/*
 * Runs the player's building placement: SetCurrentObject hands over a preview building, and Update
 * cancels it on right click or Menu, turns it in quarter steps, moves it with the mouse over the
 * floor and tints it red or green by whether its footprint fits the A* map. A left click that
 * passes CheckBuildingGridOnAStar marks the footprint on the map and initializes the building.
 * Both static map methods walk the rotated footprint from the node under its first rotated cell,
 * one node per column and publicSize.x nodes per row.
 */
using UnityEngine;

public class BuildingPlacement : MonoBehaviour
{
    public GameObject                               buildingParticle; // building placed particle
    public GameObject                               workerDigDownParticle;
    public GameObject                               workerDigUpParticle;
    public GameObject                               buildingDigHole;
    public HiveObject                              currentBuilding;
    public UnitGroup                                workerGroup;
    public static bool                              placementModeActive;
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one returned.
    /// </summary>
    public static BuildingPlacement Instance { get; set; }
    public int                                      groundLayer;

    public Vector3                                      lastMousePos;
    public Vector3                                      mousePos;
    private bool                                        objectSelected;
    private bool                                        placementDone;
    private bool                                        rotated;
    /// <summary>
    /// Quarter turns of the preview, kept in 0..3 and handed to the grid on each fit check.
    /// </summary>
    public int                                          rotation = 0;
    /// <summary>
    /// Time.time before which a click cannot place; SetCurrentObject sets it half a second ahead.
    /// </summary>
    private float       timeBeforeBuildingCanBePlaced;
    private AdvisorAudio Advisor;

    public BuildingPlacement() { }

    public BuildingPlacement(HiveObject b)
    {
        currentBuilding = b;
    }

    void Start()
    {
        groundLayer = LayerMask.NameToLayer("Floor");
        GameObject advisorObject = GameObject.Find("Advisor");
        if (advisorObject != null)
        {
            Advisor = advisorObject.GetComponent<AdvisorAudio>();
        }
    }
    private void Awake()
    {
        Instance = this;
    }
    void Update()
    {
        if (currentBuilding == null)
            return;

        if (Input.GetMouseButtonUp(1) || Input.GetButtonDown("Menu"))
        {
            RemoveCurrentObject();
        }

        if (!placementDone && Input.GetMouseButtonUp(0))
        {
            // A click within half a second of SetCurrentObject fails here without the advisor
            // sound; a later failing click plays it.
            if (!CheckBuildingGridOnAStar((currentBuilding as Building).buildingGrid, rotation) || timeBeforeBuildingCanBePlaced > Time.time)
            {
                if (Advisor != null && timeBeforeBuildingCanBePlaced < Time.time)
                {
                    Advisor.PlayUnableToBuild();
                }
                Debug.Log("Cannot");
                return;
            }

            Building building = (currentBuilding as Building);

            building.buildingHighlightRed.gameObject.SetActive(false);
            building.buildingHighlightGreen.gameObject.SetActive(false);
            building.buildingBody.gameObject.SetActive(false);

            // placementDone keeps this branch from running again until the next SetCurrentObject.
            SetBuildingGridOnAStarToNonWalkable(building, rotation);
            placementDone = true;
            UnitSelection.Buildings.Add(currentBuilding);
            (currentBuilding as Building).workerGroup = workerGroup;
            (currentBuilding as Building).Initialize();

            currentBuilding = null;
            objectSelected = false;
            placementModeActive = false;
        }

        if (!placementDone && objectSelected)
        {
            // rotated latches while the rotate control is held, so one press turns the preview
            // once.
            if (Controls.rotateBuilding && !rotated)
            {
                currentBuilding.transform.eulerAngles += new Vector3(0, 90, 0);
                rotation++;
                if(rotation == 4)
                {
                    rotation = 0;
                }
                rotated = true;
            }else if(!Controls.rotateBuilding)
            {
                rotated = false;
            }

            mousePos = Input.mousePosition;

            // With the mouse still, raycast and highlight are skipped, so a rotation shows its
            // colour only after the next move.
            if (lastMousePos == mousePos)
            {
                return;
            }
            // Hits only the Floor layer within 300 units.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(mousePos), out RaycastHit hit, 300.0f, 1<< groundLayer))
            {
                currentBuilding.transform.position = hit.point;
                Building building = currentBuilding as Building;
                if (!CheckBuildingGridOnAStar(building.buildingGrid, rotation))
                {
                    building.buildingHighlightRed.gameObject.SetActive(true);
                    building.buildingHighlightGreen.gameObject.SetActive(false);
                }
                else
                {
                    building.buildingHighlightRed.gameObject.SetActive(false);
                    building.buildingHighlightGreen.gameObject.SetActive(true);
                }
            }
            lastMousePos = mousePos;
        }
    }

    /// <summary>
    /// Saves the old walkable and walkableImportant of each node under a non-zero cell into
    /// building.oldNodes keyed by node index. WALKABLEIMPORTANT sets walkableImportant, NONWALKABLE
    /// clears walkable, other non-zero types are only saved. It stops at the first index outside
    /// Nodes, keeping nodes already changed.
    /// </summary>
    public static void SetBuildingGridOnAStarToNonWalkable(Building building, int rotation)
    {
        BuildingGrid buildingGrid = building.buildingGrid;
        buildingGrid.rotation = rotation;
        buildingGrid.RotateGrid();
        Vector3 orig = buildingGrid.GetFirstRotationPositionInOriginal();
        Vector3 tempGridSize = buildingGrid.tempGridSize;
        int index = AStarMapGenerator.GetNodeByVector(orig);
        int initialIndex = index;
        AStarNode node=null;
        if(index == -1)
        {
            return;
        }
        for (int i = 0; i < buildingGrid.tempwalkable.Count; i++)
        {
            int row = i / (int)tempGridSize.x;
            int column = i - row * (int)tempGridSize.x;
            // With initialIndex 5050, publicSize.x 100 and a rotated width of 2, cell 3 (row 1,
            // column 1) lands on node 5151.
            index = initialIndex+ column+ row* AStarMapGenerator.publicSize.x;
            if (index < 0 || index >= AStarMapGenerator.Nodes.Length)
            {
                return;
            }
            if (((int)buildingGrid.tempwalkable[i]) != 0)
            {
                node = AStarMapGenerator.Nodes[index];

                AStarNode oldNode = new AStarNode();
                oldNode.walkable = node.walkable;
                oldNode.walkableImportant = node.walkableImportant;
                building.oldNodes.Add(index, oldNode);
                if (buildingGrid.tempwalkable[i] == BuildingGridTypes.WALKABLEIMPORTANT)
                {
                    node.walkableImportant = true;
                }
                else if (buildingGrid.tempwalkable[i] == BuildingGridTypes.NONWALKABLE)
                {
                    node.walkable = false;
                }
            }
        }
    }

    /// <summary>
    /// Walks the same nodes without changing them. Fails if any cell falls off the node array, a
    /// non-zero cell covers an unwalkable node, or a NONWALKABLE cell covers a walkableImportant
    /// node; cells of value 0 are ignored. Leaves rotation, tempwalkable and tempGridSize set on
    /// the grid.
    /// </summary>
    public static bool CheckBuildingGridOnAStar(BuildingGrid buildingGrid, int rotation)
    {
        buildingGrid.rotation = rotation;
        buildingGrid.RotateGrid();
        Vector3 orig = buildingGrid.GetFirstRotationPositionInOriginal();
        Vector3 tempGridSize = buildingGrid.tempGridSize;
        int index = AStarMapGenerator.GetNodeByVector(orig);
        int initialIndex = index;
        AStarNode node=null;
        if (index == -1)
        {
            return false;
        }

        for (int i = 0; i < buildingGrid.tempwalkable.Count; i++)
        {
            int row = i / (int)tempGridSize.x;
            int column = i - row * (int)tempGridSize.x;
            index = initialIndex + column + row * AStarMapGenerator.publicSize.x;
            if (index < 0 || index >= AStarMapGenerator.Nodes.Length)
            {
                return false;
            }
            if (((int)buildingGrid.tempwalkable[i]) != 0)
            {
                node = AStarMapGenerator.Nodes[index];

                // && binds before ||, so a WALKABLEIMPORTANT cell may cover a walkableImportant
                // node.
                if (((node.walkable) == false) || node.walkableImportant && buildingGrid.tempwalkable[i] == BuildingGridTypes.NONWALKABLE)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Like BuildingGrid.GetPosition but around orig with an explicit angle in radians and cell
    /// Size; y stays at orig.y, and row and column of index come back too.
    /// </summary>
    public Vector3 BuildingGridPosition(int index, float angle, Vector3 Size, ref BuildingGrid buildingGrid, Vector3 orig, out int row, out int column)
    {
        row = index / (int)buildingGrid.GridSize.x;
        column = index - row * (int)buildingGrid.GridSize.x;
        Vector3 p = new Vector3(column * Size.z, 0, row * Size.x);
        Vector3 half = Size / 2;

        if (buildingGrid.AutoCenter)
        {
            p -= new Vector3(buildingGrid.GridSize.x * half.x - half.x, 0, buildingGrid.GridSize.y * half.z - half.z);
        }
        else
        {
            p += buildingGrid.OffSet;
        }

        float zPos = p.z * Mathf.Cos(angle) - p.x * Mathf.Sin(angle);
        float xPos = p.z * Mathf.Sin(angle) + p.x * Mathf.Cos(angle);
        return orig + new Vector3(xPos, 0, zPos);
    }

    /// <summary>
    /// Steps a node index from the previous cell to the next for rotation; other rotations leave it
    /// unchanged. On a row change with checkRow it jumps back to the footprint's start line. With
    /// GridSize.x 3, publicSize.x 100 and start 1000: rotation 0 visits 1000, 1001, 1002, then
    /// 1100; rotation 1 visits 1000, 900, 800, then 700 + 300 + 1 = 1001.
    /// </summary>
    public int SetCorrectIndex(int rotation, int index, Vector2 GridSize, int row, int lastRow, bool checkRow)
    {
        if (rotation == 0)
        {
            index++;
            if (checkRow)
            {
                index = lastRow != row ? index - (int)GridSize.x * (row - lastRow) + AStarMapGenerator.publicSize.x * (row - lastRow) : index;
            }
        }
        else if (rotation == 1)
        {
            index -= AStarMapGenerator.publicSize.x;
            if (checkRow)
            {
                index = lastRow != row ? index + AStarMapGenerator.publicSize.x * (int)GridSize.x + (row - lastRow) : index;
            }
        }
        else if (rotation == 2)
        {
            index--;
            if (checkRow)
            {
                index = lastRow != row ? index + (int)GridSize.x * (row - lastRow) - AStarMapGenerator.publicSize.x * (row - lastRow) : index;
            }
        }
        else if (rotation == 3)
        {
            index += AStarMapGenerator.publicSize.x;
            if (checkRow)
            {
                index = lastRow != row ? index - AStarMapGenerator.publicSize.x * (int)GridSize.x - (row - lastRow) : index;
            }
        }
        return index;
    }

    public void RemoveCurrentObject()
    {
        placementDone = true; //ei anna valita objektia
        placementModeActive = false;
        if (currentBuilding != null)
        {
            // Only a preview still awaiting placement reaches here, so no map nodes were changed
            // for it.
            Destroy(currentBuilding.gameObject);
        }

        currentBuilding = null;
        objectSelected = false;

    }

    public void SetCurrentObject(HiveObject x)
    {
        Building building=(x as Building);
        // x is cast to Building and used without a null check, so it must be one.
        building.buildingBody.gameObject.SetActive(false);
        currentBuilding = x;
        building.createdByScript = true;
        placementDone = false;
        objectSelected = true;
        rotation = 0;
        rotated = false;
        placementModeActive = true;
        timeBeforeBuildingCanBePlaced = Time.time + .5f;
    }
}

/*
 * Interactive test bench for the A* grid. Left-dragging either paints nodes walkable or blocked,
 * or drags the green start and red end markers. The OnGUI buttons run AStarPathfinding between the
 * markers with plain A* or jump point search. It reads and changes the shared
 * AStarMapGenerator.Nodes array directly, using node.test as a debug color. Start must run after
 * that array exists, because nodesSet is sized from it.
 */
using UnityEngine;

public class JPSTest : MonoBehaviour
{
    /// <summary>
    /// The paint value for the current drag, taken from the first node painted.
    /// </summary>
    private bool walkable;
    private bool draggingStartNode = false;
    private bool draggingEndNode = false;
    /// <summary>
    /// Start and end default to nodes 0 and 1, so the grid needs at least two nodes.
    /// </summary>
    private int startNodeIndex;
    private int endNodeIndex = 1;

    private AStarPathfinding astar;

    /// <summary>
    /// Marks each node painted during the current drag, so passing over it again does not flip it
    /// back.
    /// </summary>
    private int[] nodesSet = new int[0];

    /// <summary>
    /// True until the first node of a drag is painted; that node's inverted walkability becomes the
    /// paint value for the rest of the drag.
    /// </summary>
    private bool check = true;

    // Use this for initialization
    private void Start()
    {
        nodesSet = new int[AStarMapGenerator.Nodes.Length];

        astar = gameObject.AddComponent<AStarPathfinding>();
    }

    // Update is called once per frame
    private void Update()
    {
        AStarNode endNode = AStarMapGenerator.Nodes[endNodeIndex];
        AStarNode startNode = AStarMapGenerator.Nodes[startNodeIndex];

        // Marker colors are set again every frame, so they reappear after painting or Clear
        // Colors.
        endNode.test = Color.red;
        startNode.test = Color.green;

        // A new press ends any marker drag and resets the painting state.
        if (Input.GetMouseButtonDown(0))
        {
            draggingEndNode = false;
            draggingStartNode = false;
            check = true;
            for (int i = 0; i < nodesSet.Length; i++)
            {
                nodesSet[i] = 0;
            }
        }
        if (Input.GetMouseButton(0))
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Only x and z take part in picking; y is zeroed on both the mouse point and each node
            // position.
            mousePos.y = 0;
            int nodeIndex = -1;

            Vector3 multiplePerNode = Vector3.zero;

            // When grids are shown apart, each node is offset by ShowGridsApartBy per column and
            // per row, so picking adds the same offset.
            if (AStarMapGenerator.Instance.ShowGridsApart)
            {
                multiplePerNode.x += AStarMapGenerator.Instance.ShowGridsApartBy;
                multiplePerNode.z += AStarMapGenerator.Instance.ShowGridsApartBy;
            }

            for (int i = 0; i < AStarMapGenerator.Nodes.Length; i++)
            {
                AStarNode node = AStarMapGenerator.Nodes[i];
                Vector3 position = node.position;
                if (AStarMapGenerator.Instance.ShowGridsApart)
                {
                    // Row-major index: with publicSize.x = 10, index 23 is row 2, column 3, so it
                    // moves 3 spacings on x and 2 on z.
                    int row = node.index / AStarMapGenerator.publicSize.x;
                    int column = node.index - AStarMapGenerator.publicSize.x * row;
                    position.x += multiplePerNode.x * column;
                    position.z += multiplePerNode.z * row;
                }
                position.y = 0;
                // Squared distance is compared with half the node size: with Size.x = 2 the pick
                // radius is 1 unit, and with Size.x = 8 it is 2 units. The first matching node
                // wins.
                if (Vector3.SqrMagnitude(mousePos - position) <= AStarMapGenerator.Instance.Size.x / 2)
                {
                    nodeIndex = i;
                    break;
                }
            }
            // When the mouse is over no node, nothing happens this frame.
            if (nodeIndex == -1)
            {
                return;
            }
            // Painting happens only when no marker is being dragged, the node is neither marker,
            // and it has not been painted yet in this drag.
            if (!draggingEndNode && !draggingStartNode && nodeIndex != startNodeIndex && nodeIndex != endNodeIndex && nodesSet[nodeIndex] != 1)
            {
                AStarNode node = AStarMapGenerator.Nodes[nodeIndex];
                if (check)
                {
                    walkable = !node.walkable;
                }
                // Example: a drag that starts on a walkable node sets walkable to false, so every
                // node swept afterwards becomes blocked, including nodes that were already
                // blocked.
                node.walkable = walkable;
                nodesSet[nodeIndex] = 1;
                check = false;
            }
            else
            {
                // Pressing on the start node, or continuing a start drag, moves the start marker
                // unless the cursor is over the end node.
                if (!draggingEndNode)
                {
                    if (nodeIndex == startNodeIndex || draggingStartNode)
                    {
                        if (nodeIndex != endNodeIndex)
                        {
                            draggingStartNode = true;
                            AStarNode oldNode = AStarMapGenerator.Nodes[startNodeIndex];
                            AStarNode newNode = AStarMapGenerator.Nodes[nodeIndex];
                            oldNode.test = Color.white;
                            newNode.test = Color.green;
                            // The node under a moved marker is forced walkable so a path can start
                            // or end there.
                            newNode.walkable = true;
                            startNodeIndex = nodeIndex;
                            return;
                        }
                    }
                }
                // The end marker follows the same rules, but only when the start marker is not
                // being dragged.
                if (!draggingStartNode)
                {
                    if (nodeIndex == endNodeIndex || draggingEndNode)
                    {
                        if (nodeIndex != startNodeIndex)
                        {
                            draggingEndNode = true;
                            AStarNode oldNode = AStarMapGenerator.Nodes[endNodeIndex];
                            AStarNode newNode = AStarMapGenerator.Nodes[nodeIndex];
                            oldNode.test = Color.white;
                            newNode.test = Color.red;
                            newNode.walkable = true;
                            endNodeIndex = nodeIndex;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each handled button returns early, so at most one action runs per OnGUI pass.
    /// </summary>
    public void OnGUI()
    {
        if (GUILayout.Button("AStar Pathfinding"))
        {
			// The shared generator flag chooses the search mode before the path request, so it
			// also affects any other user of AStarMapGenerator.
			AStarMapGenerator.Instance.UseJumpPointSearch = false;
            astar.SetPath(AStarMapGenerator.Nodes[startNodeIndex].position, AStarMapGenerator.Nodes[endNodeIndex].position, false);
            return;
        }
        if (GUILayout.Button("Jump Point Search Pathfinding"))
        {
			AStarMapGenerator.Instance.UseJumpPointSearch = true;
            astar.SetPath(AStarMapGenerator.Nodes[startNodeIndex].position, AStarMapGenerator.Nodes[endNodeIndex].position, false);
            return;
        }

        if (GUILayout.Button("Clear Colors"))
        {
            foreach (AStarNode node in AStarMapGenerator.Nodes)
            {
                // Clears debug colors and walked flags on every node, including the markers;
                // Update paints start and end again on the next frame.
                node.test = Color.white;
                node.walked = false;
            }
            return;
        }
        if (GUILayout.Button("Clear Walls"))
        {
            foreach (AStarNode node in AStarMapGenerator.Nodes)
            {
                // Makes every node walkable but leaves the colors unchanged.
                node.walkable = true;
            }
        }
    }
}

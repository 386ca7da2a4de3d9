/*
 * Assigns grid nodes in AStarMapGenerator's static Nodes array to this room, spreads a heat value
 * through them, and draws editor gizmos for rooms and waypoints. SetNodesToThisRoom claims unowned
 * walkable nodes reachable from the node under the transform. CalculateHeatForThisRoom spreads
 * step costs outward from an origin offset by angle and locationRange, bounded by range around the
 * transform. Both write straight into the shared nodes, and heat is not reset first, so values
 * from earlier calls carry over.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AStarRoom : MonoBehaviour
{
    public Color color = Color.cyan;
    [SerializeField]
    public List<AStarWaypoint> waypoints = new List<AStarWaypoint>();

    public int[] rooms;
    /// <summary>
    /// Id written into each claimed node's room field; in SetNodesToThisRoom a room of 0 or less
    /// counts as unowned.
    /// </summary>
    public int room;
    public AStarMapGenerator map;

    /// <summary>
    /// Radius around the transform, not around the heat origin, that bounds the heat spread; it is
    /// compared squared against each node's landPosition.
    /// </summary>
    public float range = 10;
    public bool useHeat;
    [HideInInspector]
    public int maxHeat;
    /// <summary>
    /// Direction of the heat origin in degrees: sine feeds x and cosine feeds z, so 0 points along
    /// +z and 90 along +x.
    /// </summary>
    public float angle;
    public float locationRange;

    private void Start()
    {

    }

    private byte one = 1;
    public void SetNodesToThisRoom()
    {
        // A node is flagged when it is pushed, so it is pushed at most once.
        byte[] visited = new byte[AStarMapGenerator.Nodes.Length];
        List<AStarNode> queue = new List<AStarNode>();
        int nodeIndex = AStarMapGenerator.GetNodeByVector(transform.position);
        queue.Add(AStarMapGenerator.Nodes[nodeIndex]);
        visited[nodeIndex] = one;
        while (queue.Count != 0)
        {
            // Taking the last element makes the list a stack, so the fill runs depth-first; the
            // order does not change which nodes get claimed.
            int i = queue.Count - 1;
            AStarNode node = queue[i];

            // The start node is pushed unconditionally, so it is claimed only if it is walkable
            // and unowned; nodes with a negative room are passed through but left unchanged.
            if (node.walkable && node.room == 0)
            {
                node.test = color;
                node.room = (short)room;
            }

            queue.RemoveAt(i);
            for (int a = 0; a < node.neighbors.Length; a++)
            {
                if (node.neighbors[a] != -1)
                {
                    AStarNode newNode = AStarMapGenerator.Nodes[node.neighbors[a]];
                    if (newNode.walkable)
                    {
                        if (visited[newNode.index] != one)
                        {
                            // Nodes already owned (room above 0) stop the fill, so neighbouring
                            // rooms bound each other.
                            if (newNode.room <= 0)
                            {
                                visited[newNode.index] = one;
                                queue.Add(newNode);
                            }
                        }
                    }
                }
            }
        }
    }
    public void CalculateHeatForThisRoom()
    {
        List<AStarNode> queue = new List<AStarNode>();
        float x = 0;
        float z = 0;
        angle = angle.CorrectRotation();
        x = locationRange * Mathf.Sin(angle * Mathf.Deg2Rad);
        z = locationRange * Mathf.Cos(angle * Mathf.Deg2Rad);
        // For example, locationRange 4 and angle 90 put the origin at the transform plus (4, 0,
        // 0).
        int middleNode = AStarMapGenerator.GetNodeByVector(new Vector3(x, 0, z) + transform.position);
        AStarNode node = AStarMapGenerator.Nodes[middleNode];
        queue.Add(node);
        int y = 0;
        int currentX = 0;
        float rng = range * range;
        maxHeat = 0;
        while (queue.Count > 0)
        {
            // Reading index 0 makes the list a FIFO queue, so the spread is breadth-first; a node
            // can be queued again when its heat is lowered.
            AStarNode current = queue[0];
            // Splits the flat index into grid coordinates: index 23 with publicSize.x 10 gives y 2
            // and x 3.
            y = current.index / AStarMapGenerator.publicSize.x;
            currentX = current.index - y * AStarMapGenerator.publicSize.x;
            queue.RemoveAt(0);
            int heat = current.heat;
            current.room = (short)room;

            for (int i = 0; i < 8; i++)
            {
                if (current.neighbors[i] == -1)
                    continue;
                AStarNode newNodeNeighbor = AStarMapGenerator.Nodes[current.neighbors[i]];
                // The origin node is never re-entered, so its own heat is never rewritten here.
                if (newNodeNeighbor != null && newNodeNeighbor.walkable && newNodeNeighbor.index != node.index && (Vector3.SqrMagnitude(newNodeNeighbor.landPosition - transform.position) <= rng))
                {
                    int y1 = newNodeNeighbor.index / AStarMapGenerator.publicSize.x;
                    int neighborX = newNodeNeighbor.index - (y1 * AStarMapGenerator.publicSize.x);
                    int neighborHeat = newNodeNeighbor.heat;
                    int dX = Mathf.Abs(neighborX - currentX);
                    int dY = Mathf.Abs(y1 - y);
                    // Step cost is the grid Manhattan distance, 1 for a side neighbour and 2 for a
                    // diagonal; heat 3 plus a diagonal step gives 5.
                    int cost = heat + (dX + dY);
                    // A positive heat counts as already set and caps the cost: neighbour heat 4
                    // against cost 5 leaves cost 4, neither branch below fires, and the neighbour
                    // is not requeued.
                    if (neighborHeat > 0)
                        cost = neighborHeat < cost ? neighborHeat : cost;
                    if (neighborHeat > cost && neighborHeat != 0)
                    {
                        newNodeNeighbor.heat = cost;
                        queue.Add(newNodeNeighbor);
                        if (newNodeNeighbor.heat > maxHeat)
                            maxHeat = newNodeNeighbor.heat;
                    }
                    else if (newNodeNeighbor.heat <= 0)
                    {

                        queue.Add(newNodeNeighbor);
                        newNodeNeighbor.heat = cost;
                        if (newNodeNeighbor.heat > maxHeat)
                            maxHeat = newNodeNeighbor.heat;
                    }
                }
            }
        }
    }
    public void Remove()
    {
        // The i--, i++ pair leaves i at 0, so each pass removes the first waypoint from the map's
        // list and from this list until this list is empty.
        for (int i = 0; i < waypoints.Count; i--, i++)
        {
            map.Waypoints.Remove(waypoints[i]);
            waypoints.RemoveAt(i);
        }
    }
    public void RemoveWaypoint(int index)
    {
        // Destroys the GameObject at once but removes it only from this room's list, not from
        // map.Waypoints.
        DestroyImmediate(waypoints[index].gameObject);
        waypoints.RemoveAt(index);
    }
    public void OnDrawGizmos()
    {
        if (!useHeat)
            return;
        Gizmos.color = color;
        Gizmos.DrawWireSphere(transform.position, range);
        float x = 0;
        float z = 0;
        angle = angle.CorrectRotation();
        x = locationRange * Mathf.Sin(angle * Mathf.Deg2Rad);
        z = locationRange * Mathf.Cos(angle * Mathf.Deg2Rad);
        Gizmos.DrawWireSphere(new Vector3(x, 0, z) + transform.position, 5);
    }
}

[System.Serializable]
public class AStarWaypoint : MonoBehaviour
{
    public float range = 1;
    public AStarRoom room;
    public bool renderWireframeSphere = true;
    public AStarWaypoint closestWaypoint;
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        if (renderWireframeSphere)
        {
            Gizmos.DrawWireSphere(transform.position, range);
        }
        else
        {
            Gizmos.DrawSphere(transform.position, range);
        }
    }
}

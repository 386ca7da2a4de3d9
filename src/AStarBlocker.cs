/*
 * Flood-fills from the node under this object's position and marks it and the connected walkable
 * nodes non-walkable. It follows neighbor links and stops at nodes that are already blocked or
 * have a room value above zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class AStarBlocker : MonoBehaviour
{
	byte one = 1;
	void Start ()
	{
		
	}
	
	public void SetNodesToNonWalkable()
    {
		// Holds one byte per node to record which nodes were queued, so each node enters the list
		// at most once.
		byte[] checkedNodes = new byte[AStarMapGenerator.Nodes.Length];
		List<AStarNode> nodesToCheck = new List<AStarNode>();
		int nodeByVector = AStarMapGenerator.GetNodeByVector(transform.position);
		nodesToCheck.Add(AStarMapGenerator.Nodes[nodeByVector]);
		checkedNodes[nodeByVector] = one;
		while(nodesToCheck.Count != 0)
        {
			// Takes from the end of the list, so the fill runs depth-first; the order does not
			// change which nodes end up blocked.
			int checkNode = nodesToCheck.Count - 1;
			AStarNode node = nodesToCheck[checkNode];
			node.walkable = false;
			nodesToCheck.RemoveAt(checkNode);
			for (int i = 0; i < node.neighbors.Length; i++)
			{
				if (node.neighbors[i] != -1)
				{
					AStarNode neighbor = AStarMapGenerator.Nodes[node.neighbors[i]];
					if (neighbor.walkable && checkedNodes[neighbor.index] != one && neighbor.room <= 0)
					{
						checkedNodes[neighbor.index] = one;
						nodesToCheck.Add(neighbor);
					}
				}
			}
        }
    }
}

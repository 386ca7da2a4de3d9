/*
 * Holds search bookkeeping types that tie a grid node to its cost entries and record an
 * index-and-range search result.
 */
using UnityEngine;

public class AStarNodeWithCost
{
	/// <summary>
	/// AStarNodeWithCost and AStarNodeCost reference each other, linking a node's cost record with
	/// its summed costs.
	/// </summary>
	public AStarNodeCost cost;
	public bool addedToList = false;
	public AStarNode node;
	public float costs;
	public int index;
	

}

public class AStarNode9001
{
	public AStarNodeWithCost cost;
	public AStarNode node;
}

public class AStarNodeCost
{
	public AStarNodeWithCost node;
	public float cost;
	
}


public class AStarNodeCostIndexes
{
	public AStarNodeCost nodeCost;
	public int nodeIndex = -1;
}

public class AStarNodeSearchResult
{
	public int index = -1;
	/// <summary>
	/// Starts at int.MaxValue, so any real range compares smaller.
	/// </summary>
	public int range = int.MaxValue;
}

/*
 * Provides IComparer orderings for the search types, used wherever these objects are sorted. Most
 * compare ascending by node index; AStarNodeCostCompareClass compares ascending by cost.
 * AStarNodeWithCompareClass2 puts the higher cost first and breaks ties by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AStarNodeCompareClass : IComparer<AStarNode>
{
	/// <summary>
	/// x is set from the left argument of each call.
	/// </summary>
	int x = -1;
	public int Compare(AStarNode thisAStarNode, AStarNode thatAStarNode)
	{
		x = thisAStarNode.index;
		int other = thatAStarNode.index;
		if (x == other)
		{
			return 0;
		}
		return x < other ? -1 : 1;
	}
}
public class AStarNodeWithCompareClass : IComparer<AStarNodeWithCost>
{
	int x = -1;
	public int Compare(AStarNodeWithCost thisAStarNode, AStarNodeWithCost thatAStarNode)
	{
		x = thisAStarNode.node.index;
		int other = thatAStarNode.node.index;
		if (x == other)
		{
			return 0;
		}
		return x < other ? -1 : 1;
	}
}
public class AStarNodeWithCompareClass2 : IComparer<AStarNodeWithCost>
{
	public int Compare(AStarNodeWithCost thisAStarNodeCost, AStarNodeWithCost thatAStarNodeCost)
	{
		float costThis = thisAStarNodeCost.costs;
		float costThat = thatAStarNodeCost.costs;
		// Equal costs fall back to ascending node index, so two entries for different nodes never
		// compare as equal.
		if (costThis == costThat)
		{
			return thisAStarNodeCost.node.index.CompareTo(thatAStarNodeCost.node.index);
		}
		// Gives the reverse of a normal ascending order: cost 5 sorts before cost 3.
		return costThis < costThat ? 1 : -1;
	}
}
public class AStarNode9001CompareClass : IComparer<AStarNode9001>
{
	public int Compare(AStarNode9001 thisAStarNode, AStarNode9001 thatAStarNode)
	{
		int costThis = thisAStarNode.node.index;
		int costThat = thatAStarNode.node.index;
		if (costThis == costThat)
		{
			return 0;
		}
		return costThis < costThat ? -1 : 1;
	}
}
public class AStarNodeCostCompareClass : IComparer<AStarNodeCost>
{
	public int Compare(AStarNodeCost thisAStarNodeCost, AStarNodeCost thatAStarNodeCost)
	{
		float costThis = thisAStarNodeCost.cost;
		float costThat = thatAStarNodeCost.cost;
		// Entries with equal cost compare as 0, so a sorted set using this comparer would treat
		// them as duplicates.
		if (costThis == costThat)
		{
			return 0;
		}
		return costThis < costThat ? -1 : 1;
	}
}
/// <summary>
/// Orders by nodeIndex against the index set in x from the left argument.
/// </summary>
public class AStarNodeCostIndexesCompareClass : IComparer<AStarNodeCostIndexes>
{
	int x = -1;
	public int Compare(AStarNodeCostIndexes thisAStarNodeCostIndexes, AStarNodeCostIndexes thatAStarNodeCostIndexes)
	{
		x = thisAStarNodeCostIndexes.nodeIndex;
		int other = thatAStarNodeCostIndexes.nodeIndex;
		if (x == other)
		{
			return 0;
		}
		return x < other ? -1 : 1;
	}
}

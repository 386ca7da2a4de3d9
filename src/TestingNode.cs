/*
 * Holds per-node search fields and a pair of room numbers for a transition between rooms.
 */
using UnityEngine;

public class TestingNode
{
	/// <summary>
	/// Costs start at positive infinity and the index fields at -1.
	/// </summary>
	public float endCost = float.PositiveInfinity;
	public int index = -1;
	public int whereIs = -1;
	public int pathTo = -1;
	public float cost = float.PositiveInfinity;
	public bool check = false;
}

public class WaypointTransition
{
	public int fromRoom;
	public int toRoom;
}

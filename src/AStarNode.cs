/*
 * Stores one grid node's position, walkability flags, room number and up to eight neighbor indices
 * into AStarMapGenerator.Nodes. It resolves those neighbors by index.
 */
using UnityEngine;

public class AStarNode {
    public Vector3 landPosition = Vector3.zero;
    public Vector3 position = Vector3.zero;
    public float size;
	public bool walkable = true;
	public bool walkableImportant = false;
	public bool walked = false;
	public bool customColor = false;
	public bool drawing = false;
    public Color test = Color.white;
    public short room = 0;
    /// <summary>
    /// Each entry is an index into AStarMapGenerator.Nodes; -1 or any out-of-range value means
    /// there is no neighbor in that slot.
    /// </summary>
    public int[] neighbors = new int[8];
    public int heat = 0;
	public int index = -1;
	public AStarNodeCost cost = new AStarNodeCost();

	/// <summary>
	/// Equality and hashing both use index alone, so two node objects with the same index count as
	/// the same node in hash sets and dictionaries.
	/// </summary>
	public override int GetHashCode()
	{
		return index;
	}
	public override bool Equals(object obj)
	{
		return index == (obj as AStarNode).index;
	}
	/// <summary>
	/// Returns false when the slot holds no valid index, so a missing neighbor is treated like a
	/// blocked one.
	/// </summary>
	public bool GetNeighborWalkable(int neighbor)
	{
		int index = neighbors[neighbor];
		if(index < 0 || index >= AStarMapGenerator.Nodes.Length)
		{
			return false;
		}
		return AStarMapGenerator.Nodes[index].walkable;
	}
	public AStarNode GetNeighbor(int neighbor)
	{
		int index = neighbors[neighbor];
		if (index < 0 || index >= AStarMapGenerator.Nodes.Length)
		{
			return null;
		}
		return AStarMapGenerator.Nodes[index];
	}
}

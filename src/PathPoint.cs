/*
 * Pairs a world position with the grid node it belongs to.
 */
using UnityEngine;

public class PathPoint
{
	public Vector3 position;
	public AStarNode node;

	/// <summary>
	/// Copies the position and the reference to the other point's node, so both points share the
	/// same node object.
	/// </summary>
	public void Clone(PathPoint other)
    {
		position = other.position;
		node = other.node;
    }
}

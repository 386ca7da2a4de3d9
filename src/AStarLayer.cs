/*
 * Plain data for one layer: a size, a row, child layers, the indices of its nodes, a position, a
 * bottom-left corner and a display color.
 */
using System.Collections.Generic;
using UnityEngine;

public class AStarLayer
{
	public int leftDownCornerCube;
	public float size = 0;
	public int row = 0;
	public List<AStarLayer> layers = new List<AStarLayer>();

	public List<int> nodes = new List<int>();
	public Vector3 position = Vector3.zero;
	/// <summary>
	/// Starts at positive infinity on both axes, so any real corner coordinate is smaller.
	/// </summary>
	public Vector2 leftDownCorner = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
	public Color color = new Color(1, 1, 1, 1);

}

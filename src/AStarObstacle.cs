/*
 * Marks a block of map nodes around the object as walkable or blocked. Start walks from the node
 * under the object up to height steps each way along neighbor slots 0 and 4 to form a column. It
 * then spreads that column up to width steps sideways along slots 6 and 2, keeps the nodes that
 * exist and are walkable at that moment, and applies the walkable setting. ToggleWalkable writes
 * walkableToggle into each kept node and flips it, so each later call reverses the one before.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AStarObstacle : MonoBehaviour {
	public int height;
	public int width;
	public bool wireframe = true;
	public float offset;
	[NonSerialized]
	public bool preventRoom = false;

	public List<int> nodes = new List<int>();
	public bool walkable = true;
	public bool walkableToggle = true;

	public void Start(){
		if(AStarMapGenerator.Nodes == null || AStarMapGenerator.Nodes.Length == 0){
			Debug.LogError("No AStar map!");
			return;
		}

		nodes.Clear();

		//Down
		int start = AStarMapGenerator.GetNodeByVector(transform.position);
		AStarNode next = null;
		List<int> down = new List<int>();
		down.Add(start);
		// Each list holds the start plus up to height nodes, so with height 2 the joined column is
		// at most 5 nodes once up's copy of start is dropped.
		while(down.Count <= height){
			next = AStarMapGenerator.Nodes[down[down.Count - 1]];

			if(next.neighbors[0] == -1)
				break;

			down.Add(next.neighbors[0]);
		}

		List<int> up = new List<int>();
		up.Add(start);
		while(up.Count <= height){
			next = AStarMapGenerator.Nodes[up[up.Count - 1]];
			
			if(next.neighbors[4] == -1)
				break;

			up.Add(next.neighbors[4]);
		}

		up.RemoveAt(0);

		//Left
		List<int> lefts = new List<int>();
		List<int> left1 = new List<int>();

		List<int> columns = new List<int>(down);
		columns.AddRange(up);

		// Each pass moves every node of the previous column one slot sideways; nodes at the map
		// edge drop out, so later columns can be shorter.
		for(int w = 1; w <= width; w++){
			for(int c = 0; c < columns.Count; c++){
				next = AStarMapGenerator.Nodes[columns[c]];

				if(next.neighbors[6] != -1){
					lefts.Add(next.neighbors[6]);
					left1.Add(next.neighbors[6]);
				}
			}

			columns.Clear();
			columns.AddRange(left1);
			left1.Clear();
		}

		//Right
		List<int> rights = new List<int>();
		List<int> right1 = new List<int>();
		
		columns = new List<int>(down);
		columns.AddRange(up);
		
		for(int w = 1; w <= width; w++){
			for(int c = 0; c < columns.Count; c++){
				next = AStarMapGenerator.Nodes[columns[c]];
				
				if(next.neighbors[2] != -1){
					rights.Add(next.neighbors[2]);
					right1.Add(next.neighbors[2]);
				}
			}
			
			columns.Clear();
			columns.AddRange(right1);
			right1.Clear();
		}

		nodes.AddRange(down);
		nodes.AddRange(up);
		nodes.AddRange(lefts);
		nodes.AddRange(rights);

		//Remove nodes that are missing or not walkable
		for(int i = 0; i < nodes.Count; i++){
			AStarNode node = AStarMapGenerator.Nodes[nodes[i]];

			if(node == null || !node.walkable){
				// The index steps back after RemoveAt so the element that slid into slot i is
				// checked too.
				nodes.RemoveAt(i);
				i--;
			}
		}

		// Seeding the toggle with walkable makes the next call apply it; afterwards the toggle
		// holds the opposite value.
		walkableToggle = walkable;
		ToggleWalkable();
	}

	public void ToggleWalkable(){
		AStarNode node = null;
		for(int i = 0; i < nodes.Count; i++){
			node = AStarMapGenerator.Nodes[nodes[i]];

			node.walkable = walkableToggle;

			if(preventRoom){
				node.room = 0;
				node.test = Color.white;
			}
		}

		walkableToggle = !walkableToggle;
	}
	
	
	public void OnDrawGizmos(){

		Vector3 size = Vector3.one;

		if(AStarMapGenerator.Instance != null){
			size = AStarMapGenerator.Instance.Size;
		}

		// With width 1, height 2 and cell size 1, x becomes 3 and then 6, and z becomes 5 and then
		// 10.
		size.x *= width * 2 + 1;
		size.z *= height * 2 + 1;

		size.x *= 2;
		size.z *= 2;

		Vector3 position = transform.position;
		position.y += offset;

		if(wireframe){
			Gizmos.DrawWireCube(position, size);
		}
		else{
			Gizmos.DrawCube(position, size);
		}
	}
}

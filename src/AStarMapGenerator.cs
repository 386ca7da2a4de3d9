/*
 * Builds a grid of path-finding cells on this object's transform and fills static state (Nodes,
 * Layers, publicSize, half, leftDownCorner, Instance) that the static lookups GetNodeByVector and
 * GetANeighborAvaibility read afterwards, so lookups need Initialize to have run first. Initialize
 * can drop cells onto the ground by raycast, block cells that are painted, overlapping, on a
 * border or on a steep step, tag cells with waypoint rooms, and nest cells into coarse layers.
 * Gizmos draw the result, and editor clicks paint or erase blocked cells through a
 * DrawingInformation record.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AStarMapGenerator : MonoBehaviour
{
	[SerializeField] public List<AStarWaypoint> Waypoints = new();
	[SerializeField] public List<AStarRoom> Rooms = new();
	[SerializeField] public List<AStarBlocker> Blockers = new();
	/// <summary>
	/// Each entry adds one layer level; the entry is a divisor of twice the column count, and it
	/// sets the layer size.
	/// </summary>
	[SerializeField] public List<int> PrimeFactors = new();
	/// <summary>
	/// X and Y are world extents. Dividing them by Size.x gives the column and row counts.
	/// </summary>
	[SerializeField] public float X = 100;
	[SerializeField] public float Y = 100;
	/// <summary>
	/// Size.x spaces columns and Size.z spaces rows. Size.y is both the allowed step height and the
	/// lift above the raycast hit.
	/// </summary>
	[SerializeField] public Vector3 Size = Vector3.one;
	[SerializeField] public int BreakMapToLayers = 1;
	/// <summary>
	/// Layer indices that are OR'd into the mask used by the downward raycast.
	/// </summary>
	[SerializeField] public List<int> raycastLayers = new();
	/// <summary>
	/// These layers are inverted into the mask that CheckSphere uses, so colliders on them never
	/// block a cell.
	/// </summary>
	[SerializeField] public List<int> ignoreCollisionLayers = new();
	[SerializeField] public bool raycastToLand;
	[SerializeField] public bool raycastedToLand;
	[HideInInspector] public bool DijkstraAlgorithm = false;
	[HideInInspector] public bool SquaredMagnitudes = false;
	[HideInInspector] public bool ScanForUnreachableAreas = false;
	[HideInInspector] public bool UseHeatMap = false;
	[HideInInspector] public bool UseJumpPointSearch = false;
	[HideInInspector] public bool Smoothing = true;
	[HideInInspector] public bool UseWaypoints = true;
	[HideInInspector] public bool UseBlockers = true;
	[HideInInspector] public bool ShowGrid = false;
	[HideInInspector] public bool ShowNonWalkableOnly = false;
	[HideInInspector] public bool ShowWalkableOnly = false;
	[HideInInspector] public bool ShowWalked = false;
	[HideInInspector] public bool ShowHeat = false;
	[HideInInspector] public bool ShowGridsApart = false;
	[HideInInspector] public Color walkableColor = Color.green;
	[HideInInspector] public Color nonWalkableColor = Color.red;
	[HideInInspector] public Color walkedColor = Color.blue;
	[HideInInspector] public Color searchedColor = Color.magenta;
	[HideInInspector] public Color smoothedPathColor = Color.yellow;
	[HideInInspector] public bool ShowLayers = true;
	[HideInInspector] public bool ShowGridLine = true;
	[HideInInspector] public bool WireFrameGrid = true;
	[HideInInspector][SerializeField] public float ShowGridsApartBy = 10;
	
	[System.NonSerialized] public Vector3 clickLocation = Vector3.zero;
	[System.NonSerialized] public DrawingInformation drawingInformation;
	[System.NonSerialized] public bool canClick;
	[System.NonSerialized] public bool clicked;
	[System.NonSerialized] public bool clickRemove = true;
	/// <summary>
	/// Marker value compared against painted-cell bytes and used as the visited flag in the flood
	/// fills.
	/// </summary>
	[System.NonSerialized] public byte one = 1;
	[HideInInspector] public int drawingSize = 1;
	protected Transform body;
	/// <summary>
	/// The statics are shared by every instance and hold the last built grid. Awake records this
	/// object as Instance and builds the grid at once.
	/// </summary>
	protected bool initialized = false;    public static AStarNode[] Nodes = new AStarNode[0];    public static List<AStarLayer> Layers = new();    public static Vector2Int publicSize = Vector2Int.zero;    public static float half = 0;    public static AStarMapGenerator Instance;    public static Vector2 leftDownCorner = new Vector2(float.PositiveInfinity,float.PositiveInfinity);    private void Awake()
	{
		Instance = this;
		body = transform;
		Initialize();
	}

	/// <summary>
	/// Rebuilds everything in a fixed order: cells and neighbours, slope and edge blocking, layer
	/// tree, node-to-layer links, rooms, blockers, then the unreachable-area scan. Each step reads
	/// flags the earlier steps set.
	/// </summary>
	public void Initialize()
	{
		Layers = new List<AStarLayer>();

		var raycastLayerMask = 0;
		
		var ignoreCollidersMask = 0;
		
		foreach (var layerIndex in raycastLayers)
		{
			// Each layer index becomes one bit, so layers 0 and 8 give 1 | 256 = 257.
			raycastLayerMask |= 1 << layerIndex;
		}

		foreach (var layerIndex in ignoreCollisionLayers)
		{
			ignoreCollidersMask |= 1 << layerIndex;
		}

		initialized = true;
		
		body = transform;

		int _y;
		int _x;
		
		// This only warns and the build goes on. The casts below truncate, so X = 100 with Size.x
		// = 3 gives 33 columns.
		if (X * Y / Size.x % 1 > 0.01f)
		{
			Debug.LogError("X * Y cannot be divided by Size.x because it returns decimals");
		}

		_y = (int) (Y / Size.x);
		_x = (int) (X / Size.x);
		
		// Reset so the corner search below starts fresh on each rebuild.
		leftDownCorner = new Vector2(float.PositiveInfinity, float.PositiveInfinity);	
		
		publicSize = new Vector2Int(_x, _y);
		
		// Half a cell, which GetNodeByVector uses to round a position to the nearest cell.
		half = Size.x / 2f;
		
		// This shift puts each position at a cell centre. y is zeroed so the grid stays at the
		// body's height.
		Vector3 correctLocation = Size / 2f;
		correctLocation.y = 0;

		string levelName = "";
		if (Application.isPlaying)
		{
			levelName = Application.loadedLevelName;
		}

		drawingInformation = DrawingInformation.GetDrawingInformation(levelName);

		canClick = false;
		if (drawingInformation != null)
		{
			// A missing or too-short painted array is replaced, which drops its marks. A longer
			// array is kept.
			if (drawingInformation.manuallyChangedNodes == null || drawingInformation.manuallyChangedNodes.Length < _y * _x)
			{
				drawingInformation.manuallyChangedNodes = new byte[_y * _x];	
			}
		}
		
		// Cells are stored row-major: index = row * _x + column, with rows along z and columns
		// along x.
		Nodes = new AStarNode[_y * _x];
		int index = 0;
		for (var row = 0; row < _y; row++)
		{
			for (var column = 0; column < _x; column++)
			{
				// index is a 1-based counter and indexReal is the 0-based slot. The neighbour
				// formulas below rely on the 1-based value.
				index++;
				var indexReal = index - 1;
				Nodes[indexReal] = new AStarNode();
				var node = Nodes[indexReal];
				node.position = body.position + new Vector3(Size.x * column, 0, Size.z * row) + correctLocation;
				// With positive Size, only row 0 column 0 passes this test, so the corner ends at
				// that cell's centre.
				if (node.position.x <= leftDownCorner.x && node.position.z <= leftDownCorner.y)
				{
					leftDownCorner.x = node.position.x;
					leftDownCorner.y = node.position.z;
				}
				node.index = indexReal;
				node.size = Size.x;
				if (raycastToLand)
				{
					// The ray points straight down from the cell centre. If nothing is hit,
					// hit.point stays at zero and landPosition becomes (0, Size.y/2, 0).
					Physics.Raycast(node.position, Vector3.down, out RaycastHit hit, 100, raycastLayerMask);
					node.landPosition = hit.point + new Vector3(0, Size.y / 2f, 0);
					raycastedToLand = true;
					if (UseWaypoints)
					{
						for (int i = 0; i < Waypoints.Count; i++)
						{
							var waypoint = Waypoints[i];
							// Room numbers are 1-based into Rooms. When several waypoints match,
							// the last one in the list wins.
							var value = CheckIfNodeHitsAWaypoint(node.landPosition, waypoint);
							
							if (value >= 0 && waypoint != null)
							{
								node.test = Rooms[value - 1].color;
								node.room = (short) value;
							}
						}
					}

					// Painted cells are blocked before the collider test, so painting overrides an
					// empty space.
					if (drawingInformation != null && drawingInformation.manuallyChangedNodes[node.index] == one)
					{
						node.walkable = false;
						node.room = 0;
						node.test = Color.white;
					}
					else if (Physics.CheckSphere(node.landPosition, Size.x / 2f, ~ignoreCollidersMask))
					{
						// The sphere has a radius of half a cell at the land position and tests
						// all layers except the ignored ones.
						node.walkable = false;
						node.room = 0;
						node.test = Color.white;
					}
				}
				else
				{
					// Without raycasting, the land position is the flat cell centre.
					node.landPosition = node.position;
				}
				// Slots run clockwise from +z: 0 up, 1 up-right, 2 right, 3 down-right, 4 down, 5
				// down-left, 6 left, 7 up-left. Even slots are straight and odd slots are
				// diagonal, and -1 means off the grid. For _x = 4 at row 1 column 1 (slot 5, index
				// 6), the slots are 9, 10, 6, 2, 1, 0, 4, 8.
				node.neighbors[0] = row < _y - 1 ? index - 1 + _x : -1;
				node.neighbors[1] = row < _y - 1 ? column < _x - 1 ? index + _x : -1 : -1;
				node.neighbors[2] = column < _x - 1 ? index : -1;
				node.neighbors[3] = row == 0 ? -1 : column < _x - 1 ? index - _x : -1;
				node.neighbors[4] = row == 0 ? -1 : index - 1 - _x;
				node.neighbors[5] = row == 0 ? -1 : column == 0 ? -1 : index - _x - 2;
				node.neighbors[6] = column == 0 ? -1 : index - 2;
				node.neighbors[7] = row < _y - 1 ? column == 0 ? -1 : index - 2 + _x : -1;
			}
		}

		if (Application.isPlaying)
		{
			// In play mode the painting record is released once applied. AddOrRemoveDrawing needs
			// the one kept outside play mode.
			drawingInformation = null;
		}

		if (raycastToLand)
		{
			// defaultSize drops z, so its magnitude is the distance allowed to a straight
			// neighbour. The full Size magnitude is allowed for a diagonal. With Size (1,1,1)
			// these are about 1.414 and 1.732.
			var defaultSize = Size - new Vector3(0, 0, Size.z);
			var defaultSizeMagnitude = defaultSize.magnitude;
			var sizeMagnitude = Size.magnitude;
			
			foreach (var node in Nodes)
			{
				var nodeCurrent = node.landPosition;
				// i stays two ahead of j, so i % 2 is 0 exactly on the even (straight) slots.
				for (int j = 0, i = 2; j < node.neighbors.Length; i++, j++)
				{
					var neighborIndex = node.neighbors[j];
					// Every border cell has at least one -1 slot, so with raycasting the outer
					// ring of cells always ends blocked.
					bool locationNullOrHeightDifferent = neighborIndex == -1;
					if (locationNullOrHeightDifferent)
					{
						node.room = 0;
						node.test = Color.white;
						node.walkable = false;
						break;
					}

					var neighborLandPosition = Nodes[neighborIndex].landPosition;
					// A neighbour more than Size.y higher or lower, or farther than its allowance,
					// blocks this cell. With Size.y = 1, a neighbour 1.5 higher blocks it.
					locationNullOrHeightDifferent = 
						Mathf.Abs(nodeCurrent.y - neighborLandPosition.y) > Size.y + 0.01f
						|| Vector3.Distance(nodeCurrent, neighborLandPosition) > (i % 2 < 0.01f ? defaultSizeMagnitude : sizeMagnitude) + 0.01f;
					if (locationNullOrHeightDifferent)
					{
						node.room = 0;
						node.test = Color.white;
						node.walkable = false;
						break;
					}
				}
			}
		}

		// Level 0 creates the top-level Layers. Level 1 hangs each new layer under the nearest top
		// layer, and deeper levels descend one nearest child per level.
		for (int i = 0; i < PrimeFactors.Count; i++)
		{
			var count = PrimeFactors[i];

			// This uses integer division. With _x = 100 and an entry of 4, layers are 50 units
			// wide, and the loops below place 200 / 50 = 4 per side when _y = 100.
			Vector3 layerSize = new Vector3(_x * 2 / count, 0, _x * 2 / count);
			var half = layerSize / 2f;
			
			// Each level gets one random colour, which changes on every rebuild.
			Color color = new Color(Random.Range(0.00f, 1.00f), Random.Range(0.00f, 1.00f), Random.Range(0.00f, 1.00f));
			
			for (int j = 0; j < (_y * 2f / layerSize.z); j++)
			{
				for (int k = 0; k < (_x * 2f / layerSize.x); k++)
				{
					// Earlier levels are raised by 10 units per remaining level. With three
					// entries, level 0 sits at +20 and level 2 at +0.
					Vector3 layer = body.position + new Vector3(layerSize.x * k, 0, layerSize.z * j) + half + new Vector3(0, (PrimeFactors.Count - 1 - i) * 10f, 0);

					AStarLayer currentLayer = null;

					switch (i)
					{
						case 0:
						{
							Layers.Add(new AStarLayer());
							currentLayer = Layers[^1];
							break;
						}
						case 1:
						{
							var distance = float.PositiveInfinity;
							int layerIndex = -1;
							// The top-level pick uses full 3D squared distance, so the level
							// height offsets count here.
							for (int l = 0; l < Layers.Count; l++)
							{
								var offset = Layers[l].position - layer;
								var newDis = offset.sqrMagnitude;

								if (newDis < distance)
								{
									layerIndex = l;
									distance = newDis;
								}
							}
							
							Layers[layerIndex].layers.Add(new AStarLayer());
							currentLayer = Layers[layerIndex].layers[^1];
							break;
						}
						default:
						{
							var distance = float.PositiveInfinity;
							int layerIndex = -1;
							for (int l = 0; l < Layers.Count; l++)
							{
								var offset = Layers[l].position - layer;
								var newDis = offset.sqrMagnitude;

								if (newDis < distance)
								{
									layerIndex = l;
									distance = newDis;
								}
							}
							
							AStarLayer astarLayer = Layers[layerIndex];

							// This descends i - 1 more levels, matching in x and z only.
							for (int l = 1; l < i; l++)
							{
								astarLayer = FindClosestLayer(layer, ref astarLayer.layers);
							}
							astarLayer.layers.Add(new AStarLayer());
							currentLayer = astarLayer.layers[^1];
							break;
						}
					}

					currentLayer.position = layer;
					// A layer is drawn one cell plus a fraction of a cell wide, so neighbouring
					// layer boxes overlap slightly.
					currentLayer.size = Size.x + (Size.x / count);
					currentLayer.row = i;
					currentLayer.color = color;
				}
			}
		}

		for (int i = 0; i < Nodes.Length; i++)
		{
			var position = Nodes[i].position;
			var distance = float.PositiveInfinity;
			var closestIndex = -1;

			// With one level, cells attach to the nearest top layer. Only the multi-level branch
			// below records each layer's corner cell.
			if (PrimeFactors.Count == 1)
			{
				for (int j = 0; j < Layers.Count; j++)
				{
					var offset = Layers[j].position - position;
					var sq = offset.sqrMagnitude;
					if (sq < distance)
					{
						closestIndex = j;
						distance = sq;
					}
				}

				Layers[closestIndex].nodes.Add(i);
			}
			else if (PrimeFactors.Count > 1)
			{
				for (int j = 0; j < Layers.Count; j++)
				{
					var offset = Layers[j].position - position;
					var sq = offset.sqrMagnitude;
					if (sq < distance)
					{
						closestIndex = j;
						distance = sq;
					}
				}

				AStarLayer astarLayer = Layers[closestIndex];

				// This descends to the deepest level, so cells are only stored on the finest
				// layers.
				for (int j = 1; j < PrimeFactors.Count; j++)
				{
					astarLayer = FindClosestLayer(position, ref astarLayer.layers);
				}
				astarLayer.nodes.Add(i);
				// The layer keeps its lowest x/z cell centre and that cell's index.
				if (position.x <= astarLayer.leftDownCorner.x && position.z <= astarLayer.leftDownCorner.y)
				{
					astarLayer.leftDownCorner.x = position.x;
					astarLayer.leftDownCorner.y = position.z;
					astarLayer.leftDownCornerCube = i;
				}
			}
		}
		
		// Room methods run in this order: heat, then room cell assignment, then the room-to-room
		// table below.
		if(UseHeatMap)
		{
			foreach (AStarRoom a in Rooms)
			{
				a.CalculateHeatForThisRoom();
			}
		}
		
		if (UseWaypoints)
		{
			foreach (AStarRoom a in Rooms)
			{
				a.SetNodesToThisRoom();
			}
		}
		
		if (UseWaypoints)
		{
			// For every other room, rooms[j] holds the index into this room's waypoints to head
			// for. It is -1 for the room itself or when no route exists. A direct link wins;
			// otherwise the waypoint with the fewest rooms on its route wins.
			for (int i = 0; i < Rooms.Count; i++)
			{
				var room = Rooms[i];
				room.rooms = new int[Rooms.Count];

				for (int j = 0; j < Rooms.Count; j++)
				{
					if(j == i)
					{
						room.rooms[j] = -1;
					}
					else
					{
						// 10000 matches the "no route" result of FindClosestWayToRoom, so
						// unreachable rooms leave targetIndex at -1.
						var minIndex = 10000;
						var targetIndex = -1;
						// Seeding with the start room stops the search from routing back through
						// it.
						List<int> justChecked = new()
						{
							room.room
						};

						for (int k = 0; k < room.waypoints.Count; k++)
						{
							if (room.waypoints[k].closestWaypoint.room.room == Rooms[j].room)
							{
								targetIndex = k;
								break;
							}
							else
							{
								var localIndex = FindClosestWayToRoom(justChecked, room.waypoints[k].closestWaypoint.room.room, Rooms[j].room);

								if (localIndex < minIndex)
								{
									minIndex = localIndex;
									targetIndex = k;
								}
							}
						}

						room.rooms[j] = targetIndex;
					}
				}
			}
		}

		// Blockers run after rooms, so they override room and walkable flags.
		if (UseBlockers)
		{
			foreach (var g in Blockers)
			{
				g.SetNodesToNonWalkable();
			}
		}

		// Every plain walkable cell with no room and no walkableImportant flag starts a flood fill
		// that may block its pocket.
		if (ScanForUnreachableAreas)
		{
			for (int i = 0; i < Nodes.Length; i++)
			{
				var node = Nodes[i];

				if (node.room != 0 || !node.walkable || node.walkableImportant)
					continue;

				SetNodesToNonWalkable(i);
			}
		}
	}

	/// <summary>
	/// This is a depth-first flood over walkable cells, taking the last entry of temp as a stack.
	/// It stops as soon as any neighbour carries a room number, or after more than range cells.
	/// Only when neither happens is the whole pocket blocked. With range 400, a 50-cell pocket that
	/// touches no room becomes unwalkable, and a 500-cell pocket is left alone.
	/// </summary>
	public void SetNodesToNonWalkable(int index, int range = 400)
	{
		byte one = 1;
		byte[] dijkstraArray = new byte[Nodes.Length];
		
		List<int> set = new List<int>();

		List<AStarNode> temp = new List<AStarNode>();

		temp.Add(Nodes[index]);
		dijkstraArray[index] = one;

		bool found = false;
		while (temp.Count != 0)
		{
			var lastIndex = temp.Count - 1;
			var node = temp[lastIndex];
			set.Add(node.index);
			temp.RemoveAt(lastIndex);

			for (int i = 0; i < node.neighbors.Length; i++)
			{
				if (node.neighbors[i] == -1)
					continue;
				var neighbor = Nodes[node.neighbors[i]];
				if (!neighbor.walkable || dijkstraArray[neighbor.index] == one || neighbor.room > 0)
				{
					if (neighbor.room > 0)
					{
						found = true;
						// This break only leaves the neighbour loop. The check below then ends the
						// walk.
						break;
					}

					continue;
				}
				dijkstraArray[neighbor.index] = one;
				temp.Add(neighbor);
			}
			if (found || set.Count > range)
				break;
		}
		if (!found && set.Count <= range)
		{
			for (int i = 0; i < set.Count; i++)
			{
				Nodes[set[i]].walkable = false;
			}
		}
		
		set.Clear();

		temp.Clear();
	}

	/// <summary>
	/// Depth-first search over rooms linked by each waypoint's closestWaypoint. It returns the
	/// count of rooms visited so far when the current room links straight to toRoom, the smallest
	/// count found through unvisited rooms otherwise, or 10000 with no route. Called with [A], B
	/// and C, where B links to C, it returns 2.
	/// </summary>
	private int FindClosestWayToRoom(List<int> rooms, int room, int toRoom)
	{
		List<int> visitedRooms = new List<int>(rooms);
		visitedRooms.Add(room);
		
		// Room numbers are 1-based, so room 1 is Rooms[0].
		AStarRoom roomClass = Rooms[room - 1];

		var min = 10000;
		
		for (int i = 0; i < roomClass.waypoints.Count; i++)
		{
			if (roomClass.waypoints[i].closestWaypoint.room.room == toRoom)
			{
				return visitedRooms.Count;
			}

			if (!visitedRooms.Contains(roomClass.waypoints[i].closestWaypoint.room.room))
			{
				int other = FindClosestWayToRoom(visitedRooms, roomClass.waypoints[i].closestWaypoint.room.room, toRoom);
				if (other < min)
				{
					min = other;
				}
			}
		}

		return min;
	}

	/// <summary>
	/// Returns the waypoint's room number when the cell point lies within waypoint.range of the
	/// waypoint, and -1 otherwise or for a null waypoint.
	/// </summary>
	private int CheckIfNodeHitsAWaypoint(Vector3 node, AStarWaypoint waypoint)
	{
		if(waypoint == null)
			return -1;
		
		var other = waypoint.transform.position;
		var diff = node - other;
		
		var half = Size.x / 2;
		
		// This cheap vertical test rejects points above or below the range before any distance is
		// computed.
		bool heightOutOfRange = (diff.y < 0f ? -diff.y : diff.y) > waypoint.range;
		if (heightOutOfRange) return -1;
		
		bool outOfRange = diff.sqrMagnitude > waypoint.range * waypoint.range;
		if (outOfRange) return -1;

		if (Vector3.Distance(node, other) <= waypoint.range)
		{
			return waypoint.room.room;
		}
		
		if (Vector3.Distance(node + new Vector3(half, 0, half), other) <= waypoint.range)
		{
			return waypoint.room.room;
		}
		
		if (Vector3.Distance(node + new Vector3(half, 0, -half), other) <= waypoint.range)
		{
			return waypoint.room.room;
		}

		if (Vector3.Distance(node + new Vector3(-half, 0, half), other) <= waypoint.range)
		{
			return waypoint.room.room;
		}
		
		if (Vector3.Distance(node + new Vector3(-half, 0, -half), other) <= waypoint.range)
		{
			return waypoint.room.room;
		}
		
		return -1;
	}

	/// <summary>
	/// Picks the child nearest in x and z only, ignoring level height offsets. Ties keep the
	/// earlier child.
	/// </summary>
	private static AStarLayer FindClosestLayer(Vector3 position, ref List<AStarLayer> layers)
	{
		var heading = Vector2.zero;
		var distance = float.PositiveInfinity;
		var index = -1;
		for (int j = 0; j < layers.Count; j++)
		{
			var astar = layers[j];
			heading.x = astar.position.x - position.x;
			heading.y = astar.position.z - position.z;
			var sq = heading.sqrMagnitude;
			if (sq < distance)
			{
				index = j;
				distance = sq;
			}
		}

		return layers[index];
	}
    /// <summary>
    /// Measures from the centre of cell 0, floors to whole cells, then steps up one when the
    /// remainder passes half a cell. With Size.x = 1 and the corner x at 0.5, x = 3.2 gives 2.7,
    /// floors to 2, and rounds to column 3.
    /// </summary>
    public static int GetNodeByVector (Vector3 position)
    {
	    var posOnX = Mathf.Abs(position.x - leftDownCorner.x);
	    var posOnY = Mathf.Abs(position.z - leftDownCorner.y);
	    var posOnXInt = Mathf.FloorToInt(posOnX / Instance.Size.x);
	    var posOnYInt = Mathf.FloorToInt(posOnY / Instance.Size.x);

	    if (posOnX - posOnXInt * Instance.Size.x > half)
	    {
		    posOnXInt++;
	    }

	    if (posOnY - posOnYInt * Instance.Size.x > half)
	    {
		    posOnYInt++;
	    }

	    return posOnYInt * publicSize.x + posOnXInt;
    }

    /// <summary>
    /// The walk allows range * 8 + 1 entries, so range 1 covers the start plus its 8 neighbours.
    /// </summary>
    public static int GetNearestNodeByVector(Vector3 position, int range)
    {
	    int index = GetNodeByVector(position);
	    var node = Nodes[index];
	    var checkedNodes = new List<AStarNode>();
	    checkedNodes.Add(node);
	    return GetANeighborAvaibility(ref checkedNodes, ref node, range * 8 + 1);
    }
    /// <summary>
    /// Same search, but it starts from a given cell instead of a world position.
    /// </summary>
    public static int GetNearestNodeByVector(AStarNode node, int range)
    {
	    var checkedNodes = new List<AStarNode>();
	    checkedNodes.Add(node);
	    return GetANeighborAvaibility(ref checkedNodes, ref node, range * 8 + 1);
    }
    /// <summary>
    /// This is a breadth-first walk that visits at most maxRange - 1 neighbours, then returns the
    /// index of the walkable cell closest to node in 3D. It returns -1 when none is seen. The loop
    /// ends once i reaches maxRange - 1 or every reachable cell has been walked.
    /// </summary>
    public static int GetANeighborAvaibility(ref List<AStarNode> checkedNodes, ref AStarNode node, int maxRange)
    {
		byte one = 1;
		// Visited flags per cell index, so each cell is queued at most once from a neighbour.
		byte[] dijkstraArray = new byte[Nodes.Length];

		List<AStarNode> checkedWalkables = new List<AStarNode>();
		AStarNode[] checkedForNeighbors = new AStarNode[maxRange];

		bool found = false;

		int finalIndex = -1;

		int i = 0;
		int j = 0;
		checkedForNeighbors[0] = node;
		// j reads the queue and i writes it. The walk ends when the queue is full or all queued
		// cells have been expanded.
		while (i < maxRange - 1 && j <= i)
		{
			var current = checkedForNeighbors[j];
			for (int k = 0; k < current.neighbors.Length; k++)
			{
				if (i >= maxRange - 1 || current.neighbors[k] == -1)
					continue;
				AStarNode n = Nodes[current.neighbors[k]];
				if (dijkstraArray[n.index] == one)
					continue;
				// Cells flagged walkableImportant count as candidates even when not walkable.
				if (n.walkable || n.walkableImportant)
				{
					found = true;
					checkedWalkables.Add(n);
				}
				dijkstraArray[n.index] = one;
				checkedForNeighbors[++i] = n;
			}

			j++;
		}
		
		if(!found)
			return -1;

		// The winner is the candidate nearest in 3D by land position. Ties keep the one found
		// first.
		Vector3 heading = Vector3.zero;
		var currentDist = float.PositiveInfinity;
		for (int k = 0; k < checkedWalkables.Count; k++)
		{
			var n = checkedWalkables[k];
			heading.x = n.landPosition.x - node.landPosition.x;
			heading.y = n.landPosition.y - node.landPosition.y;
			heading.z = n.landPosition.z - node.landPosition.z;
			var sqrDistance = heading.sqrMagnitude;

			if (sqrDistance < currentDist)
			{
				currentDist = sqrDistance;
				finalIndex = n.index;
			}
		}

		checkedWalkables.Clear();

		return finalIndex;
	}

    private void FixedUpdate()
    {
	    
    }

    /// <summary>
    /// Resets Nodes, Layers and the flag, so gizmos stop drawing and setting Initialized to true
    /// rebuilds.
    /// </summary>
    public void ClearMap()
    {
	    Nodes = new AStarNode[0];
	    Layers.Clear();
	    initialized = false;
    }

    public void OnDrawGizmos()
    {
	    if (ShowGrid && initialized && body != null)
	    {
		    if(ShowGridLine)
		    {
			    Gizmos.color = Color.red;
			    Gizmos.DrawWireCube(body.position + new Vector3(X / 2f, 0, Y / 2f), new Vector3(X, 0, Y));
		    }

		    Vector3 additive = Vector3.zero;

		    if (ShowGridsApart && !raycastToLand)
		    {
			    additive.x += ShowGridsApartBy;
			    additive.z += ShowGridsApartBy;
		    }

		    var onClick = Color.cyan;

		    // The cell nearest the click in 3D is highlighted. With drawingSize above 1, its brush
		    // region is highlighted as well.
		    if (canClick)
		    {
			    var index = -1;
			    var minDistance = float.PositiveInfinity;
			    foreach (var n in Nodes)
			    {
				    n.drawing = false;
				    var newDistance = Vector3.Distance(n.landPosition, clickLocation);
				    if (newDistance < minDistance)
				    {
					    minDistance = newDistance;
					    index = n.index;
				    }
			    }

			    if (index != -1)
			    {
				    if (drawingSize > 1)
				    {
					    AStarNode node = Nodes[index];
					    foreach (var selectedNode in DrawingGizmoNodes(ref node))
					    {
						    selectedNode.drawing = true;
					    }
				    }
				    else
				    {
					    Nodes[index].drawing = true;
				    }
			    }
		    }
		    
		    foreach (var node in Nodes)
		    {
			    // Cells without a room are skipped under heat view, so Rooms[node.room - 1] below
			    // always has a room.
			    if (ShowHeat && node.room == 0)
			    {
				    continue;
			    }
			    
			    if (node == null)
				    continue;

			    // Colour priority: brush highlight, then room, walked or custom cells, then
			    // walkable, important, and blocked. Heat and then a non-white test colour override
			    // the result.
			    if (node.drawing)
			    {
				    Gizmos.color = onClick;
			    }
			    else if ((node.walkable || node.walkableImportant) && (node.room != 0 || node.walked || node.customColor))
			    {
				    Gizmos.color = walkedColor;
			    }
			    else if (node.walkable)
			    {
				    Gizmos.color = walkableColor;
			    }
			    else if (node.walkableImportant)
			    {
				    Gizmos.color = onClick;
			    }
			    else
			    {
				    Gizmos.color = nonWalkableColor;
			    }

			    if (ShowHeat)
			    {
				    var max = Rooms[node.room - 1].maxHeat;
				    Gizmos.color = Color.Lerp(Color.blue, Color.red, 1 - (node.heat / max));
			    }

			    if (node.test != Color.white)
			    {
				    Gizmos.color = node.test;
			    }

			    // The cell draws when highlighted, or when it matches an enabled filter, or when
			    // no filter is on.
			    if (node.drawing || (node.walked && ShowWalked) || ((node.walkable || node.walkableImportant) && ShowWalkableOnly) || (ShowNonWalkableOnly == false && ShowWalkableOnly == false && ShowWalked == false) || (node.walkable == false && ShowNonWalkableOnly))
			    {
				    var cubePosition = raycastToLand ? node.landPosition : node.position;

				    if(ShowGridsApart)
				    {
					    // Row and column come back from the row-major index to spread cells apart.
					    int y = node.index / publicSize.x;
					    int x = node.index - publicSize.x * y;

					    cubePosition.x += additive.x * x;
					    cubePosition.z += additive.z * y;
				    }
				    
				    if (WireFrameGrid)
				    {
					    Gizmos.DrawWireCube(cubePosition, Size);	
				    }
				    else
				    {
					    Gizmos.DrawCube(cubePosition, Size);
				    }
			    }
		    }

		    if (Layers.Count > 0 && ShowLayers)
		    {
			    if (ShowGridsApart)
			    {
				    additive.y += ShowGridsApartBy;
			    }
			    
			    // Only top-level layers are drawn. A new row value raises later boxes by another
			    // step.
			    float row = Layers[0].row;
			    foreach (var layer in Layers)
			    {
				    if (ShowGridsApart)
				    {
					    if (row != layer.row)
					    {
						    row = layer.row;
						    additive.y += ShowGridsApartBy;
					    }
				    }
				    
				    Gizmos.color = layer.color;
				    if (WireFrameGrid)
				    {
					    Gizmos.DrawWireCube(layer.position + additive, new Vector3(layer.size, Size.y, layer.size));
				    }
				    else
				    {
					    Gizmos.DrawCube(layer.position + additive, new Vector3(layer.size, Size.y, layer.size));
				    }
			    }
		    }
	    }
    }

    /// <summary>
    /// OnDrawGizmos draws nothing while body is null. This sets it without rebuilding.
    /// </summary>
    public void SetBody()
    {
	    body = transform;
    }

    public bool Initialized
    {
	    get => initialized;
	    // Setting true builds only when nothing is built yet, and setting false clears the grid.
	    set
	    {
		    if (value)
		    {
			    if (!initialized)
			    {
				    Initialize();
				    return;
			    }
		    }
		    else
		    {
			    ClearMap();
		    }
	    }
    }
    
    /// <summary>
    /// A depth-first flood from node that collects cells. Neighbours are pushed only while the
    /// current cell lies within drawingSize - 1 world units of node in x and z, so the region
    /// reaches one ring past that radius.
    /// </summary>
    public List<AStarNode> DrawingGizmoNodes(ref AStarNode node)
    {
	    var dijkstra = new byte[Nodes.Length];

	    var checkedNodes = new List<AStarNode>();
	    List<AStarNode> toCheckNodes = new();
	    toCheckNodes.Add(node);

	    // Squared radius in world units. drawingSize 3 gives 4, which is two cells when Size.x is
	    // 1.
	    var radiusSqr = drawingSize - 1;
	    radiusSqr *= radiusSqr;

	    var diff = Vector2.zero;
	    while (toCheckNodes.Count != 0)
	    {
		    var lastIndex = toCheckNodes.Count - 1;
		    AStarNode currentNode = toCheckNodes[lastIndex];

		    checkedNodes.Add(currentNode);
		    dijkstra[currentNode.index] = one;
		    
		    toCheckNodes.RemoveAt(lastIndex);
		    
		    for (int i = 0; i < currentNode.neighbors.Length; i++)
		    {
			    var neighborIndex = currentNode.neighbors[i];

			    if (neighborIndex == -1)
				    continue;
			    
			    var neighborNode = Nodes[neighborIndex];
			    diff.x = currentNode.landPosition.x - node.landPosition.x;
			    diff.y = currentNode.landPosition.z - node.landPosition.z;
			    if (dijkstra[neighborNode.index] != one && !(Vector2.SqrMagnitude(diff) > radiusSqr))
			    {
				    toCheckNodes.Add(neighborNode);
			    }
		    }
	    }
	    
	    toCheckNodes.Clear();
	    dijkstra = new byte[0];
	    
	    return checkedNodes;
    }

    /// <summary>
    /// The same brush walk as DrawingGizmoNodes, but it paints or erases each cell it reaches. A
    /// repeat visit is harmless because AddOrRemoveDrawing sets a fixed state.
    /// </summary>
    public void DrawingSetNodes(ref AStarNode node)
    {
	    var dijkstra = new byte[Nodes.Length];

	    List<AStarNode> toCheckNodes = new();
	    toCheckNodes.Add(node);
	    
	    var radiusSqr = drawingSize - 1;
	    radiusSqr *= radiusSqr;
	    
	    var diff = Vector2.zero;
	    while (toCheckNodes.Count != 0)
	    {
		    var lastIndex = toCheckNodes.Count - 1;
		    AStarNode currentNode = toCheckNodes[lastIndex];

		    AddOrRemoveDrawing(ref currentNode);
		    dijkstra[currentNode.index] = one;

		    toCheckNodes.RemoveAt(lastIndex);
		    
		    for (int i = 0; i < currentNode.neighbors.Length; i++)
		    {
			    var neighborIndex = currentNode.neighbors[i];

			    if (neighborIndex == -1)
				    continue;
			    
			    var neighborNode = Nodes[neighborIndex];
			    diff.x = currentNode.landPosition.x - node.landPosition.x;
			    diff.y = currentNode.landPosition.z - node.landPosition.z;
			    if (dijkstra[neighborNode.index] != one && !(Vector2.SqrMagnitude(diff) > radiusSqr))
			    {
				    toCheckNodes.Add(neighborNode);
			    }
		    }
	    }
	    
	    toCheckNodes.Clear();
	    dijkstra = new byte[0];
    }

    /// <summary>
    /// In erase mode, only painted cells are reset to walkable with no room. In paint mode, each
    /// cell is marked and blocked. Both modes need drawingInformation, which Initialize releases in
    /// play mode.
    /// </summary>
    public void AddOrRemoveDrawing(ref AStarNode node)
    {
	    if (clickRemove && drawingInformation.manuallyChangedNodes[node.index] == one)
	    {
		    drawingInformation.manuallyChangedNodes[node.index] = 0;
		    node.walkable = true;
		    node.room = 0;
		    node.test = Color.white;
	    }
	    else if (clickRemove == false)
	    {
		    drawingInformation.manuallyChangedNodes[node.index] = one;
		    node.walkable = false;
		    node.room = 0;
		    node.test = Color.white;
	    }
    }
}

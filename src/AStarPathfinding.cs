/*
 * Finds a path across the shared node grid of AStarMapGenerator with an A* search that runs as a
 * coroutine, then hands the node list to the attached MoveTask, either copied as it is or turned
 * into corner points by SmoothenPath. Each SetPath call bumps pathId; a running coroutine keeps
 * the id it started with and stops once they differ, so a newer request supersedes an older one.
 * When start and goal lie in different numbered rooms, the search is steered through room
 * waypoints and kept inside the rooms of the current leg.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AStarPathfinding : MonoBehaviour {
	private Unit unit;

	/// <summary>
	/// Cached in Start and recomputed at the beginning of every search.
	/// </summary>
	private int startNodeIndex = -1;
	public List<PathPoint> path = new List<PathPoint>();
	public List<AStarNode> nodePath = new List<AStarNode>();
	public List<Vector3> drawPath = new List<Vector3>();
	public MoveTask task;
	private byte one = 1;
	/// <summary>
	/// Predecessor of each reached node on its best known route; ReconstructPath follows these
	/// links back from the goal.
	/// </summary>
	private Dictionary<AStarNode, AStarNode> possiblePath = new Dictionary<AStarNode, AStarNode>();
	/// <summary>
	/// Best known travel cost from the start node to each reached node.
	/// </summary>
	private Dictionary<AStarNode, float> costScore = new Dictionary<AStarNode, float>();
	/// <summary>
	/// Open set, kept in the order of AStarNodeWithCompareClass2 by binary insertion; the search
	/// expands its last entry next.
	/// </summary>
	private List<AStarNodeWithCost> nodesToBeChecked = new List<AStarNodeWithCost>();
	/// <summary>
	/// Every node discovered in the current search, ordered by AStarNode9001CompareClass and used
	/// to find a node's cost entry; entries are not removed while searching.
	/// </summary>
	private List<AStarNode9001> nodesToBeChecked2 = new List<AStarNode9001>();
	/// <summary>
	/// Indices of nodes already expanded; they are never reopened.
	/// </summary>
	private HashSet<int> nodesChecked = new HashSet<int>();

	private AStarNodeWithCost tempAStartNodeWithCost = new AStarNodeWithCost();
	/// <summary>
	/// Reused as the lookup key below, so lookups need no new object per call.
	/// </summary>
	private AStarNode9001 tempAStartNode9001 = new AStarNode9001();

	/// <summary>
	/// Request counter; coroutines compare it with the value they captured to notice that a newer
	/// request has started.
	/// </summary>
	public int pathId = 0;
	private float timeBeforeNextPath = 0f;
	/// <summary>
	/// Fixed-time limit for ReconstructPath, set five seconds after the goal is reached.
	/// </summary>
	private float reconstructDeadline = 0;

	[HideInInspector]
	public bool findingPath;
	[HideInInspector]
	public bool started;
	[HideInInspector]
	public bool completed;
	[HideInInspector]
	public bool startedSmoothing;
	[HideInInspector]
	public bool smoothen;

	[HideInInspector]
	public bool secondTime;

	[HideInInspector]
	public int startedPathId;

	private void Start(){
		unit = GetComponent<Unit>();
		startNodeIndex = AStarMapGenerator.GetNodeByVector(transform.position);
	}

	private void Update(){

	}

	/// <summary>
	/// Resets the progress flags and searches from currentPosition, taking the distance mode and
	/// waypoint use from the map generator settings.
	/// </summary>
	public void SetPath(Vector3 currentPosition, Vector3 position, bool secondTime = false){
		pathId ++;
		started = false;
		completed = false;
		smoothen = false;
		startedSmoothing = false;

		startedPathId = pathId;
		
		findingPath = true;

		this.secondTime = secondTime;

		StartCoroutine(NewGetPath(currentPosition, position, AStarMapGenerator.Instance.SquaredMagnitudes, AStarMapGenerator.Instance.UseWaypoints, secondTime));
	}

	/// <summary>
	/// Same as the overload above, but searches from this object's current position.
	/// </summary>
	public void SetPath(Vector3 position, bool secondTime = false){
		pathId ++;
		started = false;
		completed = false;
		smoothen = false;
		startedSmoothing = false;
		
		startedPathId = pathId;
		
		findingPath = true;

		this.secondTime = secondTime;

		StartCoroutine(NewGetPath(transform.position, position, AStarMapGenerator.Instance.SquaredMagnitudes, AStarMapGenerator.Instance.UseWaypoints, secondTime));
	}

	/// <summary>
	/// Unlike the other overloads, this one only bumps pathId and leaves the progress flags and
	/// secondTime as they were; the search itself still sets started and completed.
	/// </summary>
	public void SetPath(Vector3 position, bool useSquaredMagnitudes, bool useWaypoints){
		pathId ++;
		StartCoroutine(NewGetPath(transform.position, position, useSquaredMagnitudes, useWaypoints, false));
	}

	/// <summary>
	/// With smoothing on, SmoothenPath fills the task's path later; otherwise each node becomes one
	/// PathPoint at its land position and the request is finished here.
	/// </summary>
	public void ApplyFoundPath(){
		if(AStarMapGenerator.Instance.Smoothing){
			StartCoroutine(SmoothenPath());
		}
		else{
			if(task == null) return;
			if(task.path == null){
				task.path = new List<PathPoint>();
			}
			task.path.Clear();
			foreach(AStarNode n in nodePath){
				PathPoint pathPoint = new PathPoint();
				pathPoint.node = n;
				pathPoint.position = n.landPosition;
				task.path.Add(pathPoint);
			}
			
			if(task.path.Count > 0){
				task.EndTarget = task.path[task.path.Count - 1].position;
				// EndTarget sits half a cell below the last land position, so a land y of 3 with
				// Size.y 1 gives 2.5.
				task.EndTarget = new Vector3(task.EndTarget.x, task.EndTarget.y - AStarMapGenerator.Instance.Size.y / 2, task.EndTarget.z);
			}
			
			smoothen = true;
			findingPath = false;
		}
	}

	/// <summary>
	/// Returns true when a node must be skipped: the leg has two nonzero rooms and the node lies in
	/// a nonzero room that is neither of them. A leg with room 0 on either side never blocks, and
	/// neither does a node in room 0.
	/// </summary>
	private bool CheckTransition(int room, WaypointTransition transition){
		if(transition.toRoom == 0 || transition.fromRoom == 0 ) return false;
		if(room == 0 || room == transition.toRoom || room == transition.fromRoom) return false;

		return true;
	}

	private IEnumerator NewGetPath(Vector3 currentPosition, Vector3 position, bool useSquaredMagnitudes, bool useWaypoints, bool secondTime = false){
		started = true;

		// Captured so the loop below can notice a newer request and stop.
		int thisPathId = pathId;
		Vector3 temp = Vector3.zero;
		startNodeIndex = AStarMapGenerator.GetNodeByVector(currentPosition);
		AStarNode start = AStarMapGenerator.Nodes[startNodeIndex];
		// A blocked start is replaced by a nearby node found by GetNearestNodeByVector.
		if(!start.walkable){
			startNodeIndex = AStarMapGenerator.GetNearestNodeByVector(start, 40);
			start = AStarMapGenerator.Nodes[startNodeIndex];
		}

		int nextNode = AStarMapGenerator.GetNodeByVector(position);
		AStarMapGenerator.Nodes[nextNode].test = Color.grey;
		AStarNode end = AStarMapGenerator.Nodes[nextNode];
		List<AStarNode> waypoints = new List<AStarNode>();
		List<WaypointTransition> transitions = new List<WaypointTransition>();

		// Both rooms are read before an unwalkable end is replaced, so endRoom is the room of the
		// requested node.
		int startRoom = start.room;
		int endRoom = end.room;

		if(!end.walkable){
			nextNode = AStarMapGenerator.GetNearestNodeByVector(position, 15);
			if(nextNode != -1){
				end = AStarMapGenerator.Nodes[nextNode];
			}
			else{
				Debug.LogError("Could not find path. Unit " + unit.name + " type " + unit.UnitType.ToString());
				completed = true;
				findingPath = false;
				yield break;
			}
		}
		
		//Find path to room
		if(startRoom > 0 && endRoom > 0 && startRoom != endRoom && useWaypoints){
			// Walks from room to room toward endRoom. Rooms are numbered from 1, and room.rooms
			// maps a target room to the waypoint that leads toward it. Each hop adds that
			// waypoint's node and its closestWaypoint's node, and the room of the latter becomes
			// the next room.
			int passedRoom = startRoom;
			while(true){
				if(passedRoom == endRoom)
					break;

				AStarRoom room = AStarMapGenerator.Instance.Rooms[passedRoom - 1];

				waypoints.Add(AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(room.waypoints[room.rooms[endRoom - 1]].transform.position)]);
				waypoints.Add(AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(room.waypoints[room.rooms[endRoom - 1]].closestWaypoint.transform.position)]);

				int fromRoom = passedRoom;
				passedRoom = room.waypoints[room.rooms[endRoom - 1]].closestWaypoint.room.room;
				WaypointTransition transition = new WaypointTransition();
				transition.fromRoom = fromRoom;
				transition.toRoom = passedRoom;

				// Two equal legs are added per hop, one for each waypoint, so transitions stays
				// aligned with waypoints as both are popped together.
				transitions.Add(transition);

				transition = new WaypointTransition();
				transition.fromRoom = fromRoom;
				transition.toRoom = passedRoom;
				
				transitions.Add(transition);
			}

			// For rooms 1 to 3 through room 2, this gives waypoints exit1, entry2, exit2, entry3
			// and end, with legs (1,2), (1,2), (2,3), (2,3) and (3,3); the last leg keeps the
			// final stretch inside room 3 and room 0.
			waypoints.Add(end);
			WaypointTransition transition2 = new WaypointTransition();
			transition2.fromRoom = passedRoom;
			transition2.toRoom = endRoom;

			transitions.Add(transition2);
		}
		else{
			// A single (0,0) leg never blocks any node, so the search is unrestricted.
			WaypointTransition transition = new WaypointTransition();
			transition.fromRoom = 0;
			transition.toRoom = 0;
			
			transitions.Add(transition);
		}

		// These collections are fields reused across searches, so they are emptied before each
		// one.
		possiblePath.Clear();
		costScore.Clear();
		nodesToBeChecked.Clear();
		nodesToBeChecked2.Clear();
		nodesChecked.Clear();
		
		costScore[start] = 0;

		AStarNode9001 node = new AStarNode9001();
		AStarNodeWithCost cost = new AStarNodeWithCost();
		node.node = start;
		node.cost = cost;
		cost.node = start;

		// The start's first estimate is the distance to the first waypoint, or to the end when
		// there is none, and it always uses the plain magnitude.
		if(waypoints.Count == 0){
			temp.x = start.landPosition.x - end.landPosition.x;
			temp.y = start.landPosition.y - end.landPosition.y;
			temp.z = start.landPosition.z - end.landPosition.z;
			cost.costs = temp.magnitude;
		}
		else{
			temp.x = start.landPosition.x - waypoints[0].landPosition.x;
			temp.y = start.landPosition.y - waypoints[0].landPosition.y;
			temp.z = start.landPosition.z - waypoints[0].landPosition.z;
			cost.costs = temp.magnitude;
		}

		AddNodeList3(cost, ref nodesToBeChecked);
		AddNodeList3(node, ref nodesToBeChecked2);

		float timeStarted = Time.fixedTime;
		int stepsSinceYield = 0;
		// Step cost comes from the start node's size: with size 1 a straight step costs 1 and a
		// diagonal one about 1.414. Even neighbor slots count as straight and odd ones as
		// diagonal.
		float straight = start.size;
		float diagonal = start.size * Mathf.Sqrt(2);
		AStarNode current = null;
		// Runs until the open set is empty, a newer request changes pathId, the goal is taken or
		// the time limit below passes.
		while(nodesToBeChecked.Count != 0 && pathId == thisPathId){
			current = AStarMapGenerator.Nodes[nodesToBeChecked[nodesToBeChecked.Count - 1].node.index];
			if(current.Equals(end)){
				// On reaching the goal, the path is rebuilt under a five-second limit and handed
				// on through ApplyFoundPath, and the loop ends.
				reconstructDeadline = Time.fixedTime + 5f;
				nodePath.Clear();
				ReconstructPath(possiblePath, current, ref nodePath);
				ApplyFoundPath();
				startedSmoothing = true;
				break;
			}
			
			nodesChecked.Add(current.index);
			nodesToBeChecked.RemoveAt(nodesToBeChecked.Count - 1);
			current.test = AStarMapGenerator.Instance.walkedColor;


			// Expanding the next waypoint moves the heuristic target to the following one and
			// drops its leg, so transitions[0] always belongs to the current leg.
			if(waypoints.Count > 0){
				if(current == waypoints[0]){
					waypoints.RemoveAt(0);
					transitions.RemoveAt(0);
				}
			}

			for(int i = 0; i < current.neighbors.Length; i++){
				if(current.neighbors[i] != -1){
					AStarNode neighbor = AStarMapGenerator.Nodes[current.neighbors[i]];

					if(neighbor.walkable)
						neighbor.test = AStarMapGenerator.Instance.searchedColor;

					// Nodes outside the rooms of the current leg are ignored.
					if(CheckTransition(neighbor.room, transitions[0])){
						continue;
					}

					if(nodesChecked.Contains(neighbor.index))
						continue;

					if(!neighbor.walkable)
						continue;

					float newScore = costScore[current] + (i % 2 == 0 ? straight : diagonal);
					
					bool resample = false;
					AStarNodeWithCost withCost = null;
					// A node seen for the first time gets a new node and cost pair registered in
					// the discovered list; a known node is only updated when the new route is
					// cheaper.
					if(!CheckIfNodeExistsInList3(neighbor, ref nodesToBeChecked2, ref withCost)){
						AStarNode9001 node2 = new AStarNode9001();
						AStarNodeWithCost cost2 = new AStarNodeWithCost();
						cost2.node = neighbor;
						node2.node = neighbor;
						node2.cost = cost2;
						withCost = cost2;
						AddNodeList3(node2, ref nodesToBeChecked2);

						resample = true;
					}
					else if(newScore < costScore[neighbor]){
						resample = true;
					}

					if(resample){
						possiblePath[neighbor] = current;
						costScore[neighbor] = newScore;

						float newCost = 0f;
						// The heuristic is the distance to the end, or to the next waypoint while
						// one remains, squared if useSquaredMagnitudes is set; with
						// DijkstraAlgorithm on it stays 0, so only the travel cost orders the open
						// set.
						if(!AStarMapGenerator.Instance.DijkstraAlgorithm){
							if(!useWaypoints || waypoints.Count == 0){
								temp.x = end.landPosition.x - neighbor.landPosition.x;
								temp.y = end.landPosition.y - neighbor.landPosition.y;
								temp.z = end.landPosition.z - neighbor.landPosition.z;
								if(!useSquaredMagnitudes){
									newCost = temp.magnitude;
								}
								else{
									newCost = temp.sqrMagnitude;
								}
							}
							else{
								temp.x = neighbor.landPosition.x - waypoints[0].landPosition.x;
								temp.y = neighbor.landPosition.y - waypoints[0].landPosition.y;
								temp.z = neighbor.landPosition.z - waypoints[0].landPosition.z;
								if(!useSquaredMagnitudes){
									newCost = temp.magnitude;
								}
								else{
									newCost = temp.sqrMagnitude;
								}
							}
						}
						
						// An entry already in the open set is removed before its cost changes,
						// because the binary search can only find it under the old cost;
						// addedToList records whether it is in there.
						AStarNodeWithCost cost2temp = withCost;
						if(cost2temp.addedToList){
							RemoveNodeFromList3(cost2temp, ref nodesToBeChecked);
						}
						else{
							cost2temp.addedToList = true;
						}
						
						// The end node's score is lowered by 1: a cost of 5 with heuristic 0 gives
						// 4, which ranks it ahead of nodes with the same raw score.
						cost2temp.costs = newScore + newCost - (neighbor.index == end.index ? 1 : 0);
						AddNodeList3(cost2temp, ref nodesToBeChecked);
					}
				}
			}

			// Gives up after five seconds of fixed time; the coroutine then ends with completed
			// set and nodePath unchanged.
			if(timeStarted + 5f < Time.fixedTime){
				Debug.Log("fuck");
				break;
			}

			// Yields after every 201 expansions: the counter climbs from 0 to 200, and the check
			// on the next pass resets it and waits 0.005 seconds.
			if(stepsSinceYield == 200){
				stepsSinceYield = 0;
				yield return new WaitForSeconds(0.005f);
			}
			else{
				stepsSinceYield++;
			}
		}

		// A superseded search leaves completed untouched.
		if(pathId != thisPathId)
			yield break;
		
		// Also set when the open set ran empty or time ran out, so completed alone does not mean a
		// path was found.
		completed = true;
		yield return true;
	}

	/// <summary>
	/// Turns nodePath into fewer PathPoints: a straight run of nodes collapses to one point at the
	/// corner where the direction changes, and the last node is added at its land position. Points
	/// are written to task.path as it runs, with a short wait after every second point, and the run
	/// stops if pathId changes.
	/// </summary>
	private IEnumerator SmoothenPath(){
		smoothen = true;
		bool clear = true;
		int stepsSinceYield = 0;
		int thisPathId = pathId;
		path.Clear();
		drawPath.Clear();

		// Captured once; every corner choice is measured against this starting position.
		Vector3 thisP = transform.position;

		for(int i = 0; i < nodePath.Count; i++){
			if(pathId != thisPathId)
				yield break;

			int lineDirection = -1;
			Vector3 position = Vector3.zero;
			AStarNode endNode = null;
			PathPoint pathPoint;

			// Scans ahead while each node's neighbor in lineDirection is the next path node. If A
			// to B to C all use slot 2 and C steps to D through another slot, the point is the
			// corner of C chosen by GetPosition, its node is D, and i jumps to C so the next pass
			// starts at D. Reaching the last node without a turn ends the run at that node's land
			// position.
			for(int e = i + 1; e < nodePath.Count; e++){
				if(lineDirection == -1){
					lineDirection = GetDirection(nodePath[i], nodePath[e]);
				}

				if(nodePath.Count > e + 1 && nodePath[e].neighbors[lineDirection] != nodePath[e + 1].index){
					int nextDirection = GetDirection(nodePath[e], nodePath[e + 1]);
					position = GetPosition(lineDirection, nextDirection, thisP, nodePath[e]);
					endNode = nodePath[e + 1];
					i = e + 0;
					break;
				}
				else if(nodePath.Count == e + 1){
					i = e + 0;
					position = nodePath[e].landPosition;
					endNode = nodePath[e];
					break;
				}
			}

			// When i is already the last node the scan does not run, so the last node's land
			// position is used.
			if(position == Vector3.zero){
				if(nodePath.Count == i + 1){
					position = nodePath[i].landPosition;
					endNode = nodePath[i];
				}
			}

			if(task == null){
				yield break;
			}

			// The old path is cleared only when the first new point is ready, so the task keeps
			// its previous points until then.
			if(clear){
				clear = false;
				task.path.Clear();
			}
			
			pathPoint = new PathPoint();
			pathPoint.node = endNode;
			pathPoint.position = position;
			task.path.Add(pathPoint);

			// The first point becomes the immediate target, half a cell below it.
			if(task.path.Count == 1){
				task.Target = task.path[0].position;
				task.Target.y -= AStarMapGenerator.Instance.Size.y / 2;
			}

			// Waits 0.01 seconds after every second point: the counter goes from 0 to 1 on one
			// point and resets with a wait on the next.
			if(stepsSinceYield == 1){
				stepsSinceYield = 0;
				yield return new WaitForSeconds(0.01f);
				continue;
			}
			else{
				stepsSinceYield++;
			}
		}

		if(pathId != thisPathId)
			yield break;
		

		if(task != null && task.path.Count > 0){
			task.EndTarget = task.path[task.path.Count - 1].position;
			task.EndTarget = new Vector3(task.EndTarget.x, task.EndTarget.y - AStarMapGenerator.Instance.Size.y / 2, task.EndTarget.z);
		}

		// Reached only when smoothing ran to the end for the current request.
		findingPath = false;
		
		yield return true;
	}

	/// <summary>
	/// Returns a corner of middle's square, offset by half its size from its land position in x and
	/// z, for a turn into directionTo. An odd directionTo picks a fixed corner: 1 gives +x+z, 3
	/// gives +x-z, 5 gives -x-z, and any other unhandled value gives -x+z. An even directionTo
	/// coming from an odd direction picks the nearest of all four corners; from an even direction
	/// it picks the nearer of the two corners on the side directionTo names, and ties go to the
	/// first corner checked.
	/// </summary>
	private Vector3 GetPosition(int directionFrom, int directionTo, Vector3 position, AStarNode middle){
		float width = middle.size / 2;
		float posX = middle.landPosition.x + width;
		float negX = middle.landPosition.x - width;
		float posZ = middle.landPosition.z + width;
		float negZ = middle.landPosition.z - width;

		Vector3 posXposZ = new Vector3(posX, middle.landPosition.y, posZ);
		Vector3 posXnegZ = new Vector3(posX, middle.landPosition.y, negZ);
		Vector3 negXposZ = new Vector3(negX, middle.landPosition.y, posZ);
		Vector3 negXnegZ = new Vector3(negX, middle.landPosition.y, negZ);

		if(directionTo == 0){
			//Switch to cross
			if(directionFrom % 2 == 1){
				float distanceToPosXPosZ = Vector3.Distance(posXposZ, position);
				float distanceToNegXPosZ = Vector3.Distance(negXposZ, position);
				float distanceToPosXNegZ = Vector3.Distance(posXnegZ, position);
				float distanceToNegXNegZ = Vector3.Distance(negXnegZ, position);

				if(distanceToPosXPosZ <= distanceToNegXPosZ && distanceToPosXPosZ <= distanceToPosXNegZ && distanceToPosXPosZ <= distanceToNegXNegZ){
					return posXposZ;
				}
				else if(distanceToNegXPosZ <= distanceToPosXPosZ && distanceToNegXPosZ <= distanceToPosXNegZ && distanceToNegXPosZ <= distanceToNegXNegZ){
					return negXposZ;
				}
				else if(distanceToPosXNegZ <= distanceToPosXPosZ && distanceToPosXNegZ <= distanceToNegXPosZ && distanceToPosXNegZ <= distanceToNegXNegZ){
					return posXnegZ;
				}
				else{
					return negXnegZ;
				}
			}
			else{
				//0 Forwards
				float distanceToPosXPosZ = Vector3.Distance(posXposZ, position);
				// With middle at (10,0,10), size 2 and position (12,0,0), the corner (11,0,11) is
				// √122 away and (9,0,11) is √130 away, so (11,0,11) is returned.
				float distanceToNegXPosZ = Vector3.Distance(negXposZ, position);

				if(distanceToPosXPosZ <= distanceToNegXPosZ){
					return posXposZ;
				}
				else{
					return negXposZ;
				}
			}
		}
		else if(directionTo == 1){
			return posXposZ;
		}
		else if(directionTo == 2){
			//Switch to cross
			if(directionFrom % 2 == 1){
				float distanceToPosXPosZ = Vector3.Distance(posXposZ, position);
				float distanceToNegXPosZ = Vector3.Distance(negXposZ, position);
				float distanceToPosXNegZ = Vector3.Distance(posXnegZ, position);
				float distanceToNegXNegZ = Vector3.Distance(negXnegZ, position);
				
				if(distanceToPosXPosZ <= distanceToNegXPosZ && distanceToPosXPosZ <= distanceToPosXNegZ && distanceToPosXPosZ <= distanceToNegXNegZ){
					return posXposZ;
				}
				else if(distanceToNegXPosZ <= distanceToPosXPosZ && distanceToNegXPosZ <= distanceToPosXNegZ && distanceToNegXPosZ <= distanceToNegXNegZ){
					return negXposZ;
				}
				else if(distanceToPosXNegZ <= distanceToPosXPosZ && distanceToPosXNegZ <= distanceToNegXPosZ && distanceToPosXNegZ <= distanceToNegXNegZ){
					return posXnegZ;
				}
				else{
					return negXnegZ;
				}
			}
			else{
				float distanceToPosXPosZ = Vector3.Distance(posXposZ, position);
				float distanceToPosXNegZ = Vector3.Distance(posXnegZ, position);
				
				if(distanceToPosXPosZ <= distanceToPosXNegZ){
					return posXposZ;
				}
				else{
					return posXnegZ;
				}
			}
		}
		else if(directionTo == 3){
			return posXnegZ;
		}
		else if(directionTo == 4){
			//Switch to cross
			if(directionFrom % 2 == 1){
				float distanceToPosXPosZ = Vector3.Distance(posXposZ, position);
				float distanceToNegXPosZ = Vector3.Distance(negXposZ, position);
				float distanceToPosXNegZ = Vector3.Distance(posXnegZ, position);
				float distanceToNegXNegZ = Vector3.Distance(negXnegZ, position);
				
				if(distanceToPosXPosZ <= distanceToNegXPosZ && distanceToPosXPosZ <= distanceToPosXNegZ && distanceToPosXPosZ <= distanceToNegXNegZ){
					return posXposZ;
				}
				else if(distanceToNegXPosZ <= distanceToPosXPosZ && distanceToNegXPosZ <= distanceToPosXNegZ && distanceToNegXPosZ <= distanceToNegXNegZ){
					return negXposZ;
				}
				else if(distanceToPosXNegZ <= distanceToPosXPosZ && distanceToPosXNegZ <= distanceToNegXPosZ && distanceToPosXNegZ <= distanceToNegXNegZ){
					return posXnegZ;
				}
				else{
					return negXnegZ;
				}
			}
			else{
				float distanceToPosXNegZ = Vector3.Distance(posXnegZ, position);
				float distanceToNegXNegZ = Vector3.Distance(negXnegZ, position);
				
				if(distanceToPosXNegZ <= distanceToNegXNegZ){
					return posXnegZ;
				}
				else{
					return negXnegZ;
				}
			}
		}
		else if(directionTo == 5){
			return negXnegZ;
		}
		else if(directionTo == 6){
			//Switch to cross
			if(directionFrom % 2 == 1){
				float distanceToPosXPosZ = Vector3.Distance(posXposZ, position);
				float distanceToNegXPosZ = Vector3.Distance(negXposZ, position);
				float distanceToPosXNegZ = Vector3.Distance(posXnegZ, position);
				float distanceToNegXNegZ = Vector3.Distance(negXnegZ, position);
				
				if(distanceToPosXPosZ <= distanceToNegXPosZ && distanceToPosXPosZ <= distanceToPosXNegZ && distanceToPosXPosZ <= distanceToNegXNegZ){
					return posXposZ;
				}
				else if(distanceToNegXPosZ <= distanceToPosXPosZ && distanceToNegXPosZ <= distanceToPosXNegZ && distanceToNegXPosZ <= distanceToNegXNegZ){
					return negXposZ;
				}
				else if(distanceToPosXNegZ <= distanceToPosXPosZ && distanceToPosXNegZ <= distanceToNegXPosZ && distanceToPosXNegZ <= distanceToNegXNegZ){
					return posXnegZ;
				}
				else{
					return negXnegZ;
				}
			}
			else{
				float distanceToNegXNegZ = Vector3.Distance(negXnegZ, position);
				float distanceToNegXPosZ = Vector3.Distance(negXposZ, position);
				
				if(distanceToNegXNegZ <= distanceToNegXPosZ){
					return negXnegZ;
				}
				else{
					return negXposZ;
				}
			}
		}

		return negXposZ;
	}

	/// <summary>
	/// Returns the neighbor slot of start that holds end, or -1 when the two are not adjacent.
	/// </summary>
	private int GetDirection(AStarNode start, AStarNode end){
		for(int i = 0; i < start.neighbors.Length; i++){
			if(start.neighbors[i] == end.index){
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Steps from thisPosition toward nextPosition by speed per step, turning the heading at most
	/// angleSpeed degrees per step. thisPosition and angle are updated through ref, so a following
	/// call continues from where this one stopped.
	/// </summary>
	private List<Vector3> SimulateLine(ref Vector3 thisPosition, Vector3 nextPosition, float speed, ref float angle, float angleSpeed){
		List<Vector3> positionsOnLine = new List<Vector3>();

		//Smooth by simulated movement
		thisPosition.y = nextPosition.y;

		int innerCounter = 0;

		// Stops once within twice speed of the target, so with speed 0.5 it ends within 1 unit.
		while(Vector3.Distance(thisPosition, nextPosition) > speed * 2){
			float xMove = nextPosition.x - thisPosition.x;
			float angle2 = Mathf.Atan2(nextPosition.z - thisPosition.z, xMove) * Mathf.Rad2Deg - angle;
			
			angle2 = ExtensionMethods.CorrectRotation(angle2);
			
			if(angle2 > angleSpeed){
				angle2 = angleSpeed;
			}
			if(angle2 < -angleSpeed){
				angle2 = -angleSpeed;
			}
			
			angle += angle2;

			float xMove2 = speed * Mathf.Cos(angle * Mathf.Deg2Rad);
			float zMove = speed * Mathf.Sin(angle * Mathf.Deg2Rad);

			thisPosition = new Vector3(thisPosition.x + xMove2, thisPosition.y, thisPosition.z + zMove);

			//Save some calculations
			innerCounter++;
			// Only every second step is recorded: the counter reaches 2, the position is saved and
			// the counter resets.
			if(innerCounter > 1){
				positionsOnLine.Add(thisPosition);
				innerCounter = 0;
			}
		}

		return positionsOnLine;
	}



	/// <summary>
	/// Draws a yellow half-unit wire cube at every point of path and drawPath.
	/// </summary>
	private void OnDrawGizmos(){
		Vector3 size = new Vector3(0.5f, 0.5f, 0.5f);

		Gizmos.color = Color.yellow;

		for(int i = 0; i < path.Count; i++){
			Gizmos.DrawWireCube(path[i].position, size);
		}
		
		for(int i = 0; i < drawPath.Count; i++){
			Gizmos.DrawWireCube(drawPath[i], size);
		}
	}


	//Methods needed for binary
	public bool RemoveNodeFromList3(AStarNodeWithCost node, ref List<AStarNodeWithCost> list){
		// The list must be sorted by this same comparer and the node's cost must be unchanged
		// since insertion, or the search misses the node.
		AStarNodeWithCompareClass2 comparer = new AStarNodeWithCompareClass2();
		int index = list.BinarySearch(node, comparer);
		if(index >= 0){
			list.RemoveAt(index);
		}
		return index >= 0;
	}
	
	public int AddNodeList3(AStarNodeWithCost node, ref List<AStarNodeWithCost> list){
		AStarNodeWithCompareClass2 comparer = new AStarNodeWithCompareClass2();
		int index = list.BinarySearch(node, comparer);
		
		if(index < 0){
			list.Insert(~index, node);
		}
		
		// Returns the insert position when the node was added; if the comparer reports an equal
		// entry, nothing is inserted and the result is negative, so a match found at 3 gives -4.
		return ~index;
	}

	/// <summary>
	/// Same steps and result as AddNodeList3.
	/// </summary>
	public int GetNodeFromList3(AStarNodeWithCost node, ref List<AStarNodeWithCost> list){
		AStarNodeWithCompareClass2 comparer = new AStarNodeWithCompareClass2();
		int index = list.BinarySearch(node, comparer);
		
		if(index < 0){
			list.Insert(~index, node);
		}
		
		return ~index;
	}
	
	/// <summary>
	/// Keeps the discovered list sorted by AStarNode9001CompareClass, which the lookups below rely
	/// on.
	/// </summary>
	public int AddNodeList3(AStarNode9001 node, ref List<AStarNode9001> list){
		AStarNode9001CompareClass comparer = new AStarNode9001CompareClass();
		int index = list.BinarySearch(node, comparer);
		
		
		if(index < 0){
			list.Insert(~index, node);
		}
		
		return ~index;
	}

	/// <summary>
	/// On a hit, withCost is set to the stored cost entry; on a miss it is left as passed in.
	/// </summary>
	public bool CheckIfNodeExistsInList3(AStarNode node, ref List<AStarNode9001> list, ref AStarNodeWithCost withCost){
		AStarNode9001CompareClass comparer = new AStarNode9001CompareClass();
		if(tempAStartNode9001 == null){
			tempAStartNode9001 = new AStarNode9001();
		}
		tempAStartNode9001.node = node;
		int index = list.BinarySearch(tempAStartNode9001, comparer);


		if(index >= 0){
			withCost = list[index].cost;
		}

		return index >= 0 ? true : false;
	}

	/// <summary>
	/// Looks the node up with the shared key, as CheckIfNodeExistsInList3 does, and removes the
	/// match.
	/// </summary>
	public bool RemoveNodeFromList3(AStarNode node, ref List<AStarNode9001> list){
		AStarNode9001CompareClass comparer = new AStarNode9001CompareClass();
		if(tempAStartNode9001 == null){
			tempAStartNode9001 = new AStarNode9001();
		}
		tempAStartNode9001.node = node;
		int index = list.BinarySearch(tempAStartNode9001, comparer);
		
		
		if(index >= 0){
			list.RemoveAt(index);
		}
		
		return index >= 0;
	}

	//End of binary stuff
	
	private float CalculateCostToMove(AStarNode start, AStarNode end){
		// Straight-line distance between the two land positions.
		return Vector3.Distance(end.landPosition, start.landPosition);
	}

	private float CalculateCostToMove2(AStarNode start, AStarNode end){
		// Squared distance, which skips the square root and grows with the square of the distance.
		return (end.landPosition - start.landPosition).sqrMagnitude;
	}

	
	private float CalculateCostToMove3(AStarNode start, AStarNode end){
		// Uses only x and y: the larger difference plus half the smaller, so dx 3 and dy 1 give
		// 3.5.
		float distX = Mathf.Abs(start.landPosition.x - end.landPosition.x);
		float distY = Mathf.Abs(start.landPosition.y - end.landPosition.y);

		return Mathf.Max(distX, distY) + 0.5f * Mathf.Min(distX, distY);
	}
	
	private float CalculateCostToMove4(AStarNode start, AStarNode end){
		// Same as above with the factor √2 − 1, so dx 3 and dy 1 give about 3.414.
		float distX = Mathf.Abs(start.landPosition.x - end.landPosition.x);
		float distY = Mathf.Abs(start.landPosition.y - end.landPosition.y);

		return Mathf.Max(distX, distY) + (Mathf.Sqrt(2) - 1) * Mathf.Min(distX, distY);
	}
	
	/// <summary>
	/// Linear scan for the lowest cost; !(cost &gt; best) lets a later equal cost win, so the last
	/// of several tied entries is returned. On an empty list index stays 0 and the final access
	/// throws.
	/// </summary>
	private AStarNode LowestScore(List<AStarNode> nodesToBeChecked, Dictionary<AStarNode, float> costs){
		int index = 0;
		float best = float.MaxValue;
		
		for(int i = 0; i < nodesToBeChecked.Count; i++){
			float cost = nodesToBeChecked[i].cost.cost;
			
			if(!(cost > best)){
				index = i;
				best = cost;
			}
		}
		
		return nodesToBeChecked[index];
	}
	
	private void ReconstructPath(Dictionary<AStarNode, AStarNode> possiblePath, AStarNode currentNode, ref List<AStarNode> result){
		// ReconstructPath recurses once per node of the path; when fixed time is past reconstructDeadline (5
		// seconds after the goal was found) it stops adding nodes, which cuts off the start of the
		// path.
		if(Time.fixedTime > reconstructDeadline) {
			Debug.Log("bloody hell");
			return;		
		}
		
		// Recursing before Add follows the predecessor links back to the start, which has no
		// entry, and appends on the way back, so result runs from start to goal; the recursion
		// depth equals the path length.
		if(possiblePath.ContainsKey(currentNode)){
			ReconstructPath(possiblePath, possiblePath[currentNode], ref result);
			
			currentNode.test = Color.blue;
			currentNode.walked = true;
			result.Add(currentNode);
		}
		else{
			currentNode.walked = true;
			currentNode.test = Color.blue;
			result.Add(currentNode);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq; //LINQ!
using UnityEngine;

/// <summary>
/// Handles updating linkage for waypoints.
/// </summary>
public class Waypoints : MonoBehaviour
{
	/// <summary>
	/// Order of this list defines the loop: each waypoint's next and earlier neighbours come from
	/// adjacent indices.
	/// </summary>
	[SerializeField]
	private List<Waypoint> waypoints = new List<Waypoint>();

	private bool backwardDirection = false;
	public bool BackwardDirection{
		get {
			return this.backwardDirection;
		}
	}

	public void ChangeDirection()
	{
		this.backwardDirection =! this.backwardDirection;
	}

	/// <summary>
	/// Run this when you want to update the waypoints wiring. Run if you modify list of waypoints.
	/// </summary>
	void Awake()
	{
		this.UpdateList ();
	}

	/// <summary>
	/// Nulls must be removed before relinking, otherwise a destroyed waypoint would be wired in as
	/// a neighbour.
	/// </summary>
	public void UpdateList()
	{
		this.RemoveIncorrectValues ();
		this.UpdateLinks ();
	}

	public List<Waypoint> GetWaypoints()
	{
		// Returns a copy so callers cannot reorder or edit the path without relinking.
		return new List<Waypoint> (this.waypoints);
	}

	/// <summary>
	/// Returns null when the list is empty; on equal distance the earlier waypoint wins.
	/// </summary>
	public Waypoint GetClosestWaypoint(Vector3 position)
	{
		Waypoint closestWaypoint = null;
		foreach(Waypoint wp in waypoints)
		{
			if (closestWaypoint == null)
			{
				closestWaypoint = wp;
			} 
			else 
			{
				float dist_new = Vector3.Distance (position, wp.transform.position);
				float dist_cur = Vector3.Distance (position, closestWaypoint.transform.position);
				if (dist_new < dist_cur)
				{
					closestWaypoint = wp;
				}
			}
		}

		return closestWaypoint;
	}


	/// <summary>
	/// Creates correct list with no null objects
	/// </summary>
	private void RemoveIncorrectValues()
	{
		List<Waypoint> newList = new List<Waypoint> ();
		for (int wi = 0; wi < this.waypoints.Count; wi++)
		{
			Waypoint w = waypoints [wi];
			if (w != null)
			{
				newList.Add (w);
				w.RemoveIncorrectValues ();
			}
		}
		this.waypoints = newList;
	}

	/// <summary>
	/// Should be called by editor after changing the list count.
	/// </summary>
	private void UpdateLinks()
	{
        // Wraps at both ends so the path is a closed loop: with 4 waypoints, index 0's earlier is
        // 3 and index 3's next is 0.
        for (int wi = 0; wi < this.waypoints.Count; wi++)
		{
			Waypoint w = this.waypoints [wi];
			if (w != null)
			{
				// Renames by position so names follow list order after inserts and removals.
				w.name = "Waypoint " + (wi + 1);

				int earlierWaypoint =  wi - 1;
				if (earlierWaypoint < 0)
				{
					earlierWaypoint = this.waypoints.Count - 1;
				}

				w.EarlierWaypoint = this.waypoints [earlierWaypoint];

				//Hmm.. we need next
				int nextIndex = wi + 1;
				if (nextIndex >= this.waypoints.Count)
				{
					nextIndex = 0;
				}

				w.NextWaypoint = this.waypoints [nextIndex];
			}
		}
	}
	
	public void RemoveWaypoint(Waypoint waypoint)
	{
		// DestroyImmediate leaves a null in the list, which UpdateList then strips before
		// relinking.
		DestroyImmediate (waypoint.gameObject);
		UpdateList ();
	}
	
	/// <summary>
	/// Create new waypoint. There are two options - when you give argument currentWaypoint - it creates new
	/// between current and next one.
	/// If there is no current waypoint, new one is created at same position with this waypoints object.
	/// </summary>
	public Waypoint CreateNewWaypoint(Waypoint currentWaypoint = null, bool next = true)
	{
		GameObject go = new GameObject ();
		go.name = "Waypoint new";

		go.transform.parent = this.gameObject.transform;
		go.transform.localPosition = new Vector3 (0, 0.0f, 0);

		Waypoint newWaypoint = go.AddComponent<Waypoint> ();

		newWaypoint.Path = this;

		//let's create a way in middle between current and next waypoint
		if (currentWaypoint != null)
		{
			int waypointIndex = 0;
			waypointIndex = waypoints.FindIndex (m => m == currentWaypoint);

			Vector3 nextPosition = Vector3.zero;
			int insertIndex = 0;
			if (next)
			{
				int index = waypointIndex + 1;
				insertIndex = index;
				// Inserting after the last waypoint appends, but the midpoint is taken toward the
				// first waypoint, closing the loop.
				if (index >= this.waypoints.Count)
				{
					index = 0;
				}
				nextPosition = this.waypoints [index].transform.position;	
			} else
			{
				int index = waypointIndex - 1;
				insertIndex = waypointIndex;
				if (index < 0)
				{
					index = this.waypoints.Count - 1;
				}
				nextPosition = this.waypoints [index].transform.position;	
			}

			Vector3 directionVector = nextPosition - currentWaypoint.transform.position;

			Vector3 finalDir = directionVector * 0.5f;

			go.transform.position =  currentWaypoint.transform.position + finalDir;

			if (insertIndex < waypoints.Count)
			{
				waypoints.Insert (insertIndex, newWaypoint);
			} else
			{
				waypoints.Add (newWaypoint);
			}

		} else
		{//Could throw expception... insert by last index.
			this.waypoints.Add (newWaypoint);
		}


		// Relinks so neighbour references match the new list order.
		this.UpdateLinks ();
		return newWaypoint;
	}
}

/*
 * A single node of a waypoint path, holding editor-tuned behaviour values, its previous and next
 * neighbours on its path, and two-way links to other waypoints. CalculateNextWaypoint picks where
 * to go after this node: a random linked waypoint, or the path neighbour in the path's current
 * direction, and it may flip that direction for the whole path. Gizmos draw the links in the
 * editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public bool wait;
	[Range(0.1f, 20)]
	public float howCloseToGo = 3.0f;
	[Range(0.0f, 50.0f)]
	public float waitTimeMax = 5.0f;
	[Range(0,100)]
	public float TurnAroundChance = 0;
	[Range(0,100)]
	public float LinkedPathChance = 50.0f;
	public AnimationTypes animation = AnimationTypes.Idle;
	public bool TurnToDirection;

	[HideInInspector]
	public Waypoints Path;

	[HideInInspector]
	public Waypoint NextWaypoint;
	[HideInInspector]
	public Waypoint EarlierWaypoint;

	[HideInInspector]
	[SerializeField]
	public List<Waypoint> AdditionalWaypoints;


	void Reset()
	{
		Debug.Log ("Reset called");
		animation = AnimationTypes.Idle;
		AdditionalWaypoints = new List<Waypoint> ();
	}

	/// <summary>
	/// Links are kept symmetric: each side is added to the other's list, then both lists are
	/// rebuilt with Distinct, so linking the same pair twice leaves one entry on each side. Both
	/// lists must be non-null.
	/// </summary>
	public void AddAdditionalLink(Waypoint wp)
	{
		AdditionalWaypoints.Add (wp);
		wp.AdditionalWaypoints.Add (this);

		this.AdditionalWaypoints = AdditionalWaypoints.Distinct().ToList();
		wp.AdditionalWaypoints = wp.AdditionalWaypoints.Distinct().ToList();
	}

	public void RemoveAllAdditionalLinks()
	{
        foreach(Waypoint wp in this.AdditionalWaypoints)
        {
            if(wp != null)
            {
                wp.AdditionalWaypoints.Remove(this);
            }
        }
		AdditionalWaypoints.Clear ();
	}

	public void RemoveIncorrectValues()
	{
		this.AdditionalWaypoints = this.AdditionalWaypoints.Distinct().ToList();
		List<Waypoint> newList = new List<Waypoint> ();

        for (int wi = 0; wi < AdditionalWaypoints.Count; wi++)
		{
            Waypoint w = AdditionalWaypoints [wi];
			if (w != null)
			{
				newList.Add (w);
			}
		}

		AdditionalWaypoints = newList;
	}

	/// <summary>
	/// With LinkedPathChance 50, a roll of 30 picks uniformly among non-null links other than
	/// lastWaypoint; if the roll fails or every link is excluded, it falls back to the path. The
	/// turn-around roll flips direction on the shared Waypoints for every waypoint of that path,
	/// and only then is EarlierWaypoint or NextWaypoint chosen.
	/// </summary>
	public Waypoint CalculateNextWaypoint(Waypoint lastWaypoint)
	{
		if (AdditionalWaypoints != null && AdditionalWaypoints.Count > 0 && UnityEngine.Random.Range (0.0f, 100.0f) < LinkedPathChance)
		{
			List<Waypoint> waypoints = new List<Waypoint> ();

            foreach(Waypoint w in AdditionalWaypoints)
            {
				if(w != null && w != lastWaypoint)
				{
					waypoints.Add (w);
                }
			}
            
            if(waypoints.Count > 0)
            {
                // The int overload excludes its upper bound, so index stays within 0..Count-1.
                int index = UnityEngine.Random.Range(0, waypoints.Count);
                return waypoints[index];
            }
		}
			
		if(UnityEngine.Random.Range(0.0f,100.0f) < this.TurnAroundChance)
		{//lets turn around 
			this.Path.ChangeDirection ();
		}

		if (this.EarlierWaypoint != null && this.Path.BackwardDirection)
		{
			return this.EarlierWaypoint;
		}	
		return NextWaypoint;
	}




	/// <summary>
	/// DEBUG PART / WAYPOINT SPECIFIC
	/// </summary>
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.gray;
		Gizmos.DrawSphere (this.transform.position, 0.6f);

		if (this.EarlierWaypoint != null)
		{
			Gizmos.DrawLine (this.transform.position, this.EarlierWaypoint.transform.position);
		}

		if (NextWaypoint != null) {
			float offset = 0.1f;
			Gizmos.DrawLine(this.transform.position + this.transform.right*offset, NextWaypoint.transform.position + this.transform.right*offset);
		}

		if (AdditionalWaypoints != null)
		{
			Color c = Gizmos.color;
			Gizmos.color = Color.green;
			foreach (Waypoint w in AdditionalWaypoints)
			{
				if (w == null)
					continue;
				float offset = 0.1f;
				Gizmos.DrawLine (this.transform.position + (this.transform.right*offset), w.transform.position - (this.transform.right*offset));

			}
			Gizmos.color = c;
		}

		if (this.TurnToDirection)
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawRay (this.transform.position, this.transform.forward * 2.0f);
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere (this.transform.position, 0.8f);
	}



}

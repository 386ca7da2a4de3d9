/*
 * Holds one pathfinding request's state (task, leader, target, path and flags) and copies its path
 * point by point, so each list holds its own new PathPoint objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskPathfindingDetails
{
    public List<PathPoint> path = new List<PathPoint>();
    public UnitTasks task = UnitTasks.Move;
    public Unit leader;
    public Vector3 endtarget = Vector3.zero;
    public Vector3 leaderStartPosition = Vector3.zero;
    public bool finishedFindingPath;
    public bool stop;
    public int id;

    public List<PathPoint> GetClonedPath()
    {
        List<PathPoint> clonedPath = new List<PathPoint>();

        foreach(var pathPoint in path)
        {
            var point = new PathPoint();
            point.Clone(pathPoint);

            clonedPath.Add(point);
        }

        return clonedPath;
    }

    public void AddClonedPath(ref List<PathPoint> leaderPath)
    {
        // Assigns a new list instead of clearing the old one, so any list handed out earlier keeps
        // its points.
        path = new List<PathPoint>();

        foreach(var pathPoint in leaderPath)
        {
            var point = new PathPoint();
            point.Clone(pathPoint);

            this.path.Add(point);
        }
    }
}

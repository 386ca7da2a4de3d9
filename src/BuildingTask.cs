/*
 * Abstract base for a unit of work on a building, exposing started and ended flags that only
 * subclasses can set.
 */
using UnityEngine;

public abstract class BuildingTask {
	public Building building;
	public bool started {get; protected set;}
	public bool ended {get; protected set;}
	public abstract void Start();
	public abstract void Run();
	public abstract void End();

	public BuildingTask(Building building){
		this.building = building;
		this.ended = false;
		this.started = false;
	}
}

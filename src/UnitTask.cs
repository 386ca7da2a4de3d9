/*
 * Base for unit tasks: holds the unit and the started and ended flags, which only subclasses set;
 * callers check ended.
 */
using UnityEngine;

public abstract class UnitTask
{
    public Unit unit;
    public bool started { get; protected set; }
    public bool ended { get; protected set; }

    public abstract void Start();
    public abstract void Run();
    public abstract void End();

    public UnitTask(Unit unit)
    {
        this.unit = unit;
        ended = false;
        started = false;
    }
}

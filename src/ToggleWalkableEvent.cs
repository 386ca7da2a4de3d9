/*
 * Makes the obstacle walkable; if it already is, firing leaves it untouched.
 */
using UnityEngine;

public class ToggleWalkableEvent : EventBase
{
    [SerializeField]
    private AStarObstacle block;

    public override void FireEvent()
    {
        if (!block.walkable)
        {

            block.ToggleWalkable();
            block.walkable = true;
        }
    }
}

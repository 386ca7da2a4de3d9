/*
 * Mirrors the current task of the Unit on this object into inspector-visible fields. It does this
 * once in Awake and again every frame in Update, so the active task and its attack-specific type
 * can be watched in the editor.
 */
using UnityEngine;

public class DebugTask : MonoBehaviour
{
    [SerializeField]
    public Unit unit;

    [SerializeField]
    public UnitTask task;

    [SerializeField]
    public RangedAttackTask rangedAttackTask;

    [SerializeField]
    public MeleeAttackTask meleeAttackTask;

    public void Awake()
    {
        this.unit = base.GetComponent<Unit>();
        this.task = this.unit.CurrentTask;
        if (this.task != null)
        {
            if (this.task is RangedAttackTask)
            {
                this.rangedAttackTask = (this.task as RangedAttackTask);
                // Returning here means a ranged task never reaches the melee check; a task of
                // neither kind only updates task.
                return;
            }
            if (this.task is MeleeAttackTask)
            {
                this.meleeAttackTask = (this.task as MeleeAttackTask);
            }
        }
    }

    public void Update()
    {
        // The typed fields are only ever overwritten, never cleared, so each one keeps the last
        // ranged or melee task after the unit moves on to another task.
        this.task = this.unit.CurrentTask;
        if (this.task != null)
        {
            if (this.task is RangedAttackTask)
            {
                this.rangedAttackTask = (this.task as RangedAttackTask);
                return;
            }
            if (this.task is MeleeAttackTask)
            {
                this.meleeAttackTask = (this.task as MeleeAttackTask);
            }
        }
    }
}

/*
 * Sends a unit to target's position as a move task and keeps playing until the unit has no tasks
 * left. The unit can come from unitSpawner, which replaces the assigned subject, and its speed and
 * movingToTarget flag may be overridden for the move and restored afterward. ApplyEffects
 * teleports it instead, except for two named keyframes when the level was loaded from a save.
 */
using System.Collections;
using UnityEngine;

public class KFMoveUnit : CutsceneKeyframe
{
    [SerializeField]
    private Unit subject;
    [SerializeField]
	private SpawnGO unitSpawner;
    [SerializeField]
    private Transform target;
    [SerializeField]
    private bool skipCollisionDetection;
    [SerializeField]
    private bool overrideUnitSpeed;
    [SerializeField]
    private float unitSpeed = 0.1f;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        if(unitSpawner != null)
        {
			GameObject gob = unitSpawner.GetOrSpawn();
			subject = gob.GetComponent<Unit> ();
        }

        float earlierUnitSpeed = subject.Speed;

        if (overrideUnitSpeed)
        {
            subject.Speed = unitSpeed;
        }

        bool earlierMovingToTarget = subject.movingToTarget;

        if (skipCollisionDetection)
        {
            subject.movingToTarget = true;
        }

        // The previous speed and flag were read before this task is added, so they can be restored
        // once HasTasks turns false.
        subject.AddTask(new MoveTask(subject, target.position), true);

        while (subject.HasTasks())
        {
            yield return null;
        }

        if(overrideUnitSpeed)
        {
            subject.Speed = earlierUnitSpeed;
        }

        if (skipCollisionDetection)
        {
            subject.movingToTarget = earlierMovingToTarget;
        }

        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        if (GameData.Instance.levelLoadedFromSave)
        {
            if(name == "MoveAwayFromPool" || name == "MoveAwayFromTheCave")
            {
                return;
            }
        }
        subject.transform.position = target.position;
        subject.Position = target.position;
    }
}

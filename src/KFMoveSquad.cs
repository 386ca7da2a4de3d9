/*
 * Orders unitGrouppi to move to target's position and keeps the keyframe playing until the group
 * reports no remaining tasks.
 */
using System.Collections;
using UnityEngine;

public class KFMoveSquad : CutsceneKeyframe
{
    [SerializeField]
    private UnitGroup unitGrouppi;
    [SerializeField]
	private SpawnGO unitSpawner;
    [SerializeField]
    private Transform target;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        unitGrouppi.AddMoveTask(target.position, false,false);
        while (unitGrouppi.HasTasks())
        {
            yield return null;
        }

        IsPlaying = false;
    }
}

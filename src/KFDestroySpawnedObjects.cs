/*
 * Destroys the object that each listed SpawnGO currently reports as spawned, in both Do and
 * ApplyEffects. Spawners without a spawned object are left alone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KFDestroySpawnedObjects : CutsceneKeyframe {

	[SerializeField] private List<SpawnGO> spawners;

	public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
	{
		IsPlaying = true;
		
		foreach (var spawner in spawners)
		{
			if (spawner.SpawnedObject != null)
			{
				Destroy(spawner.SpawnedObject);
			}
		}
		
		IsPlaying = false;
		
		yield break;
	}

	public override void ApplyEffects()
	{
		foreach (var spawner in spawners)
		{
			if (spawner.SpawnedObject != null)
			{
				Destroy(spawner.SpawnedObject);
			}
		}
	}
}

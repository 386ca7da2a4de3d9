/*
 * Activates or deactivates a list of game objects after an optional start delay, pausing between
 * objects by the matching entry in waitTimes. ApplyEffects sets the same state at once, with no
 * waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KFActivateObjects : CutsceneKeyframe {
    [SerializeField] private List<GameObject> objects;
    [SerializeField] private bool deactivate;
	[SerializeField] private float startDelay;
	[SerializeField] private List<float> waitTimes;
	[SerializeField] private bool forceLoad;
	/// <summary>
	/// Reset at the start of each Do, so every run indexes waitTimes from the beginning.
	/// </summary>
	private int indx;

	public bool Deactivate { 
		get { return deactivate; } 	
	}

	public bool ForceLoad {
		get {return forceLoad; }
	}

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;
		indx = 0;

		if (startDelay > 0)
		{
			yield return new WaitForSeconds(startDelay);
		}
        foreach (var obj in objects)
        {
            obj.SetActive(!deactivate);
			// A non-empty waitTimes needs one entry per object. For example, three objects with
			// waits {1, 2, 0.5} pause 1 second after the first, 2 after the second and 0.5 after
			// the last.
			if (waitTimes.Count > 0)
			{
				yield return new WaitForSeconds(waitTimes[indx]);
				indx++;
			}

        }

        IsPlaying = false;

        yield return 0;
    }

    public override void ApplyEffects()
    {
        foreach (var obj in objects)
        {
            obj.SetActive(!deactivate);
        }
    }
}

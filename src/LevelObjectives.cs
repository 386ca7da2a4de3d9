/*
 * Tracks the level's objectives, keeps done and not-done lists, and treats the first unfinished
 * objective in list order as the active one. Awake sets the singleton and fills the not-done list.
 * Start restores saved progress. Update recomputes completion every frame, counts newly finished
 * objectives into the save, and switches effects and raises LevelObjectiveChanged when the active
 * objective changes. ObjectiveGUI reads the not-done list to show the active objective's text.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelObjectives : MonoBehaviour {
	public static LevelObjectives Instance{ get; private set; }
	public List<Objective> objectives;
	public List<Objective> doneObjectives{ get; private set; }
	public List<Objective> notDoneObjectives{ get; private set; }
	public delegate void LevelObjectiveChangedHandler(Objective lastObjective, Objective newObjective);
	public event LevelObjectiveChangedHandler LevelObjectiveChanged;

	private void Awake()
	{
		doneObjectives = new List<Objective>();
		// objectives must be assigned before Awake, since it is copied here to start the not-done
		// list.
		notDoneObjectives = new List<Objective>(objectives);
		Instance = this;
	}

	/// <summary>
	/// Builds a fresh list on each call; CheckIsDone also updates each objective's isDone flag.
	/// </summary>
	public List<Objective> GetDoneObjectives()
    {
		List<Objective> donedObjectives = new List<Objective>();
		for (int i = 0; i < objectives.Count; i++)
		{
			if (objectives[i].CheckIsDone())
            {
				donedObjectives.Add(objectives[i]);
            }
		}
		return donedObjectives;
    }

	void Start()
	{
		if (PermanentInfo.instance != null && PermanentInfo.instance.loadedFromSave) {
			Debug.Log ("Loaded objectives " + SaveMenu.instance.doneObjAmount);
			// The save stores only a count, so the first doneObjAmount objectives in list order
			// are force-completed; restoring a count of 2 completes the first two objectives.
			for (int i = 0; i < SaveMenu.instance.doneObjAmount; i++) {
				objectives [i].SetComplete (true);
			}
			doneObjectives.Clear ();
			notDoneObjectives.Clear ();
			for (int i = 0; i < objectives.Count; i++) {
				Objective objective = objectives [i];
				if (objective.CheckIsDone ()) {
					doneObjectives.Add (objective);
					// Marking restored objectives as added keeps Update from counting them again
					// in doneObjAmount.
					objective.objectiveAdded = true;
				} else {
					notDoneObjectives.Add (objective);
				}
			}
		}
	}

	void Update()
	{
		Objective lastObjective = null;
		if (notDoneObjectives.Count > 0)
		{
			lastObjective = notDoneObjectives[0];
		}
		// The not-done list is rebuilt every frame, while doneObjectives only grows and each
		// objective is added to it once.
		notDoneObjectives.Clear();
		for (int i = 0; i < objectives.Count; i++)
		{
			Objective objective = objectives[i];
			if (objective.CheckIsDone())
			{
				if(!objective.objectiveAdded && !doneObjectives.Contains(objective))
                {
					doneObjectives.Add(objective);
					objective.objectiveAdded = true;
					Debug.Log("Objective completed --------------------------- " + objective.name);

					if (PermanentInfo.instance != null) {
						// Counts each completion into the save total exactly once, because
						// objectiveAdded is set just before.
						SaveMenu.instance.doneObjAmount++;
					}
				}
			}
			else
			{
				notDoneObjectives.Add(objective);
			}
		}
		Objective newObjective = null;
		if (notDoneObjectives.Count > 0)
        {
			newObjective = notDoneObjectives[0];
        }

		// With objectives A, B and C, finishing A changes the active objective from A to B, so A's
		// effects turn off, B's turn on, and the event reports (A, B). When everything is done,
		// the new objective is null.
		if(lastObjective != newObjective)
        {
			if (lastObjective != null)
				lastObjective.activeObjectiveEffectsOn(false);

			if (newObjective != null)
				newObjective.activeObjectiveEffectsOn(true);

			if (LevelObjectiveChanged != null)
				LevelObjectiveChanged(lastObjective, newObjective);
		}
	}


}

/// <summary>
/// One objective: its conditions, its effects shown while it is active, and an optional timer whose
/// values ObjectiveGUI uses for a countdown.
/// </summary>
[System.Serializable]
public class Objective
{
	[SerializeField]
	public ObjectiveType type = ObjectiveType.main;
	[SerializeField]
	public string name;
	[SerializeField, Multiline]
	public string description;
	[HideInInspector]
	public bool isDone;
	[SerializeField]
	public List<EventConditionBase> conditions = new List<EventConditionBase>();
	[SerializeField]
	public List<GameObject> activeObjectiveEffects = new List<GameObject>();

	[SerializeField]
	public TimePastCondition timer;

	[HideInInspector,System.NonSerialized]
	public bool objectiveAdded = false;

	/// <summary>
	/// Once SetComplete(true) is called, this flag overrides the conditions until
	/// SetComplete(false) is called.
	/// </summary>
	bool forceComplete = false;

    public void SetComplete(bool complete = true)
    {
		forceComplete = complete;
    }

	/// <summary>
	/// Null conditions are skipped and an empty list counts as done, so an objective with no
	/// conditions finishes immediately.
	/// </summary>
	public bool CheckIsDone()
	{
		if(forceComplete)
        {
			isDone = true;
			return true;
        }

		bool done = true;
		foreach ( EventConditionBase e in conditions)
		{
			if (e == null)
				continue;

			if(!e.IsOk())
			{
				done = false;
				break;
			}
		}
		isDone = done;
		return done;
	}

	public void activeObjectiveEffectsOn(bool on)
    {
		foreach (GameObject g in activeObjectiveEffects)
		{
			g.SetActive(on);
		}
	}
}

/// <summary>
/// Shows only the first unfinished objective, because the counter check allows a single pass
/// through the loop body.
/// </summary>
public class ObjectiveGUI : MonoBehaviour {
    public LevelObjectives levelObjectives;
	
	public void Update() {

		string guiText = "";

		int mainObjectiveAmount = 0;
		int sideObjectiveAmount = 0;

		foreach (Objective o in levelObjectives.notDoneObjectives) {
			if(mainObjectiveAmount + sideObjectiveAmount < 1)
			{
				if (o.timer != null && o.timer.timeWhenStartedTimer != 0)
				{
					// Remaining seconds are start plus required time, minus loadedTime and time
					// since level load. A timer started at 10 with 120 required, loadedTime 0 and
					// 45 seconds elapsed gives 85 seconds, shown as 01:25.
					int seconds = (int)(o.timer.timeWhenStartedTimer + o.timer.TimeRequiredToTrigger - o.timer.loadedTime - Time.timeSinceLevelLoad);
					int minutes = seconds / 60;
					// The seconds part is set to zero once the remaining time is not positive.
					int secondsLeft = (seconds > 0) ? seconds - 60 * minutes : 0;
					guiText += "\n";
					guiText += ((minutes < 10) ? "0" + (minutes.ToString()) : minutes.ToString()) + ":"
						+ ((secondsLeft < 10) ? "0" + secondsLeft.ToString() : secondsLeft.ToString());
				}
				guiText += "\n";
				// Uses the italic tag, so the text component must render rich text.
				guiText += "<i>" + o.description + "</i>";
				guiText += "\n\n";
				if (o.type == ObjectiveType.main)
					mainObjectiveAmount++;
				else
					sideObjectiveAmount++;
			}
		}
		
		ObjectiveTextScript.SetText (guiText);
	}
}

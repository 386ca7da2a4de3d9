/*
 * When a level is loaded from a save, Start copies each saved attack-task record onto the
 * preplaced task at the same list index. Start runs after every Awake has registered the static
 * instance. Entries past the end of the saved array keep their scene values, and null entries are
 * skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedAIAttackTasksList : MonoBehaviour
{
    public List<AITaskMono> placedAIAttackTasks = new List<AITaskMono>();

    public static PreplacedAIAttackTasksList instance;
    [HideInInspector]
    public SavedPreplacedAIAttackTask[] loadedAIAttackTasks;

    void Awake()
    {
        instance = this;
    }
    
    private void Start()
    {
        if (PermanentInfo.instance != null)
        {
            if (PermanentInfo.instance.loadedFromSave)
            {
                loadedAIAttackTasks = SaveMenu.instance.preplacedAIAttackTasks;
                for (int i = 0; i < placedAIAttackTasks.Count; i++)
                {
                    AITaskMono aiAttackTask = placedAIAttackTasks[i];
                    if (aiAttackTask != null)
                    {
                        if (i < loadedAIAttackTasks.Length)
                        {
                            // The task must be an AIAttackTask; for any other task kind the
                            // as-cast gives null.
                            AIAttackTask attackTask = aiAttackTask.Task as AIAttackTask;
                            SavedPreplacedAIAttackTask stats = loadedAIAttackTasks[i];
                            attackTask.finishedBuildingUnits = stats.finishedBuildingUnits;
                            // Saved times are offsets; adding Time.fixedTime makes them absolute,
                            // so a saved 12 at fixedTime 3 gives a restart time of 15.
                            attackTask.restartTime = Time.fixedTime + stats.restartTime;
                            attackTask.nextRallyPoint = stats.nextRallyPoint;
                            attackTask.timeBeforeNextRallyPoint = Time.fixedTime + stats.timeBeforeNextRallyPoint;
                            attackTask.continueToWitchHunt = stats.continueToWitchHunt;
                            attackTask.loadedUnitAmount = stats.unitAmount;
                            attackTask.loadedUnitTypes = stats.unitTypes;
                            attackTask.loaded = true;
                        }
                    }
                }
            }
        }
    }
}

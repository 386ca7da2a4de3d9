/*
 * Base ScriptableObject for AI tasks, whose subclasses override StartTask, FireEvent and Status.
 * status, AI and subTasks are NonSerialized, so of these fields only type and continueToNextTask
 * are saved with the asset.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AITaskBase: ScriptableObject
{
    [SerializeField]
    public AITaskTypes type;
    [System.NonSerialized]
    [HideInInspector]
    protected AITaskStatusEnum status;
    [HideInInspector]
    [System.NonSerialized]
    public CampaignAI AI;
    [HideInInspector]
    [System.NonSerialized]
    public List<AITaskBase> subTasks = new List<AITaskBase>();
    [SerializeField]
    public bool continueToNextTask;

    public virtual void StartTask()
    {

    }
    public virtual void FireEvent()
    {

    }
    public virtual AITaskStatusEnum Status()
    {
        return status;
    }
}

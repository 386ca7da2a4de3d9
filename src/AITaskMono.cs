/*
 * Wraps a serialized AITaskBase so that a scene component can start the task, fire its event, and
 * read or set its type, sub-tasks, AI and continue flag. Every member forwards to Task when one is
 * assigned. Without a task, reads return a fixed default and writes are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class AITaskMono: MonoBehaviour
{
	[SerializeField]
	public AITaskBase Task;

	public void StartTask()
	{
		if (Task != null)
		{
			Task.StartTask();
		}
	}

	public void FireEvent()
	{
		if (Task != null)
		{
			Task.FireEvent();
		}
	}

	public AITaskStatusEnum Status()
	{
		if (Task != null)
		{
			return Task.Status();
		}
		// With no task assigned, the status reads as Frozen.
		return AITaskStatusEnum.Frozen;
	}

	public AITaskTypes type
	{
		get
		{
			if (Task != null)
			{
				return Task.type;
			}
			// With no task assigned, the getter reports MoveTask.
			return AITaskTypes.MoveTask;
		}
		set
		{
			if (Task != null)
			{
				Task.type = value;
			}
		}
	}

	public List<AITaskBase> subTasks
	{
		get
		{
			if (Task != null)
			{
				return Task.subTasks;
			}
			return null;
		}
		set
		{
			if (Task != null)
			{
				Task.subTasks = value;
			}
		}
	}

	public CampaignAI AI
	{
		get
		{
			if (Task != null)
			{
				return Task.AI;
			}
			return null;
		}
		set
		{
			if (Task != null)
			{
				Task.AI = value;
			}
		}
	}

	public bool ContinueToNextTask
	{
		get
		{
			return Task != null && Task.continueToNextTask;
		}
		set
		{
			if (Task != null)
			{
				Task.continueToNextTask = value;
			}
		}
	}

}

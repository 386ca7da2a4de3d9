/*
 * Shows the tool object that matches the unit's current task and hides the others. Start gathers
 * the default tool and every distinct non-null task tool. FixedUpdate polls the unit's task and
 * changes visibility only when the task differs from the last one seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes objects on Unit to be active or unactive depending on the task.
/// </summary>
public class UnitToolChanger : MonoBehaviour
{
    [Serializable]
    public struct TaskTool
    {
        public UnitTasks task;
        public GameObject tool;
    }

    public List<TaskTool> tasks;
    public GameObject defaultTool;
    public Unit unit;
    UnitTasks previousTask;

    List<GameObject> tools;

    void Start()
    {
        tools = new List<GameObject>();
        if (defaultTool != null)
        {
            tools.Add(defaultTool);
        }
        for (int i = 0; i < tasks.Count; i++)
        {
            if (tasks[i].tool == null)
                continue;
            bool containsToolInList = false;
            for (int j = 0; j < tools.Count; j++)
            {
                if (tools[j] == tasks[i].tool)
                {
                    containsToolInList = true;
                    break;
                }
            }
            if (!containsToolInList)
            {
                tools.Add(tasks[i].tool);
            }
        }
    }
	
	void FixedUpdate()
    {
        UnitTasks newTask = unit.CheckTask();
        // previousTask starts at the enum's default value, so a first task equal to that value
        // leaves the tools as they were in the scene.
        if(newTask == previousTask)
        {
            return;
        }
        previousTask = newTask;

		for (int i = 0; i < tools.Count; i++) {
			tools[i].SetActive(false);
		}
		
		bool isTaskFound = false;
		for (int i = 0; i < tasks.Count; i++)
        {
            if(tasks[i].task == newTask)
            {
                // Only the first entry for a task is used; if its tool is null, no tool is shown
                // and the default stays hidden.
                if(tasks[i].tool != null)
                {
                    tasks[i].tool.SetActive(true);
                }
                isTaskFound = true;
                break;
            }
        }

        if(!isTaskFound && defaultTool != null)
        {
            defaultTool.SetActive(true);
        }
    }
}

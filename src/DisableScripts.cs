/*
 * Keeps a list of scripts switched off while a level starts. EnableScripts turns each surviving
 * one back on, clears the list, marks the level initialized and resets Time.timeScale to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableScripts : MonoBehaviour
{
    public List<MonoBehaviour> disabledScripts;

    void Awake()
    {
        if (!enabled)
            return;
        GameData.Instance.levelInitialized = true;
    }

    public void EnableScripts()
    {
        Debug.Log("Enabling scripts!");

        for (int i = 0; i < disabledScripts.Count; i++)
        {
            if (disabledScripts[i])
                disabledScripts[i].enabled = true;
        }

        Debug.Log("Scripts should be enabled now.");

        disabledScripts.Clear();
        GameData.Instance.levelInitialized = true;

        Time.timeScale = 1.0f;
    }
}

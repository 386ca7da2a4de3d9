/*
 * Shows buff icons for the first unit of the selected group, each icon group holding a sprite, a
 * stack count and a fill-timer mesh. Start gives every group's FillTimer a quad mesh and material;
 * each Update calls CheckBuffs, which clears all icons and refills them, first from the unit's
 * built-in flags and then from its effects list. The status, currentStatus and names arrays run in
 * parallel, and CheckTimer supplies the fill values for flag-based buffs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuffIconGUI : MonoBehaviour
{
    public Interface gui;
    public InterfaceObject buffIcons;
    public static BuffIconGUI instance;
   
    Unit selectedUnit;

    int buffAmount;
    public bool[] status = new bool[2];
    public bool[] currentStatus = new bool[2];
    public string[] names = new string[2] { "queenAura", "healing" };
    
    float timeMax;
    float timeCurrent;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        buffIcons.SetGroups(10, false);

        foreach(var g in buffIcons.groups)
        {
            var fillTimer = g.interfaceObjectsByName["FillTimer"];
            var meshFilter = fillTimer.gameObject.AddComponent<MeshFilter>();
            var meshRenderer = fillTimer.gameObject.AddComponent<MeshRenderer>();
            meshFilter.mesh = Resources.Load("Quad", typeof(Mesh)) as Mesh;
            // Reading meshRenderer.material gives this renderer its own material instance, so each
            // icon's cutoff can change without affecting the others.
            meshRenderer.material = Resources.Load("LifeBar") as Material;
            meshRenderer.material.SetFloat("_CutOff", 1f);
        }
    }

    void Update()
    {
        // CheckBuffs runs first because it sets selectedUnit, which the key check below depends
        // on.
        CheckBuffs();
        if (Input.GetKeyDown(KeyCode.M) && selectedUnit != null)
        {
            var effectObject = Instantiate(Resources.Load("Prefabs/UnitEffect")) as GameObject;
            effectObject.GetComponent<UnitEffects>().Initialize(EffectType.poison, 10, 2, null, selectedUnit);;
            Debug.Log("GETINHERE");
        }
    }

    public void CheckBuffs()
    {
        selectedUnit = UnitSelection.selectedGroup != null ?  UnitSelection.selectedGroup.Units[0] : null;

        if (selectedUnit != null)
        {
            // Icons are cleared each frame and rebuilt below; this call also copies the previous
            // frame's flags into currentStatus.
            ResetBuffs(); //Resets buff icons to "invisible(none buff)"

            if (selectedUnit.buffedByAura)
            {
                status[0] = true;
            }
            else {
                status[0] = false;
            }

            if (selectedUnit.inHealing)
            {
                status[1] = true;
            }
            else
            {
                status[1] = false;
            }

            // If a flag changed, ResetBuffs runs again to copy in the new flags; for example, when
            // the aura turns on, currentStatus[0] is still false after the first reset, so the
            // mismatch copies in true before drawing.
            for (int i = 0; i < status.Length; i++)
            {
                if (status[i] != currentStatus[i])
                {
                    ResetBuffs();
                    break;
                }
            }

            //Buffs built into the Hive-Mind Interface/Unit script
            buffAmount = 0;

            for (int i = 0; i < currentStatus.Length; i++)
            {
                if (currentStatus[i])
                {
                    // buffAmount is the next free slot, so flag buffs fill slots from 0 and
                    // effects follow them; the total must not exceed the number of groups.
                    InterfaceGroup group = buffIcons.groups[buffAmount];
                    InterfaceObject buff = group.interfaceObjectsByName["Buff"];
                    InterfaceObject timer = group.interfaceObjectsByName["FillTimer"];
                    group.interfaceObjectsByName["Stacks"].Text = "";

                    timer.transform.localPosition = new Vector3(timer.Offset.x, 0, 0.1f);
                    buff.SpriteName = "scalesCommandHunter";
                    buff.tooltip = names[i];

                    // Cutoff is the elapsed fraction, computed from CheckTimer's maximum and
                    // remaining time for this name.
                    timer.gameObject.GetComponent<MeshRenderer>().material.SetFloat("_Cutoff",Mathf.InverseLerp(CheckTimer(names[i],true),0,CheckTimer(names[i],false)));
                    buffAmount++;
                }

            }

            //Buffs that are stored in the Unit Effect Link List
            foreach (var effect in selectedUnit.effects)
            {
                if (effect != null)
                {
                    InterfaceGroup group = buffIcons.groups[buffAmount];
                    InterfaceObject buff = group.interfaceObjectsByName["Buff"];
                    InterfaceObject timer = group.interfaceObjectsByName["FillTimer"];
                    timer.transform.localPosition = new Vector3(timer.Offset.x, 0, 0.1f);
                    InterfaceObject stack = group.interfaceObjectsByName["Stacks"];
                    // Only counts above one show as text, so 3 stacks show "3" and a single stack
                    // shows nothing.
                    if (effect.stacks > 1)
                    {
                        stack.Text = effect.stacks + "";
                    }
                    else
                    {
                        stack.Text = "";
                    }

                    buff.SpriteName = "scalesCommandHunter";
                    buff.tooltip = effect.name;

                    // InverseLerp(max, 0, remaining) gives the elapsed fraction: durationMax 10
                    // and durationRemaining 4 give (4-10)/(0-10) = 0.6, rising to 1 as the effect
                    // runs out.
                    timer.gameObject.GetComponent<MeshRenderer>().material.SetFloat("_Cutoff", Mathf.InverseLerp(effect.durationMax, 0, effect.durationRemaining));
                    buffAmount++;
                }
            }
        }
        else //if no units are selected buff icons should be reset
        {
            foreach (var group in buffIcons.groups)
            {
                var icon = group.interfaceObjectsByName["Buff"];
                if (icon.SpriteName != "invisible") {
                    icon.SpriteName = "invisible";
                    icon.tooltip = "";
                   
                }

                group.interfaceObjectsByName["FillTimer"].gameObject.GetComponent<MeshRenderer>().material.SetFloat("_Cutoff", 1.0f);
                group.interfaceObjectsByName["Stacks"].Text = "";
            }
        }
    }

    /// <summary>
    /// Syncs currentStatus to status, then blanks every group: no sprite, no tooltip, cutoff 1 and
    /// empty stacks.
    /// </summary>
    public void ResetBuffs()
    {
        for(int i = 0; i < status.Length; i++)
        {
            currentStatus[i] = status[i];
        }

            foreach (var group in buffIcons.groups)
            {
                var icon = group.interfaceObjectsByName["Buff"];
            
                icon.SpriteName = "invisible";
                icon.tooltip = "";
                group.interfaceObjectsByName["FillTimer"].gameObject.GetComponent<MeshRenderer>().material.SetFloat("_Cutoff", 1.0f);
                group.interfaceObjectsByName["Stacks"].Text = "";
            }
    }

    /// <summary>
    /// Stores times in the shared timeMax and timeCurrent fields and returns the maximum when max
    /// is true, else the remaining time; only "poisoned" reads the unit's timers, and any other
    /// name yields 0.
    /// </summary>
    public float CheckTimer(string buffName, bool max)
    {
        if (buffName == "poisoned")
        {
            timeMax = selectedUnit.poisonedTime;
            timeCurrent = selectedUnit.poisonedTimeLeft;
        }
        else
        {
            timeMax = 0;
            timeCurrent = 0;
        }

        if (max)
        {
            return timeMax;
        }
        else
        {
            return timeCurrent;
        }


    }
}

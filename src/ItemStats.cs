/*
 * Turns an equippable item in the world into something a unit can collect. It builds a rich-text
 * stats summary and shows a floating name label. Right-clicking its collider claims it for the
 * nearest living selected unit of player 0. Once that unit's group is within 12, the item is added
 * to EquipsInventory and parked at y = -100. On scene load that y value separates collected items
 * from ones still lying in the level: collected items are hidden and the others get their labels
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ItemStats : MonoBehaviour
{
    public ItemRarity itemRarity;
    public ItemType itemType;
    public string itemName;
    public string itemFullName;
    public string itemDescription;
    [HideInInspector]
    public string stats;

    /// <summary>
    /// Position in EquipsInventory's list; the drag code reads it to remove and insert items.
    /// </summary>
    [HideInInspector]
    public int slot;
    public int attackplus;
    public int defplus;
    public int hpplus;
    public int armorPierce;
    public int lifeLeech;
    public int critChance;
    public int poisonChance;
    public int maimChance;
    public int cleaveChance;
    public int dodgeChance;
    public int blockAmount;
    public int thornsAmount;
    public int itemAmount;
    public int dnaAmount;
    public Image icon;

    private Transform myTransform;
    private bool clicked;
    private Unit theUnit;

    public ItemNameGUI itemNameGUI;

    void Start()
    {
        myTransform = transform;

        // The stats text starts with the type name on its own line unless the type is Trash.
        if (itemType != ItemType.Trash)
        {
            stats += itemType + "\n";
        }
        // Health, attack and defense show green with a plus sign when positive and red when
        // negative; for example, hpplus of -3 adds -3 Health in red. Zero adds nothing.
        if (hpplus > 0 || hpplus < 0)
        {
            if (hpplus > 0)
            {
                stats += "<#36c12a>" + "+" + hpplus + "</color> Health\n";
            }
            else
            {
                stats += "<#c12a2a>" + hpplus + "</color> Health\n";
            }
                
        }
        if (attackplus > 0 || attackplus < 0)
        {
            if (attackplus > 0)
            {
                stats += "<#36c12a>" + "+" + attackplus + "</color> Attack\n";
            }
            else
            {
                stats += "<#c12a2a>" + attackplus + "</color> Attack\n";
            }
        }
        if (defplus > 0 || defplus < 0)
        {
            if (defplus > 0)
            {
                stats += "<#36c12a>" + "+" + defplus + "</color> Defense\n";
            }
            else
            {
                stats += "<#c12a2a>" + defplus + "</color> Defense\n";
            }
        }
        // The remaining stats appear only when positive, always in green; zero and negative values
        // are left out.
        if (armorPierce > 0)
        {
            stats += "<#36c12a>" + "+" + armorPierce + "</color> Armor Pierce\n";
        }
        if (lifeLeech > 0)
        {
            stats += "<#36c12a>" + "+" + lifeLeech + "%</color> Life Leech\n";
        }
        if (critChance > 0)
        {
            stats += "<#36c12a>" + "+" + critChance + "%</color> critical strike chance\n";
        }
        if (poisonChance > 0)
        {
            stats += "<#36c12a>" + "+" + poisonChance + "%</color> chance to poison on hit\n";
        }
        if (maimChance > 0)
        {
            stats += "<#36c12a>" + "+" + maimChance + "%</color> chance to maim on hit\n";
        }
        if (cleaveChance > 0)
        {
            stats += "<#36c12a>" + "+" + cleaveChance + "%</color> chance to inflict area damage\n";
        }
        if (dodgeChance > 0)
        {
            stats += "<#36c12a>" + "+" + dodgeChance + "%</color> chance to dodge attacks\n";
        }
        if (blockAmount > 0)
        {
            // The block line always states a 35% chance; only the blocked amount comes from
            // blockAmount.
            stats += "<#36c12a>" + "35%" + "</color> chance to block " + blockAmount + " damage\n";
        }
        if (thornsAmount > 0)
        {
            stats += "<#36c12a>" + thornsAmount + "</color> damage reflected when hit\n";
        }

        if (ItemNames.Instance != null)
        {
            itemNameGUI = gameObject.AddComponent<ItemNameGUI>();
            itemNameGUI.Initialize(this);
        }
    }

    void OnLevelLoading(Scene scene, LoadSceneMode sceneMode)
    {
        myTransform = transform;
        // y = -100 is where Update parks collected items, so such items drop their label reference
        // and hide their first child, returning only if that child was active.
        if (myTransform.localPosition.y == -100.0f || myTransform.position.y == -100.0f)
        {
            itemNameGUI = null;

            if (myTransform.GetChild(0) != null && myTransform.GetChild(0).gameObject.activeSelf)
            {
                myTransform.GetChild(0).gameObject.SetActive(false);
                return;
            }
        }
        else if (itemNameGUI == null || (itemNameGUI != null && itemNameGUI.itemName == null))
        {
            //Only works when leveling up since it's the only time that SavedGroupStats actually gets called before an item is picked up
            if (ItemNames.Instance != null)
            {
                Debug.Log("Initializing itemstats...");

                // An existing label component is reused and only a missing one is added; either
                // way it is initialized again.
                if (itemNameGUI == null)
                {
                    itemNameGUI = gameObject.AddComponent<ItemNameGUI>();
                }

                itemNameGUI.Initialize(this);
            }
        }
    }

    void Awake()
    {
        // Subscribing here and unsubscribing in OnDestroy keeps the static sceneLoaded event from
        // calling a destroyed item.
        SceneManager.sceneLoaded += OnLevelLoading;
    }

    void Update()
    {
        // While a level is loading, hover, pickup and label updates are all skipped.
        if (Application.isLoadingLevel)
            return;

        if (GetComponent<Collider>() != null && !Screen.lockCursor && Time.timeScale > 0.99f)
        {
            RaycastHit hit;

            // Hovering swaps the label's sprite between the two gradient names, but only when a
            // label exists.
            if (GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000) && itemNameGUI != null && itemNameGUI.itemName != null)
            {
                itemNameGUI.itemName.SpriteName = "Gradient5";
            }
            else if (itemNameGUI != null && itemNameGUI.itemName != null)
            {
                itemNameGUI.itemName.SpriteName = "Gradient2";
            }

            if (Input.GetMouseButtonDown(1) && GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000))
            {
                if (UnitSelection.selectedUnits.Count > 0 && UnitSelection.selectedUnits[0].GetComponent<Unit>() != null && UnitSelection.selectedUnits[0].GetComponent<Unit>().Player == 0)
                {
                    // As in ItemBase, the claim needs a player 0 selection, and the nearest living
                    // selected unit becomes the collector.
                    clicked = true;
                    float closestDis = float.MaxValue;


                    foreach (Unit unit in UnitSelection.selectedUnits)
                    {
                        float dis = Vector3.Distance(unit.transform.position, transform.position);

                        if (unit.Life > 0 && dis < closestDis)
                        {
                            closestDis = dis;
                            theUnit = unit;
                        }
                    }
                }
            }
            else if(Input.GetMouseButtonDown(1) && !GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000) && UnitSelection.selectedUnits.Contains(theUnit))
            {
                // Right-clicking off the item while the collector is still selected cancels the
                // claim.
                clicked = false;
            }
        }

        // myTransform is set in Start or on scene load. Collection needs the collector's group
        // within 12 units: a group 11 away collects, one 13 away waits.
        if (myTransform != null && clicked == true && theUnit != null && Vector3.Distance(theUnit.Group.transform.position, myTransform.position) < 12)
        {
            EquipsInventory.instance.AddItem(this);
            // The object stays alive; y = -100 is the marker OnLevelLoading checks.
            myTransform.position = new Vector3(0, -100f, 0);
            myTransform.GetChild(0).gameObject.SetActive(false);
            // The label is null when ItemNames.Instance was missing at Start.
            if (itemNameGUI != null)
            {
                itemNameGUI.SetActive(false);
                // The label is also taken out of the shared ItemNames list so that list no longer
                // tracks it.
                ItemNames.Instance.itemNames.Remove(itemNameGUI);
                itemNameGUI = null;
            }

            if (GetComponent<Collider>() != null)
            {
                GetComponent<Collider>().enabled = false;
            }

            GetComponent<AudioSource>().Play();
        }

        if (itemNameGUI != null)
        {

            // The label shows only when the item is away from the origin and no cutscene is
            // running; its health display is refreshed only while it is shown.
            bool inWorld = false;

            //If a cutscene is playing
            if (GameData.CutSceneIsPlaying())
            {
                itemNameGUI.SetActive(false);
                return;
            }

            if (myTransform.position != Vector3.zero)
            {
                inWorld = true;
            }

            itemNameGUI.SetActive(inWorld);

            if (inWorld)
            {
                itemNameGUI.UpdateHealth();
            }
        }
    }

    public void OnDestroy()
    {
        // Removes the label the same way pickup does, so a destroyed item leaves no entry in
        // ItemNames.
        if (itemNameGUI != null)
        {

            itemNameGUI.SetActive(false);
            ItemNames.Instance.itemNames.Remove(itemNameGUI);
            itemNameGUI = null;
        }

        SceneManager.sceneLoaded -= OnLevelLoading;
    }

}

public class SavedGroupStats : MonoBehaviour
{
    public int groupType;
    public int level;
    public int exp;
    public int player;
    public Vector3 position;
    public Vector3 rotation;
    public bool[] partOfControlGroup;
    /// <summary>
    /// The arrays start at fixed lengths: six equipment entries and five health values.
    /// </summary>
    public ItemStats[] savedEquips = new ItemStats[6];
    public float[] hps = new float[5];
    public Vector3 resourceGather;
}

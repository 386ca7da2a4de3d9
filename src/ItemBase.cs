/*
 * Makes a scene object clickable as either an inventory item or a mineral/food resource. Update
 * raycasts the mouse each frame. Plain items go straight into player 0's inventory. Range-limited
 * items are picked up only when the nearest living unit of that player is within 90. Resources are
 * claimed for the nearest living selected unit and collected once that unit's group comes within
 * 10. Every pickup moves the object to the origin, removes the active particle and, with
 * destroyOnPick, hides renderer and collider; item pickups also fire events and play sounds.
 * ItemLoaded recreates that end state when saved objects are restored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

public class ItemBase : MonoBehaviour
{
    public GameObject ActiveParticlePrefab;
    public List<GameObject> PickedParticlePrefab = new List<GameObject>();

    private GameObject activeParticle;
    private GameObject mineralFoodParticle;

    public AudioClip PickUpSound;
    public string name = "Item";
    public Color color = Color.white;

    public bool Item = true;
    public bool reqRange = false;

    public bool Minerals = false;
    public int MineralsAmount = 0;
    public bool Food = false;
    public int FoodAmount = 0;

    public bool destroyOnPick = false;

    public UnitTypes FoodType = UnitTypes.Turtle;

    public List<EventBase> eventsToTrigger = new List<EventBase>();

    [NonSerialized] [HideInInspector]
    public bool clicked;
    private Unit theUnit;
    private Transform myTransform;

    [NonSerialized] [HideInInspector]
    public bool loadedToInventory;


    public bool inInventory
    {
        get;
        set;
    }

    void Start()
    {
        myTransform = transform;

        if(ActiveParticlePrefab != null)
        {
            // An inactive particle object is switched on where it is and Start returns, so no
            // clone is made and no color tint is applied.
            if (!ActiveParticlePrefab.activeInHierarchy)
            {
                ActiveParticlePrefab.SetActive(true);
                return;
            }

            // The clone is parented to the item so it moves with it, and every child particle
            // system is tinted with color.
            activeParticle = Instantiate(ActiveParticlePrefab, transform.position, ActiveParticlePrefab.transform.rotation);
            activeParticle.transform.parent = transform;
            ParticleSystem[] systems = activeParticle.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem system in systems)
            {
                system.startColor = color;
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        // Items already held skip all click handling and collection.
        if (inInventory)
            return;

        // Clicks count only while the cursor is unlocked and time runs at about full speed, so
        // paused or slowed play ignores them.
        if (GetComponent<Collider>() != null && !Screen.lockCursor && Time.timeScale > 0.99f)
        {
            RaycastHit hit;

            // Either mouse button counts, raycast only against this object's own collider up to
            // 1000 units.
            if ((Input.GetMouseButtonDown(0) && GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000)) ||
                (Input.GetMouseButtonDown(1) && GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000)))
            {
                if (Item == true && !reqRange)
                {
                    GameData.players[0].inventory.AddItem(this);

                    // After pickup the object is parked at the origin instead of being destroyed.
                    transform.position = Vector3.zero;

                    if (eventsToTrigger.Count > 0)
                    {
                        foreach (EventBase ev in eventsToTrigger)
                        {
                            ev.FireEvent();
                        }
                    }

                    if (PickUpSound != null)
                    {
                        GetComponent<AudioSource>().PlayOneShot(PickUpSound, 1f);
                    }

                    if (GetComponent<AudioSource>() != null)
                        GetComponent<AudioSource>().Play();

                    Destroy(activeParticle);

                    if (destroyOnPick)
                    {
                        GetComponent<Renderer>().enabled = false;
                        GetComponent<Collider>().enabled = false;
                    }
                }

                if (Item == true && reqRange)
                {
                    // Picks the closest unit of player 0 whose Life is above zero; the distance
                    // test below uses that unit.
                    float closestDis = float.MaxValue;

                    foreach (Unit unit in GameData.players[0].GetUnits())
                    {
                        float dis = Vector3.Distance(unit.transform.position, transform.position);

                        if (unit.Life > 0 && dis < closestDis)
                        {
                            closestDis = dis;
                            theUnit = unit;
                        }
                    }

                    // Pickup needs that unit within 90 world units; a farther click does nothing.
                    if (Vector3.Distance(transform.position, theUnit.transform.position) < 90)
                    {
                        GameData.players[0].inventory.AddItem(this);

                        transform.position = Vector3.zero;

                        if (eventsToTrigger.Count > 0)
                        {
                            foreach (EventBase ev in eventsToTrigger)
                            {
                                ev.FireEvent();
                            }
                        }

                        if (PickUpSound != null)
                        {
                            GetComponent<AudioSource>().PlayOneShot(PickUpSound, 1f);
                        }

                        if (GetComponent<AudioSource>() != null)
                            GetComponent<AudioSource>().Play();

                        Destroy(activeParticle);
                        if (destroyOnPick)
                        {
                            GetComponent<Renderer>().enabled = false;
                            GetComponent<Collider>().enabled = false;
                        }
                    }
                }

                // Resources need a selection whose first entry is a Unit of player 0; the nearest
                // living selected unit becomes the collector and clicked marks the claim.
                if ((Minerals || Food) && UnitSelection.selectedUnits.Count > 0 && UnitSelection.selectedUnits[0].GetComponent<Unit>() != null && UnitSelection.selectedUnits[0].GetComponent<Unit>().Player == 0)
                {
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
            else if (Input.GetMouseButtonDown(1) && !GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000) && UnitSelection.selectedUnits.Contains(theUnit))
            {
                // Right-clicking anywhere off this object while the collector is still selected
                // drops the claim.
                clicked = false;
            }
        }

        // Collection is measured from the collector's group, not the unit itself: a group 8 units
        // away collects, one 12 away keeps waiting.
        if (clicked == true && theUnit != null && Vector3.Distance(theUnit.Group.transform.position, myTransform.position) < 10)
        {
            if (PickedParticlePrefab.Count != 0)
            {
                foreach (GameObject prefab in PickedParticlePrefab)
                    Instantiate(prefab, transform.position, prefab.transform.rotation);
            }

            if (Minerals)
            {
                GameData.players[0].AddMinerals(MineralsAmount);
                // The Steam counter is bumped only when Steam is initialized and the stats object
                // exists.
                if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
                {
                    SteamStatsAndAchievements.instance.AddGoldPileCount();
                }
            }
            if (Food)
            {
                GameData.players[0].AddFood(FoodAmount, FoodType);
            }

            // clicked is never reset, so the resource stays claimed after collection; clearing the
            // collector keeps the group from collecting it again.
            transform.position = Vector3.zero;
            theUnit = null;

            if (PickUpSound != null)
            {
                GetComponent<AudioSource>().PlayOneShot(PickUpSound, 1f);
            }
            if (GetComponent<AudioSource>() != null)
                GetComponent<AudioSource>().Play();

            Destroy(activeParticle);
            if (destroyOnPick)
            {
                GetComponent<Renderer>().enabled = false;
                GetComponent<Collider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Recreates saved state without player input: the object is parked and stripped as after
    /// pickup. A resource then gets its picked particles and is marked claimed through clicked, but
    /// payment still needs a collector set in Update. An item goes back into player 0's inventory
    /// and is flagged loadedToInventory.
    /// </summary>
    public void ItemLoaded(bool resource)
    {
        transform.position = Vector3.zero;

        Destroy(activeParticle);
        if (destroyOnPick)
        {
            GetComponent<Renderer>().enabled = false;
            GetComponent<Collider>().enabled = false;
        }

        if (resource == true)
        {
            if (PickedParticlePrefab.Count != 0)
            {
                foreach (GameObject prefab in PickedParticlePrefab)
                    Instantiate(prefab, transform.position, prefab.transform.rotation);
            }
            clicked = true;
        }
        else
        {
            GameData.players[0].inventory.AddItem(this);
            loadedToInventory = true;
        }
    }
}

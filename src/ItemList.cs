/*
 * Holds the five tiers of item prefabs that drop rolls choose from and exposes the most recently
 * awakened instance through a static field.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemList : MonoBehaviour
{
    public List<ItemStats> tier1Items;
    public List<ItemStats> tier2Items;
    public List<ItemStats> tier3Items;
    public List<ItemStats> tier4Items;
    public List<ItemStats> tier5Items;

    public static ItemList instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }   
}

/*
 * Rolls an object's loot when it awakes and stores the chosen ItemStats prefabs in itemsToDrop.
 * Each of the maxDrops attempts must first pass a dropChance roll. A 0 to 100 roll then picks a
 * tier list from ItemList using the cumulative thresholds t5Chance through t2Chance. A roll at or
 * above t2Chance falls to tier 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ItemDropChance
{
    public ItemBase itemPrefab;
    public float percent = 50.0f;

}

public class ItemDropDefiner : MonoBehaviour
{
    /// <summary>
    /// One generator is shared by all definers, so instances created in the same frame still get
    /// different rolls.
    /// </summary>
    private static readonly System.Random random = new System.Random();

    public List<ItemDropChance> itemDrop;
    public float t2Chance;
    public float t3Chance;
    public float t4Chance;
    public float t5Chance;
    public float dropChance;
    public int maxDrops = 1;
    public List<ItemStats> itemsToDrop;
    public bool isChest;

    void Awake()
    {
        itemsToDrop = new List<ItemStats>();
        // Rolling happens in Awake, so ItemList.instance must already be set by then.
        CalculateDroppedItems();
    }

    /// <summary>
    /// True when percent is at least a roll of 0 to 99, so percent = 99 always passes and percent = 0
    /// passes 1 time in 100.
    /// </summary>
    public bool GetRandomChance(int percent)
    {
        int roll = random.Next(0, 100);

        if (percent >= roll)
        {
            return true;
        }

        return false;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CalculateDroppedItems()
    {
        for (int i = 0; i < maxDrops; i++)
        {
            if (isChest)
            {
                // Chests force 99 for the first drop, which always passes, and 50 for each later
                // drop.
                if (i == 0)
                    dropChance = 99;
                else
                    dropChance = 50;
            }

            if (GetRandomChance((int)dropChance))
            {
                Debug.Log("Item Drop Get!");

                float r = UnityEngine.Random.Range(0f, 100f);

                // Thresholds must rise from t5Chance to t2Chance. With 5, 15, 35 and 60, r of 3
                // gives tier 5, 10 gives tier 4, 20 gives tier 3, 60 gives tier 2 because upper
                // bounds are inclusive, and 70 gives tier 1.
                if (r <= t5Chance)
                {
                    itemsToDrop.Add(ItemList.instance.tier5Items[UnityEngine.Random.Range(0, ItemList.instance.tier5Items.Count)]);
                }
                else if (isBetween(r, t5Chance, t4Chance))
                {
                    itemsToDrop.Add(ItemList.instance.tier4Items[UnityEngine.Random.Range(0, ItemList.instance.tier4Items.Count)]);
                }
                else if (isBetween(r, t4Chance, t3Chance))
                {
                    itemsToDrop.Add(ItemList.instance.tier3Items[UnityEngine.Random.Range(0, ItemList.instance.tier3Items.Count)]);
                }
                else if (isBetween(r, t3Chance, t2Chance))
                {
                    itemsToDrop.Add(ItemList.instance.tier2Items[UnityEngine.Random.Range(0, ItemList.instance.tier2Items.Count)]);
                }
                else if (r >= t2Chance)
                {
                    itemsToDrop.Add(ItemList.instance.tier1Items[UnityEngine.Random.Range(0, ItemList.instance.tier1Items.Count)]);
                }
            }
            else
            {
                Debug.Log("No drops");
            }

            if (isChest)
            {
                // Each chest drop lowers every threshold by 5, shifting later drops toward lower
                // tiers. For example, a t5Chance of 5 drops to 0, so tier 5 then needs a roll of
                // exactly 0.
                t5Chance -= 5;
                t4Chance -= 5;
                t3Chance -= 5;
                t2Chance -= 5;
            }
        }
    }

    private bool isBetween(float input, float min, float max)
    {
        if (input > min && input <= max)
        {
            return true;
        }
        return false;
    }
}

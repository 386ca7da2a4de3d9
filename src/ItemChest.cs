/*
 * Opens a chest. OpenChest records a Steam stat when available, starts spawning the dropped items,
 * plays the open sound and applies the opened look. OpenChestForSave holds only the visual part,
 * so a restored chest can show as opened without spawning loot or sound again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemChest : MonoBehaviour
{
    public AnimationHandler animHandler;
    public List<Transform> itemSpawnSpots = new List<Transform>();
    public ParticleSystem particleSy;
    public ParticleSystem effect;
    public GameObject body;
    public AudioSource OpenSoundSource;

    public int chestId = 0;


    private int nextSpawnSpot = 0;

    public void OpenChest()
    {
        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
        {
            SteamStatsAndAchievements.instance.AddChestOpenedCount(chestId);
        }

        StartCoroutine(SpawnItems());
        OpenSoundSource.Play();

        OpenChestForSave();
    }

    public void OpenChestForSave()
    {
        effect.Stop();
        // Layer 0, together with the disabled hover and targeting components, takes the chest out
        // of interaction.
        gameObject.layer = 0;

        GetComponent<HoverEffect>().enabled = false;
        GetComponent<Targetable>().enabled = false;

        ItemDropDefiner dropDefiner = GetComponent<ItemDropDefiner>();
        // The body hides only when a drop definer exists and rolled no items.
        if (dropDefiner != null && dropDefiner.itemsToDrop.Count <= 0)
        {
            body.SetActive(false);
        }

        if (animHandler != null)
        {
            animHandler.PlayAnimation(AnimationTypes.Open, AnimationStates.Once, null, null, false);
        }
    }

    /// <summary>
    /// Waits half a second, then places each non-null item at the next spawn spot with half a
    /// second between items, so itemSpawnSpots needs at least as many entries as items.
    /// </summary>
    IEnumerator SpawnItems()
    {
        if (GetComponent<ItemDropDefiner>() != null)
        {
            //Item spawned after this timer  
            yield return new WaitForSeconds(0.5f);

            ItemDropDefiner theItems = GetComponent<ItemDropDefiner>();

            if (theItems.itemsToDrop.Count > 0)
            {
                particleSy.Play(true);
            }

            if (theItems != null)
            {
                List<ItemStats> items = theItems.itemsToDrop;

                foreach (ItemStats itemPrefab in items)
                {
                    if (itemPrefab == null)
                        continue;

                    Object theObject = Instantiate(itemPrefab, itemSpawnSpots[nextSpawnSpot].position, Quaternion.identity);
                    // Strips the clone suffix so the spawned name matches the prefab's.
                    theObject.name = theObject.name.Replace("(Clone)", "");

                    nextSpawnSpot++;

                    yield return new WaitForSeconds(0.5f);
                }
            }
        }
    }
}

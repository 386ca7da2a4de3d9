/*
 * On a load from save, Start calls ItemLoaded(true) on each preplaced resource item whose saved
 * entry is marked clicked, pairing entries by index. Unclicked items stay as placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedResourcesList : MonoBehaviour
{
    public List<ItemBase> placedResources = new List<ItemBase>();

    public static PreplacedResourcesList instance;
    [HideInInspector]
    public SavedPreplacedItems[] loadedResources;

    void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        if (PermanentInfo.instance != null)
        {
            if (PermanentInfo.instance.loadedFromSave)
            {
                loadedResources = SaveMenu.instance.preplacedResources;
                for (int i = 0; i < placedResources.Count; i++)
                {
                    ItemBase resource = placedResources[i];
                    if (resource != null)
                    {
                        // There is no bounds check here, so the saved array must be at least as
                        // long as the list.
                        if (loadedResources[i].clicked)
                        {
                            resource.ItemLoaded(true);
                        }
                    }
                }
            }
        }
    }
}

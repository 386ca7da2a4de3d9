/*
 * Restores preplaced fish and mineral resources from a save in Start, pairing list and saved
 * entries by index. A saved value of exactly zero destroys the resource's object, and any other
 * value becomes its remaining amount. Null entries and indices past the saved array keep their
 * scene state.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedFishAndMineralResourcesList : MonoBehaviour
{
    public List<TargetDetails> placedResources = new List<TargetDetails>();

    public static PreplacedFishAndMineralResourcesList instance;
    [HideInInspector]
    public int[] loadedResources;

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
                loadedResources = SaveMenu.instance.preplacedFishAndMinerals;
                for (int i = 0; i < placedResources.Count; i++)
                {
                    TargetDetails resource = placedResources[i];
                    if (resource != null)
                    {
                        // i <= Length - 1 is the same bound as i < Length; an empty saved array
                        // skips every entry.
                        if (i <= loadedResources.Length - 1)
                        {
                            if (loadedResources[i] == 0)
                                Destroy(resource.gameObject);
                            else
                                resource.resourceAmount = loadedResources[i];
                        }
                    }
                }
            }
        }
    }
}

/*
 * Restores preplaced mine wall networks from a save during Start. Each network at a list index
 * gets its saved active state. Within it, each wall whose saved flag is false is removed. Walls
 * saved as true, null walls and walls past the end of the flag array stay as they are, and
 * networks past the saved array are untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreplacedWallNetworksList : MonoBehaviour
{
    public List<MineWallNetwork> placedWallNetworks = new List<MineWallNetwork>();

    public static PreplacedWallNetworksList instance;
    [HideInInspector]
    public SavedPreplacedWallNetwork[] loadedWallNetworks;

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
                loadedWallNetworks = SaveMenu.instance.preplacedWallNetwork;
                for (int i = 0; i < placedWallNetworks.Count; i++)
                {
                    MineWallNetwork wall = placedWallNetworks[i];
                    if (wall != null)
                    {
                        if (i <= loadedWallNetworks.Length - 1)
                        {
                            SavedPreplacedWallNetwork network = loadedWallNetworks[i];
                            wall.gameObject.SetActive(network.active);
                            for (int j = 0; j < wall.walls.Count; j++)
                            {
                                MineWall mineWall = wall.walls[j];
                                if (mineWall != null)
                                {
                                    // Example: saved flags {true, false} on a network of three
                                    // walls remove only the second wall; the third has no flag and
                                    // stays.
                                    if (j <= network.walls.Length - 1)
                                    {
                                        if (!network.walls[j])
                                        {
                                            mineWall.Remove();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

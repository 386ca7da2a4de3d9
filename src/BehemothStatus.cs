/*
 * Collects the spawn slots under a behemoth's first child and lets nestlings refill them:
 * returning a nestling fills the first empty slot in array order, and the free slots can be
 * counted. When every slot is full, ReturnNestling does nothing.
 */
using System.Linq;

using UnityEngine;

public class BehemothStatus : MonoBehaviour
{
    public BehemothSpawnPoint[] SpawnPoints;

    void Start()
    {
        SpawnPoints = transform.GetChild(0).GetComponentsInChildren<BehemothSpawnPoint>();
    }

    public void ReturnNestling()
    {
        BehemothSpawnPoint firstEmpty = SpawnPoints.FirstOrDefault(t => !t.Filled);
        if (firstEmpty != null)
        {
            firstEmpty.Filled = true;
        }
    }

    public int CountFreeSpots()
    {
        int total = 0;
        foreach(BehemothSpawnPoint spot in SpawnPoints)
        {
            if (!spot.Filled)
                total++;
        }

        return total;
    }
}

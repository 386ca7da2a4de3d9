/*
 * Removes this debris once an under-construction or finished building of player playerIndex has
 * its origPos within 3 units.
 */
using UnityEngine;

public class DestroyDebris : MonoBehaviour
{
    public int playerIndex;
    float timeToCheck;
    void Start()
    {
    }

    void Update()
    {
        RangeCheck();
    }

    void RangeCheck()
    {
        // Checks run only while timeToCheck is below Time.time; each check raises it by one.
        if (timeToCheck < Time.time)
        {
            foreach (Building b in GameData.players[playerIndex].GetBuildings())
            {
                if (b.UnderConstruction || b.FullyConstructed)
                {
                    if (Vector3.Distance(transform.position, b.origPos) < 3)
                    {
                        Destroy(gameObject);
                    }
                }
            }
            timeToCheck++;
        }
    }
}

/*
 * Hurts units entering this trigger and, some seconds after play starts, switches off listed
 * objects. Only Unit-layer colliders lose life, as a percentage of maximum life or as a flat
 * amount.
 */
using System.Collections.Generic;
using UnityEngine;

public class KillUnitsTrap : MonoBehaviour
{


    public float deActivateTime = 5f;

    public bool dmg = true;
    public float dmgAmount = 5f;
    public bool perMaxLife = false;
    public float dmgPercentofMaxLife = 5f;


    public List<GameObject> DeActivatedObjects = new List<GameObject>();

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("jotakin OSUU");
        if (other.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            Debug.Log("AINAKI OSUU Unit Layeriin");
            Unit unit = other.gameObject.GetComponent<Unit>();

            // Percentage mode wins over flat damage: 5 percent of maxLife 200 removes 10.
            if (perMaxLife)
            {
                unit.Life -= (unit.maxLife / 100f) * dmgPercentofMaxLife;
            }
            else if (dmg)
            {
                unit.Life -= dmgAmount;
            }
        }
    }

    void DeactivateObjects()
    {
        foreach (GameObject gameObject in DeActivatedObjects)
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Queued anew each frame, so the objects first switch off deActivateTime seconds after the
        // first frame.
        Invoke("DeactivateObjects", deActivateTime);
    }
}

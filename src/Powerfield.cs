using UnityEngine;
using System.Collections.Generic;

public class Powerfield : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

	public List<Unit> unitInField = new List<Unit>();
	
	// Update is called once per frame
	void Update () {

      // Every unit of player 0 within 20 units is marked as in the field. A unit leaving
      // this field is only unmarked if no other Powerfield holds it.
      foreach (Unit u in GameData.players[0].GetUnits())
        {
            if (Vector3.Distance(transform.position, u.transform.position) <= 20)
            {
                u.inPowerfield = true;
                if (!unitInField.Contains(u))
                {
                    unitInField.Add(u);
                }
            }
            else if (unitInField.Remove(u) && !InOtherField(u))
            {
                u.inPowerfield = false;
            }
        }
	}

    private bool InOtherField(Unit u)
    {
        foreach (Powerfield p in FindObjectsOfType<Powerfield>())
        {
            if (p != this && p.enabled && p.unitInField.Contains(u))
            {
                return true;
            }
        }
        return false;
    }

    public void DestroyThis()
    {
        // The object is destroyed after a 1 second delay, but the flags of units that no other
        // field holds are cleared right away. Update is stopped so it cannot set them again
        // before the object is gone.
        enabled = false;
        Destroy(this.gameObject, 1f);
        foreach (Unit u in GameData.players[0].GetUnits())
        {
            if (!InOtherField(u))
            {
                u.inPowerfield = false;
            }
        }
    }
}

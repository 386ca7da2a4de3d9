using UnityEngine;
using System.Collections.Generic;

public class Powerfield : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

	public List<Unit> unitInField = new List<Unit>();
	
	// Update is called once per frame
	void Update () {

      // Every unit of player 0 within 20 units is marked as in the field. With several
      // Powerfields, each one overwrites this flag.
      foreach (Unit u in GameData.players[0].GetUnits())
        {
            if (Vector3.Distance(transform.position, u.transform.position) <= 20)
            {
                u.inPowerfield = true;
            }
            else
            {
                u.inPowerfield = false;
            }
        }
	}

    public void DestroyThis()
    {
        // The object is destroyed after a 1 second delay, but the flags are cleared right away.
        // Update can still set them again before the object is gone.
        Destroy(this.gameObject, 1f);
        foreach (Unit u in GameData.players[0].GetUnits())
        {
            u.inPowerfield = false;
        }
    }
}

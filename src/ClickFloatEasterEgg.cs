using System.Collections.Generic;
using UnityEngine;

public class ClickFloatEasterEgg : MonoBehaviour {
    public int ClicksNeeded = 6;
    public int Clickcount;
    public float timePast;
    private float timeLimit = 3f;
    private bool timeOn;
    private float upLift;
    public bool floating = false;
    private float downspeed;
    public List<GameObject> ParticlePrefab = new List<GameObject>();
    public float disapperHeight = 80;

    void Start()
    {
        upLift = transform.position.y;
    }
	// Update is called once per frame
	void Update () {
        //detects if mouse hits object
        RaycastHit hit;
        // A click counts only when it hits this object's collider within 1000 units and the cursor
        // is unlocked.
        if (GetComponent<Collider>() != null && !Screen.lockCursor && Input.GetMouseButtonDown(0) && GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000.0f))
        {
            Clickcount++;
            // The time window starts at the first click.
            if (!timeOn)
            {
                timeOn = true;

            }
        }
        //makes time count 
        if (timeOn)
        {
            timePast += Time.deltaTime;
        }
        //resets count if time limit exceeded
        if (timePast > timeLimit && Clickcount < ClicksNeeded)
        {
            timeOn = false;
            Clickcount = 0;
            timePast = 0;
        }
        //starts lifting object upwards 
        if (Clickcount >= ClicksNeeded && !floating)
        {
            floating = true;
            Clickcount = 0;
            timePast = 0;
        }
        if (floating)
        {
            //sets rigid body to float based on if clicked no longer attached to ground
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            // Rises 0.2 per frame, so the speed depends on frame rate. Going from y 0 to the
            // default disapperHeight of 80 takes 400 frames.
            upLift += .2f;
            transform.position = new Vector3(transform.position.x, upLift, transform.position.z);
        }
        if (upLift >= disapperHeight)
        {
            //destroys the object and spawns the particle effects
            Destroy(this.gameObject);
            // Destroy takes effect at frame end, so transform.position is still usable for
            // spawning. Only the first entry is checked for null.
            if(ParticlePrefab.Count > 0 && ParticlePrefab[0] != null)
            {
                foreach(var prefabparticleEffect in ParticlePrefab)
                {
                    Instantiate(prefabparticleEffect, transform.position, prefabparticleEffect.transform.rotation);
                }
                
            }
        }
	}
}

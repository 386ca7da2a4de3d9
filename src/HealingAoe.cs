/*
 * Heals player 0's units within aoeRadius of this object. Every frame it flags units in range as
 * healing and starts or stops their healing particles; once a second it adds healAmount to each
 * unit in range, clamps at maxLife and credits the effective healing to user. On destroy it clears
 * the flag and particles on all of player 0's units.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealingAoe : MonoBehaviour {

    public float healAmount = 5;
    public float aoeRadius = 15;

    List<Unit> myUnits;

    private Transform myTransform;

    private float tick;

    public Unit user;

	void Start () {
        myTransform = transform;

        // The first heal happens one second after Start.
        tick = Time.time + 1;
    }

	void Update () {


        // Fetched every frame so newly created units are included.
        myUnits = GameData.players[0].GetUnits();

        foreach (Unit u in myUnits)
        {
            if(Vector3.Distance(myTransform.position, u.Position) <= aoeRadius)
           {
               u.inHealing = true;
                if(!u.healingParticles[0].isPlaying && u.Life < u.maxLife)
                {
                    foreach (ParticleSystem p in u.healingParticles)
                    {
                        p.Play();
                    }
                }
                
           }
           else
           { 
               u.inHealing = false;
               if (u.healingParticles[0].isPlaying)
               {
                   foreach (ParticleSystem p in u.healingParticles)
                   {
                       p.Stop();
                   }
               }
           }
        }

        if (Time.time >= tick)
        {
            foreach (Unit u in myUnits)
            {
                if (Vector3.Distance(myTransform.position, u.Position) <= aoeRadius)
                {
                    u.Life += healAmount;

                    //Unit's direct healing score
                    if (user != null && user.Life > 0)
                    {
                        if (u.Life > u.maxLife)
                        {
                            // Only healing that was actually absorbed is credited: with Life 98,
                            // maxLife 100 and healAmount 5, Life becomes 103 and the credit is 5 -
                            // 3 = 2.
                            user.amountHealed += healAmount - (u.Life - u.maxLife);
                        }
                        else
                        {
                            user.amountHealed += healAmount;
                        }
                    }

                    if (u.Life > u.maxLife)
                    {
                        u.Life = u.maxLife;
                        if (u.healingParticles[0].isPlaying)
                        {
                            foreach (ParticleSystem p in u.healingParticles)
                            {
                                p.Stop();
                            }
                        }
                    }
                }
            }

            // The next tick is scheduled from the current time, so a late frame pushes all later
            // ticks back.
            tick = Time.time + 1;
        }
	}


    void OnDestroy()
    {
        // Every unit of player 0 is reset, including those already out of range.
        myUnits = GameData.players[0].GetUnits();

        foreach (Unit u in myUnits)
        {
            u.inHealing = false;
            if (u.healingParticles[0].isPlaying)
            {
                foreach (ParticleSystem p in u.healingParticles)
                {
                    p.Stop();
                }
            }
        }
    }
}

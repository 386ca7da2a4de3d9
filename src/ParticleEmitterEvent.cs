/*
 * Turns off looping on the particle system so it stops after its current cycle.
 */
using UnityEngine;

public class ParticleEmitterEvent : EventBase
{

    public ParticleSystem particleEffect;
   


    public override void FireEvent()
    {
        particleEffect.loop = false;

    }
}

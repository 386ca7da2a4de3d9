/*
 * Inspector-set data for an animation: its type, state, duration, particle effect and distance.
 */
using UnityEngine;

public class AnimationInformer : MonoBehaviour 
{
	public AnimationTypes animationType;
	public AnimationStates animationState;
    public float duration;
    public ParticleSystem ParticleEffect;
    public float  animationDistance = 0.0f;
}

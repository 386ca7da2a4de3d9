/*
 * Plays animTypes once through animHandler and destroys the GameObject when End is called back.
 */
using UnityEngine;

public class PlayAnimationAndDestroy : MonoBehaviour {

	public AnimationTypes animTypes;
	public AnimationHandler animHandler;
	public void Play (){
		animHandler.PlayAnimation (animTypes, AnimationStates.Once, End, null, false);
	}
	void End() {
		Destroy (gameObject);
	}
}

/*
 * Plays animation clips of a legacy Animation component from a queue. PlayAnimation picks a random
 * clip of the requested type and either replaces the queue or appends to it. Update starts the
 * head of the queue when the current clip stops or a switch is forced. Each queued clip can carry
 * an end callback, which runs when the clip stops or is interrupted. It can also carry a call
 * callback, which runs once when playback reaches a set time.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AnimationClass
{
	public string name;
	public List<HAnimationClip> animations = new List<HAnimationClip> ();
	public AnimationTypes type;
	public AnimationStates state;
}

[System.Serializable]
public class HAnimationClip
{
	public AnimationClip clip;
	public float animationTime = 0;
}

[System.Serializable]
public class AnimationClipClass
{
	public delegate void End();
	public delegate void Call();

	public AnimationClip clip;
	public AnimationTypes type;
	public End end;
	public Call call;
	/// <summary>
	/// Playback time in seconds at which call runs; infinity means no callbacks are attached.
	/// </summary>
	public float callUpdate = float.PositiveInfinity;
}

public class AnimationHandler : MonoBehaviour
{

	public AnimationClass CurrentlyPlayingAnimation;
	public AnimationClip CurrentyPlaying;
	public new	Animation animation;
	public List<AnimationClass> Animations = new List<AnimationClass>();

	public bool forceNextAnimation = false;
	/// <summary>
	/// Reads the length of the state named by currAnim, so it is only meaningful after Update has
	/// started a clip.
	/// </summary>
	public float CurrentAnimationLength
    {
        get
		{
			Debug.Log("currAnim " + currAnim); return animation [currAnim].length;
		}
    }

    List<AnimationClipClass> AnimationClips = new List<AnimationClipClass>();
	public AnimationTypes CurrentlyPlayingType = AnimationTypes.Null;

	void Start()
	{
		
	}

	public AnimationClipClass.End end;
	public AnimationClipClass.Call call;
	float callUpdate = float.PositiveInfinity;

	public string currAnim = "";

	void Update()
	{
		// While the object is inactive the queue and callbacks are frozen; nothing advances.
		if (!animation.gameObject.activeInHierarchy)
			return;

		// The previous clip's end callback runs before the next queued clip replaces end, and it
		// is cleared so it runs only once.
		if (!animation.isPlaying || forceNextAnimation) {
			if(end != null)
            {
				end();
            }
			end = null;
		}
		if (AnimationClips.Count > 0) {
			if (!animation.isPlaying || forceNextAnimation) {
				AnimationClipClass anim = AnimationClips [0];
                // Idle and unset types animate only while visible; every other type keeps
                // animating off-screen.
                if (anim.type == AnimationTypes.Idle || anim.type == default(AnimationTypes))
                {
                    if (animation.cullingType != AnimationCullingType.BasedOnRenderers)
                        animation.cullingType = AnimationCullingType.BasedOnRenderers;
                }
                else
                {
                    if (animation.cullingType != AnimationCullingType.AlwaysAnimate)
                        animation.cullingType = AnimationCullingType.AlwaysAnimate;
                }
				// Plays by name when the clip differs from the component's default clip, otherwise
				// plays the default clip. Both branches copy the callbacks only when the entry has
				// a finite callUpdate.
				if (animation.clip != anim.clip) {
					if (!float.IsInfinity (anim.callUpdate)) {
						callUpdate = anim.callUpdate;
						end = anim.end;
						call = anim.call;
					} else {
						callUpdate = float.PositiveInfinity;
						end = null;
						call = null;
					}
					currAnim = anim.clip.name;
					animation.Play (anim.clip.name);
					AnimationClips.RemoveAt (0);
				} else {
					if (!float.IsInfinity (anim.callUpdate)) {
						callUpdate = anim.callUpdate;
						end = anim.end;
						call = anim.call;
					} else {
						callUpdate = float.PositiveInfinity;
						end = null;
						call = null;
					}
					currAnim = anim.clip.name;
					animation.Play ();
					AnimationClips.RemoveAt (0);
				}
					forceNextAnimation = false;

					// Returns right after starting a clip, so the call check below waits until the
					// next frame.
					return;
			}

		}
		if (animation.isPlaying) {
			// Fires call once when the current state's time reaches callUpdate, then clears it so
			// later frames do not repeat it.
			if (currAnim != "" && animation [currAnim].time >= callUpdate) {
				if (call != null)
					call ();
				call = null;
			}
		}
	}

    /// <summary>
    /// Keeps only the newest queued clip and forces Update to switch to it on the next frame; an
    /// empty queue is left alone.
    /// </summary>
    public void ClearAllButLastOne()
    {
        if (AnimationClips.Count>0)
        {
            AnimationClips.RemoveRange(0, AnimationClips.Count - 1);
            forceNextAnimation = true;
        }
    }

	/// <summary>
	/// Uses the first entry of the matching type that has clips. A new type clears the queue and
	/// forces an immediate switch. Repeating the current type appends the clip unless the type is
	/// Death or that clip is already queued. Clips queued here carry no callbacks. With offset set,
	/// the clip starts at a random time.
	/// </summary>
	public void PlayAnimation(AnimationTypes type, AnimationStates state, bool offset =false)
	{
		AnimationClip clip=null;
		for(int i = 0; i < Animations.Count; i++)
		{
			AnimationClass animationClass = Animations [i];
			if(animationClass.type == type)
			{
				if (animationClass.animations.Count > 0) {
					clip = animationClass.animations [Random.Range (0, animationClass.animations.Count)].clip;
					CurrentlyPlayingAnimation = animationClass;
					break;
				}
			}
		}
        if (clip != null) {
			if (CurrentlyPlayingType != type) {
                AnimationClips.Clear();
                AnimationClipClass clipClass = new AnimationClipClass();
                clipClass.clip = clip;
                clipClass.type = type;
                AnimationClips.Add(clipClass);
                forceNextAnimation = true;
			} else {
                if (type != AnimationTypes.Death && !AnimationClips.Exists (m => m.clip == clip)) {
					AnimationClipClass clipClass = new AnimationClipClass ();
					clipClass.clip = clip;
					clipClass.type = type;
					AnimationClips.Add (clipClass);
				}
			}
			CurrentlyPlayingType = type;

			if (animation.wrapMode != GetWrapMode (state))
				animation.wrapMode = GetWrapMode (state);
			if (offset)
				animation [clip.name].time = Random.Range (0, clip.length);
		}
    }

    /// <summary>
    /// Behaves like the other overload but attaches end and call to the queued entry. If no clip of
    /// that type exists, call and then end run at once, so callers are never left waiting.
    /// </summary>
    public void PlayAnimation(AnimationTypes type, AnimationStates state, AnimationClipClass.End end, AnimationClipClass.Call call = null, bool offset =false)
	{
		HAnimationClip clip=null;
		for(int i = 0; i < Animations.Count; i++)
		{
			AnimationClass animationClass = Animations [i];
			if(animationClass.type == type)
			{
				if (animationClass.animations.Count > 0) {
					clip = animationClass.animations [Random.Range (0, animationClass.animations.Count)];
					CurrentlyPlayingAnimation = animationClass;
					break;
				}
			}
		}
		if (clip != null) {
			if (CurrentlyPlayingType != type) {
				AnimationClips.Clear ();
				AnimationClipClass clipClass = new AnimationClipClass ();
				clipClass.clip = clip.clip;
				// animationTime is a percentage of the clip: a 2-second clip with animationTime 50
				// gives callUpdate 1 second.
				clipClass.callUpdate = clip.clip.length * (clip.animationTime / 100f);
				clipClass.call = call;
				clipClass.end = end;
				clipClass.type = type;
				AnimationClips.Add (clipClass);
				forceNextAnimation = true;
			} else {
				if (type != AnimationTypes.Death && !AnimationClips.Exists (m => m.clip == clip.clip)) {
					AnimationClipClass clipClass = new AnimationClipClass ();
					clipClass.clip = clip.clip;
					clipClass.callUpdate = clip.clip.length * (clip.animationTime / 100f);
					clipClass.call = call;
					clipClass.end = end;
					clipClass.type = type;
					AnimationClips.Add (clipClass);
				}
			}
			CurrentlyPlayingType = type;

			if (animation.wrapMode != GetWrapMode (state))
				animation.wrapMode = GetWrapMode (state);
			if (offset)
				animation [clip.clip.name].time = Random.Range (0, clip.clip.length);
		} else {
			if (call != null)
				call ();
			if (end != null)
				end ();
		}
	}

    /// <summary>
    /// Every state currently maps to WrapMode.Once, so each clip plays a single time and then lets
    /// the queue advance.
    /// </summary>
    public WrapMode GetWrapMode(AnimationStates state)
    {
        return WrapMode.Once;
    }
}

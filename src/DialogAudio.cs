/*
 * Keeps the most recently awakened instance in a static field and plays clips through its
 * AudioSource as one-shots.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class DialogAudio : MonoBehaviour {

    private AudioSource audio;

	public static DialogAudio instance;

	void Awake(){
        audio = GetComponent<AudioSource>();
		instance = this;
	}

    public void Play (AudioClip clip)
    {
        audio.PlayOneShot(clip);
    }
}

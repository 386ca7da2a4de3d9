/*
 * Plays one random clip from its list on the attached AudioSource once delay seconds of updates
 * have passed, then switches itself off.
 */
using System;
using UnityEngine;


    [RequireComponent(typeof(AudioSource))]
    public class AwakePlayAudioDelay : MonoBehaviour
 {
               [SerializeField, HideInInspector]
                AudioSource source;

               [Tooltip("Delay of playing sound after the GameObject wakes up.")]
                [SerializeField]
                float delay;

                float timer;
                [SerializeField]
                AudioClip[] soundClips;
               private void Awake ()
               {
                            if (soundClips == null || soundClips.Length<1 || source == null)
                            {
                                        // Disabling here stops Update from running, so with no
                                        // clips or no source nothing is ever played.
                                        enabled = false;
                            }
               }

               private void Update ()
               {
                            if ((timer += Time.deltaTime) >= delay)
                            {
                                        source.clip = soundClips[UnityEngine.Random.Range(0, soundClips.Length)];
                                        // Turning the component off after playing makes the clip
                                        // play once rather than every frame after the delay.
                                        source.Play(); enabled = false;
                            }
               }


               private void OnValidate ()
               {
                            if (source == null) source = GetComponent<AudioSource>();
               }
 }

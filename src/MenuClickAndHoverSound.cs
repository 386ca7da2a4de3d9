/*
 * Plays a random hover sound when the pointer moves onto a whitelisted UI element. Start finds the
 * audio source, the event system and the GraphicRaycaster on the parent or grandparent, and
 * removes this object if another instance exists elsewhere. Each frame, Update raycasts the UI
 * under the mouse and remembers the last element that played a sound, so it does not replay while
 * hovered. It forgets that element after the pointer has been off it for a few frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuClickAndHoverSound : MonoBehaviour
{

    PointerEventData pointerEventData;
    EventSystem eventSystem;
    GameObject latestHit;
    GraphicRaycaster graphicRaycaster;
    [SerializeField]
    int forgetBufferSize = 5;
    int forgetBuffer;

    AudioSource soundSource;
    [SerializeField][Tooltip("Works with tags")]
    List<string> hoverSoundWhitelist;
    [SerializeField]
    AudioClip[] hoverSounds;
    // Start is called before the first frame update
    void Start()
    {
        if (SceneManager.GetActiveScene().name.Contains("Main"))
        {
            // In scenes whose name contains "Main" the source is the fifth child of the main
            // camera; elsewhere it is the camera's own source.
            soundSource = GameObject.FindGameObjectWithTag("MainCamera").transform.GetChild(4).GetComponent<AudioSource>();
        }
        else
        {
            soundSource = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AudioSource>();
        }


        eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
        graphicRaycaster = transform.parent.GetComponent<GraphicRaycaster>();
        if (graphicRaycaster == null)
        {
            graphicRaycaster = transform.parent.parent.GetComponent<GraphicRaycaster>();
        }

        MenuClickAndHoverSound existingHoverSound = FindObjectOfType<MenuClickAndHoverSound>();
        if (existingHoverSound != null && existingHoverSound.gameObject != this.gameObject)
        {
            Debug.Log("One hover audio already in scene. Destroying.");
            Destroy(this.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        pointerEventData = new PointerEventData(eventSystem);
        pointerEventData.position = Input.mousePosition;


        List<RaycastResult> results = new List<RaycastResult>();
        graphicRaycaster.Raycast(pointerEventData, results);
        List<GameObject> newHits = new List<GameObject>();

        foreach (var result in results)
        {
            newHits.Add(result.gameObject);

            // Each whitelisted hit other than latestHit plays a sound and becomes latestHit, so
            // overlapping whitelisted elements can each play in the same frame.
            if(result.gameObject!= latestHit && IsPartOfWhitelist(result.gameObject.tag))
            {
                Button buttonComp = result.gameObject.GetComponent<Button>();
                if(buttonComp != null)
                {
                    // Buttons that are not interactable stay silent and do not replace latestHit.
                    if (buttonComp.interactable)
                    {
                        latestHit = result.gameObject;
                        PlayHoverUISound();
                        forgetBuffer = 0;
                    }
                }
                else // Not a button, so just point it & do sound
                {
                    latestHit = result.gameObject;
                    PlayHoverUISound();
                    forgetBuffer = 0;
                }

            }
        }

        if (latestHit != null && !newHits.Contains(latestHit))
        {
            forgetBuffer++;
            // The counter grows on each frame latestHit is missing and is not reset when it
            // reappears. With the default 5, the element is forgotten after five such frames, and
            // hovering it again then replays the sound.
            if(forgetBuffer >= forgetBufferSize)
            {
                forgetBuffer = 0;
                latestHit = null;
            }

        }
    }
    bool IsPartOfWhitelist(string tag)
    {
        foreach (var item in hoverSoundWhitelist)
        {
            // An entry matches when it contains the tag, so the entry "MenuButton" also matches
            // the tag "Button".
            if(item.Contains(tag))
            {
                return true;
            }
        }

        return false;
    }
    void PlayHoverUISound()
    {
        // Integer Random.Range excludes the upper bound, giving an index from 0 to Length minus
        // one.
        var clipToPlay = Random.Range(0, (hoverSounds.Length));
        if (soundSource != null)
        {
            // Sounds play only at normal or faster time scale, so none play while time is slowed
            // or stopped.
            if (Time.timeScale >= 1f)
            {
                soundSource.PlayOneShot(hoverSounds[clipToPlay]);
            }
        }
        else
        {
            Debug.Log("Can't play hover sound! Audio source not found or something");
        }
    }
}

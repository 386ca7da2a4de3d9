/*
 * Waits on a VideoPlayer on the same object and moves to the next scene, either when the video
 * ends (after an optional delay) or when Space is held long enough. Awake hooks the end-of-video
 * event and hides the cursor, and Update handles both the hold-to-skip and the static skip flag.
 * Every path ends in ChangeScene, which restores the cursor and loads the scene directly or
 * through a loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

public class VideoSceneChanger : MonoBehaviour
{
    [Header("Scene change")]
    public string NextSceneName = "";

    [Header("Skipping")]
    public bool Skippable = true;
    public float SkipHoldTime = 3f;

    public float timer = 0;

    [Header("Loading Screen")]
    public bool UseLoadingScreen = false;
    public LoadingScreen LoadingScreenScript;

    public Image SkipGraphic;

    /// <summary>
    /// Static, so a SkipNextVideo call from any script makes the next Update of any instance leave
    /// at once.
    /// </summary>
    private static bool skipNext = false;
    private float holdTimer = 0;
    private Coroutine delay = null;
    private VideoPlayer video;

    void Awake()
    {
        video = GetComponent<VideoPlayer>();

        if (video != null)
        {
            video.loopPointReached += StartSceneDelay;
        }

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    // Update is called once per frame
    public void Update()
    {
        if (skipNext)
        {
            if (video != null)
            {
                video.enabled = false;
            }
            if (delay != null)
            {
                StopCoroutine(delay);
            }
            ChangeScene();
            return;
        }

        if (Input.GetKey(KeyCode.Space) && Skippable)
        {
            holdTimer += Time.deltaTime;
        }
        else
        {
            holdTimer = 0;
        }

        if (SkipGraphic != null)
        {
            // With SkipHoldTime 3, holding Space for 1.5 s fills the graphic to 0.5; releasing
            // Space resets it to 0.
            SkipGraphic.fillAmount = Mathf.Clamp01(holdTimer / SkipHoldTime);
        }
        if (holdTimer > SkipHoldTime)
        {
            if (delay != null)
            {
                StopCoroutine(delay);
            }
            ChangeScene();
        }
    }

    public static void SkipNextVideo()
    {
        skipNext = true;
    }

    public void StartSceneDelay(VideoPlayer vp)
    {
        if (timer > 0)
        {
            delay = StartCoroutine(Delay());
        }
        else
        {
            ChangeScene();
        }
    }

    public IEnumerator Delay()
    {
        // timer counts down in place, so the wait lasts its starting value in seconds.
        while ((timer -= Time.deltaTime) > 0)
        {
            yield return null;
        }
        ChangeScene();
    }

    public void ChangeScene()
    {
        skipNext = false;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // An empty or whitespace name loads nothing, though the cursor has already been restored.
        if (!string.IsNullOrWhiteSpace(NextSceneName))
        {
            if (UseLoadingScreen)
            {
                LoadingScreenScript.LoadLevelAsync(NextSceneName);
                if (video != null)
                {
                    video.enabled = false;
                }
                if (SkipGraphic != null)
                {
                    SkipGraphic.enabled = false;
                }
                // Disabling this component stops Update, whose skip conditions would otherwise
                // call ChangeScene again on every frame.
                this.enabled = false;
            }
            else
            {
                SceneManager.LoadScene(NextSceneName);
            }
        }
    }
}

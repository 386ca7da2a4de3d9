/*
 * Grows the object uniformly from minScale to maxScale over tweenTime and, if expandAndShrink is
 * set, waits, shrinks back, waits again and repeats for the given loop count. It does nothing
 * until started, either in Start via playOnAwake or by StartTweening, and stands still whenever
 * Time.timeScale is not 1.
 */
using UnityEngine;

public class ObjectScaleTweener : MonoBehaviour
{

    public float tweenTime = 1;
    public float minScale = 1;
    public float maxScale = 2;
    public float waitTime = 1;

    public bool playOnAwake = false;
    public bool expandAndShrink = false;
    [Tooltip("0 or less causes it to be infinite, only used if shrinking is used")]
    public int loops = 1;

    private float waitTimer;
    private bool doWait;
    private float tweenTimer;
    private bool expanded = false;
    private bool done = false;
    private bool started;

    void Start()
    {
        if(playOnAwake)
        {
            started = true;
        }

    }

    public void StartTweening() {
        started = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale != 1 || done || !started)
        {
            return;
        }

        // Waits only happen between phases; the first growth starts at once.
        if (waitTimer < waitTime && doWait)
        {
            waitTimer += Time.deltaTime;
            return;
        }
        else
        {
            waitTimer = 0;
            doWait = false;
        }

        if (!expanded)
        {
            tweenTimer += Time.deltaTime;
            float travelPercentage = tweenTimer/tweenTime;

            // Mathf.Lerp clamps its fraction, so a last frame that overshoots tweenTime still
            // gives exactly maxScale.
            float targetScale = Mathf.Lerp(minScale, maxScale, travelPercentage);
            transform.localScale = new Vector3(targetScale, targetScale, targetScale);

            // Checked before the finish test so that shrinking mode never sets done here.
            if(tweenTimer > tweenTime && expandAndShrink)
            {
                expanded = true;
                doWait = true;
                return;
            }

            if (tweenTimer > tweenTime)
            {
                done = true;
                return;
            }
        } else {
            if(expanded && expandAndShrink)
            {
                tweenTimer -= Time.deltaTime;
                float travelPercentage = tweenTimer/tweenTime;

                float targetScale = Mathf.Lerp(minScale, maxScale, travelPercentage);
                transform.localScale = new Vector3(targetScale, targetScale, targetScale);

                // With loops 1 the tween ends here after one grow and shrink; loops 0 drops to -1
                // and is held there, so it never reaches 0 and repeats forever.
                if(tweenTimer < 0)
                {
                        doWait = true;
                        expanded = false;
                        loops--;

                        if(loops == 0)
                        {
                        done = true;
                        }

                        if(loops < 0)
                        {
                        loops = -1;
                        }

                        return;
                    
                }
            }
        }

    }
}

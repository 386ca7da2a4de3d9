/*
 * Moves the object from where it stands when a start delay ends to a target position over duration
 * seconds, with an animation curve shaping the progress. Starting fires the listed events and
 * starts every child tweener too. The target is either an offset from the start or a world
 * position.
 */
using UnityEngine;

public class ObjectPositionTweener : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve curveMod;
    [SerializeField]
    private float startDelay;

    [SerializeField]
    private Vector3 targetPosition = new Vector3(0, 0, 0);
    [SerializeField]
    private bool relativeToParent = true;
    [SerializeField]
    private float duration = 1;
    [SerializeField]
    private bool playOnAwake = true;
    [SerializeField]
    private ObjectPositionTweener[] childTweeners;

    private bool started;
    public bool done;
    public EventBase[ ] fireOnStart;
    private float startDelayTimer;
    private float elapsedTime;
    private Vector3 startPos;

    // Use this for initialization
    void Start()
    {
        if (playOnAwake) { StartTween(); }
    }

    public void StartTween() {
        started = true;
        startPos = transform.position;
        // fireOnStart must be assigned, even as an empty array, since its Length is read here.
        if (fireOnStart.Length > 0)
        {
            for (int i = 0; i < fireOnStart.Length; i++)
            {
                fireOnStart[i].FireEvent();
            }
        }

        if (childTweeners != null)
        {
            for (int i = 0; i < childTweeners.Length; i++)
            {
                childTweeners[i].StartTween();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!started || done)
        {
            return;
        }

        if (startDelayTimer < startDelay)
        {
            startDelayTimer += Time.deltaTime;
            // Keeps capturing the position during the delay, so motion starts from wherever the
            // object is when the delay ends.
            startPos = transform.position;
            return;
        }

        elapsedTime += Time.deltaTime;
        // For example, 0.5 s into a 2 s tween gives 0.25 before the curve reshapes it.
        float travelPercentage = elapsedTime/duration;

        travelPercentage = curveMod.Evaluate(travelPercentage);
        
        if (relativeToParent)
        {
            transform.position = Vector3.Lerp(startPos, startPos + targetPosition, travelPercentage);
            
        }
        else {
            transform.position = Vector3.Lerp(startPos, targetPosition, travelPercentage);
        }

        if (elapsedTime >= duration)
        {
            done = true;
        }
        
    }

}

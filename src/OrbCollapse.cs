/*
 * Collapses orbs after startDelay seconds. The main orb shrinks toward desiredScale. The other
 * orbs move toward mainOrbPos and shrink only once they are within 1 unit of it. In both cases the
 * shrink rate ramps from zero to full over the first second, and the x scale drives all three
 * axes.
 */
using UnityEngine;

public class OrbCollapse : MonoBehaviour {

    public bool mainOrb;

    public Transform mainOrbPos;
    public float moveSpeed;
    public float desiredScale;
    public float startDelay;

    float shrinkRate;
    float currentScale;
    float rampEndTime;
    float startPoint;

    // Use this for initialization
    void Start () {
        // Turns the relative delay into an absolute time.
        startDelay = startDelay + Time.time;
        currentScale = transform.localScale.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time >= startDelay)
        {
            // A startPoint of 0 means the collapse has not started; the first frame after the
            // delay sets a one-second ramp.
            if (startPoint == 0 ) {
                startPoint = Time.time;
                rampEndTime = startPoint + 1;
            }

            if (mainOrb)
            {
                if (transform.localScale.x > desiredScale)
                {
                    // The rate ramps from 0 to 0.1; times 3 this gives up to 0.3 scale per second.
                    // For example, half a second in the orb shrinks at 0.15 per second.
                    shrinkRate = Mathf.InverseLerp(startPoint, rampEndTime, Time.time) * 0.1f;
                    currentScale = (currentScale - shrinkRate * Time.deltaTime * 3);
                    Vector3 newScale = new Vector3(currentScale, currentScale, currentScale);
                    transform.localScale = newScale;
                }
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, mainOrbPos.position, moveSpeed * Time.deltaTime);

                // Shrinks at up to 0.1 scale per second, only while within 1 unit of the main orb.
                if (transform.localScale.x > desiredScale && Vector3.Distance(transform.position, mainOrbPos.position) < 1)
                {
                    shrinkRate = Mathf.InverseLerp(startPoint, rampEndTime, Time.time);
                    currentScale = (currentScale - shrinkRate * Time.deltaTime / 10);
                    Vector3 newScale = new Vector3(currentScale, currentScale, currentScale);
                    transform.localScale = newScale;
                }

            }
        }
    }
}

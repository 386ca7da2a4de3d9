/*
 * Pulses a Light's intensity between minIntensity and maxIntensity, using the assigned light or
 * else one on this object. Each fixed step eases toward the current bound, and since that easing
 * never quite arrives, direction flips on ratio thresholds set by changeFrom.
 */
using UnityEngine;

public class LightIntensityAnimator : MonoBehaviour
{

    public Light light;

    public float changeFrom = 0.9f;

    public float maxIntensity;
    public float minIntensity;

    bool intensityGoingUp = true;

    public float startingIntensity;
    public float speed;
    
    void Start()
    {
        if (light == null)
        {
            light = GetComponent<Light>();

            if (light == null)
            {
            
                Debug.LogWarning("There is no light!");
            }
        }

    }

    void FixedUpdate()
    {

        if (light == null)
        {
            return;
        }

        float targetIntensity;

        if (intensityGoingUp)
        {
            targetIntensity = maxIntensity;
        }
        else
        {
            targetIntensity = minIntensity;
        }
        // Closes fixedDeltaTime times speed of the remaining gap per step, e.g. 0.02 times 5
        // closes a tenth.
        light.intensity = Mathf.Lerp(light.intensity, targetIntensity , Time.fixedDeltaTime * speed);

        // With max 2 and changeFrom 0.9, intensity starts falling once it passes 1.8.
        if (intensityGoingUp && (light.intensity / maxIntensity > changeFrom))
        {
            intensityGoingUp = false;

            return;
        }

        // Turns back up once min/current exceeds changeFrom, e.g. min 1 flips when intensity drops
        // below about 1.11.
        // A zero minimum flips once intensity falls below (1 - changeFrom) of maxIntensity.
        if (!intensityGoingUp && (minIntensity <= 0f
            ? light.intensity / maxIntensity < 1f - changeFrom
            : minIntensity / light.intensity > changeFrom))
        {
            intensityGoingUp = true;


        }


    }
}

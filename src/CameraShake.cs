/*
 * Jitters a transform's local position by a random offset inside a sphere while shakeDuration
 * counts down, shrinking the amplitude once the duration falls below reductionThreshold.
 */
using UnityEngine;
 
public class CameraShake : MonoBehaviour
{
    public Transform camTransform;
    public float shakeDuration, shakeAmount = 0.7f, decreaseFactor = 1.0f;
    private float shakeMaxDur, shakeMax;
    public float reductionThreshold;

    private Vector3 originalPos;
    private Vector3 shakeOffset;

     
    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
        shakeMaxDur = shakeDuration;
        // Starting amplitude, used to set the ramp-down rate.
        shakeMax = shakeAmount;
    }
     
    void Update()
    {
        // Last frame's offset is taken off first, so the shake does not drift and moves made
        // since then are kept.
        camTransform.localPosition -= shakeOffset;
        shakeOffset = Vector3.zero;
        originalPos = camTransform.localPosition;

        if (shakeDuration > 0)
        {
            shakeOffset = Random.insideUnitSphere * shakeAmount;
            camTransform.localPosition = originalPos + shakeOffset;

            shakeDuration -= Time.deltaTime * decreaseFactor;

            if (shakeDuration < reductionThreshold)
            {
                // Amplitude falls by shakeMax / reductionThreshold per second; with 0.7 and 0.5
                // that is 1.4 per second.
                shakeAmount -= Time.deltaTime * (shakeMax / reductionThreshold);
            }
        }
        else
        {
            shakeDuration = 0f;
            camTransform.localPosition = originalPos;
        }
    }
 }

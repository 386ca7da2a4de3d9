/*
 * Each Select while the torch is not selected toggles it, spawning flame and dying-fire effects
 * from UnitSelection.Instance prefabs and a separate Light object. A new light starts at zero
 * intensity and range, and LightIntensityUp brightens it over one second. Once the torch is put
 * out, LightIntensityDown dims the light over one second and then destroys it. Audio swaps between
 * a looping burning clip and one-shot light and extinguish clips.
 */
using UnityEngine;

/// <summary>
/// Torch that can be lit and extinguished by selecting it.
/// </summary>
public class Torch : HiveObject
{
    public Transform spawningPoint;
    public Transform lightPosition;
    public Color TorchLightColour = Color.red;
    public float TorchLightIntensity = 1;
    public float TorchLightRange = 50;
    Transform flame;
    Transform fireDying;
    GameObject lightGameObject;

    public bool FireOn;
    public bool DontSpawnLight;

    public LightType LightsType;

    public AudioClip lightaudioclip;
    public AudioClip lightextinguishaudioclip;
    public AudioClip lightburningaudioclip;

    private AudioSource audiosource;

    /// <summary>
    /// Fade-in state: timeH is when it ends, timeIntens is when it started, and timer is the
    /// elapsed time the next step waits for; the fields ending in 2 do the same for the fade-out.
    /// </summary>
    float timeH = 0;
    float timeIntens = 0;
    float timer = 0;

    float timeH2 = 0;
    float timeIntens2 = 0;
    float timer2 = 0;

    private Light cachedLight;

    public override void Awake()
    {
        base.Awake();
        audiosource = GetComponent<AudioSource>();
        if (FireOn)
        {
            if(audiosource != null && !audiosource.isPlaying)
            {
                if(lightburningaudioclip != null)
                {
                    audiosource.clip = lightburningaudioclip;
                }
                audiosource.loop = true;
                audiosource.Play();
            }
            // The flame is not parented to the torch; it is only placed at spawningPoint.
            flame = Instantiate(UnitSelection.Instance.flame);
            flame.transform.position = spawningPoint.position;
            if (!DontSpawnLight)
            {
                lightGameObject = new GameObject("The Light");
                cachedLight = lightGameObject.AddComponent<Light>();
                cachedLight.color = TorchLightColour;
                cachedLight.intensity = 0;
                cachedLight.range = 0;

                lightGameObject.transform.position = lightPosition.position;
            }
            timeH = Time.time + 1;
            timeIntens = Time.time;
            timer = .1f;
        }
    }

    void Update()
    {
        // Runs every frame, lit or not; outside the second after lighting, its time check fails
        // and nothing changes.
        LightIntensityUp();

        if (!FireOn)
        {
            LightIntensityDown();
        }
    }

    public override void Deselect()
    {
        if (Selected)
        {
            OnDeselected();
        }
    }

    public override void Select()
    {
        if (!Selected)
        {
            OnSelected();
            if (FireOn)
            {
                if (audiosource != null)
                {
                    audiosource.clip = lightextinguishaudioclip;
                    audiosource.Play();
                    audiosource.loop = false;
                }

                // Setting FireOn to false makes Update call LightIntensityDown, which carries out
                // this one-second fade-out.
                timeH2 = Time.time + 1;
                timeIntens2 = Time.time;
                timer2 = .1f;

                fireDying = Instantiate<Transform>(UnitSelection.Instance.fireDying);
                fireDying.transform.position = spawningPoint.position;

                FireOn = false;
            }
            else if (!FireOn)
            {
                if (audiosource != null)
                {
                    audiosource.clip = lightaudioclip;
                    audiosource.Play();
                    audiosource.loop = false;
                }

                // A light left over from an earlier fade-out is destroyed before a fresh one is
                // made.
                if (lightGameObject != null)
                {
                    Destroy(lightGameObject);
                }

                if (fireDying)
                {
                    Destroy(fireDying.gameObject);
                }

                FireOn = true;

                flame = Instantiate(UnitSelection.Instance.flame);
                flame.transform.position = spawningPoint.position;
                if (!DontSpawnLight)
                {
                    lightGameObject = new GameObject("The Light");
                    cachedLight = lightGameObject.AddComponent<Light>();
                    cachedLight.color = TorchLightColour;
                    cachedLight.intensity = 0;
                    cachedLight.range = 0;
                    lightGameObject.transform.position = lightPosition.position;
                }
                timeH = Time.time + 1;
                timeIntens = Time.time;
                timer = .1f;
            }
        }
    }

    public void LightIntensityUp()
    {
        // At most one step runs per frame, each at the next 0.1 s mark. With intensity 1 and range
        // 50, each step adds 0.1 and 5, reaching roughly the set values after the first second.
        if (Time.time - timeIntens >= timer && timeH > Time.time && lightGameObject != null)
        {
            cachedLight.intensity += TorchLightIntensity / 10;
            cachedLight.range += TorchLightRange / 10;
            timer += .1f;
        }
    }

    public void LightIntensityDown()
    {
        if (flame)
        {
            // The burning loop stops, but an extinguish clip that is already playing is left to
            // finish.
            Destroy(flame.gameObject, 0.3f);
            if (audiosource != null && audiosource.clip != lightextinguishaudioclip)
            {
                audiosource.Stop();
            }
        }
        // Takes a tenth off per 0.1 s step; once the second is over, the light object is
        // destroyed.
        if (Time.time - timeIntens2 >= timer2 && timeH2 > Time.time && lightGameObject != null)
        {
            cachedLight.intensity -= TorchLightIntensity / 10;
            cachedLight.range -= TorchLightRange / 10;
            timer2 += .1f;
        }
        else if (lightGameObject != null && timeH2 < Time.time)
        {
            Destroy(lightGameObject);
        }
    }
}

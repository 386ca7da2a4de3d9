/*
 * Lights or puts out a torch when the player clicks its collider with either mouse button while
 * Lightable is set. It spawns flame and dying-fire effects from UnitSelection.Instance prefabs and
 * fades a separate Light up over one second when lit. When put out, it fades the light down over
 * one second and then destroys it. It has no selection state, always creates the light, and looks
 * up its components each time they are used.
 */
using UnityEngine;

/// <summary>
/// Torch that can be lit and extinguished by clicking it.
/// </summary>
public class TorchNew : MonoBehaviour {
    public Transform spawningPoint;
    public Transform lightPosition;
    public Color TorchLightColour = Color.red;
    public float TorchLightIntensity = 1;
    public float TorchLightRange = 50;
    Transform flame;
    Transform fireDying;
    GameObject lightGameObject;

    public bool FireOn;
    public bool Lightable; 

    public LightType LightsType;

    public AudioClip Firelighting;

    float timeH = 0;
    float timeIntens = 0;
    float timer = 0;
    
    float timeH2 = 0;
    float timeIntens2 = 0;
    float timer2 = 0;

    void Start () {
        // A torch that starts unlit has its AudioSource stopped, so it stays silent until it is
        // lit.
        if (FireOn)
        {
            flame = Instantiate(UnitSelection.Instance.flame);
            flame.transform.position = spawningPoint.position;
            lightGameObject = new GameObject("The Light");
            lightGameObject.AddComponent<Light>();
            lightGameObject.GetComponent<Light>().intensity = 0;
            lightGameObject.GetComponent<Light>().range = 0;
            lightGameObject.GetComponent<Light>().color = TorchLightColour;
            lightGameObject.transform.position = lightPosition.position;
            timeH = Time.time + 1;
            timeIntens = Time.time;
            timer = .1f;
        }
        else if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Stop();
        }
    }

    void Update()
    {
        if (FireOn)
        {
            // A looping burning sound is kept playing while lit and stopped when put out.
            if (GetComponent<AudioSource>() != null && !GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().Play();
            }
            LightIntensityUp();
        }
        if (!FireOn)
        {
            LightIntensityDown();
        }

        RaycastHit hit;
        // The click has to land on this object's own collider within 1000 units along a ray from
        // the main camera through the mouse.
        if ((GetComponent<Collider>() != null) && Lightable && GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000))
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) { 
            // Stopping the burning loop first lets the Firelighting one-shot be heard alone when
            // the torch is put out.
            if (FireOn) GetComponent<AudioSource>().Stop();
            GetComponent<AudioSource>().PlayOneShot(Firelighting, 1.0f);

            if (FireOn)
                {
                    // Starts the one-second fade-out that LightIntensityDown carries out each
                    // frame while FireOn is false.
                    timeH2 = Time.time + 1;
                    timeIntens2 = Time.time;
                    timer2 = .1f;

                    fireDying = Instantiate<Transform>(UnitSelection.Instance.fireDying);
                    fireDying.transform.position = spawningPoint.position;

                    FireOn = false;
                }
                else if (!FireOn)
                {
                    // A light left from an earlier fade-out is removed and replaced by a new one
                    // that starts at zero intensity and range.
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
                    lightGameObject = new GameObject("The Light");
                    lightGameObject.AddComponent<Light>();
                    lightGameObject.GetComponent<Light>().intensity = 0;
                    lightGameObject.GetComponent<Light>().range = 0;
                    lightGameObject.GetComponent<Light>().color = TorchLightColour;
                    lightGameObject.transform.position = lightPosition.position;
                    timeH = Time.time + 1;
                    timeIntens = Time.time;
                    timer = .1f;
                }
            }
        }
    }

    public void LightIntensityUp()
    {
        // One step runs per 0.1 s mark within the first second, at most one per frame. With
        // TorchLightIntensity 1 and TorchLightRange 50, each step adds 0.1 intensity and 5 range.
        if (Time.time - timeIntens >= timer && timeH > Time.time && lightGameObject != null)
        {
            lightGameObject.GetComponent<Light>().intensity += TorchLightIntensity/10;
            lightGameObject.GetComponent<Light>().range += TorchLightRange/10;
            timer += .1f;
        }
    }
	
    public void LightIntensityDown()
    {
        if (flame)
        {
            Destroy(flame.gameObject, 0.3f);
        }
        // Takes a tenth off per 0.1 s step during the second after the torch is put out, then
        // destroys the light once that second is over.
        if (Time.time - timeIntens2 >= timer2 && timeH2 > Time.time && lightGameObject != null)
        {
            lightGameObject.GetComponent<Light>().intensity -= TorchLightIntensity / 10;
            lightGameObject.GetComponent<Light>().range -= TorchLightRange / 10;
            timer2 += .1f;
        }
        else if (lightGameObject != null && timeH2 < Time.time)
        {
            Destroy(lightGameObject);
        }
    }
}

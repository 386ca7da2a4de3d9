/*
 * Singleton that plays a random build sound through the audio source on the object named
 * UISoundSource, which it finds in Start.
 */
using UnityEngine;

public class UIButtonSounds : MonoBehaviour
{
    public static UIButtonSounds Instance;

    private AudioSource audioSource;

    [SerializeField] AudioClip[] buildUnitSound = new AudioClip[0];
    [SerializeField] AudioClip[] buildBuildingSound = new AudioClip[0];
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }
    void Start()
    {
        audioSource = GameObject.Find("UISoundSource").GetComponent<AudioSource>();
    }
    void OnDestroy()
    {
        // Only the registered instance clears the static field, so a duplicate destroyed in Awake
        // leaves the live instance registered.
        if (Instance == this)
        {
            Instance = null;
        }
    }
    public void PlaySound(SoundType type)
    {
        if (audioSource == null)
        {
            // Calls made before Start has assigned audioSource also end up here.
            Debug.LogError("Audiosource is missing!", this);
            return;
        }
        switch (type)
        {
            case SoundType.BuildUnit:
                if (buildUnitSound.Length > 0)
                {
                    // The integer Random.Range excludes its maximum, so r runs from 0 to Length-1;
                    // an empty array plays nothing.
                    int r = Random.Range(0, buildUnitSound.Length);
                    audioSource.PlayOneShot(buildUnitSound[r]);
                }
                break;
            case SoundType.BuildBuilding:
                if (buildBuildingSound.Length > 0)
                {
                    int r = Random.Range(0, buildBuildingSound.Length);
                    audioSource.PlayOneShot(buildBuildingSound[r]);
                }
                break;
        }
    }

    public enum SoundType
    {
        BuildUnit,
        BuildBuilding
    }
}

/*
 * Destroys its GameObject once the attached particle system's start lifetime plus 0.1 seconds has
 * passed since Start.
 */
using UnityEngine;

public class ParticleSystemDestroyer : MonoBehaviour {

	public ParticleSystem particleSystem;

    /// <summary>
    /// Deadline in Time.time; it stays infinite until Start finds a particle system.
    /// </summary>
    float taaOnPaskaGimpHack = Mathf.Infinity;
    bool destroyed = false;

    // Use this for initialization
    void Start () {
		particleSystem = GetComponent<ParticleSystem> ();
		if (particleSystem == null) {
			Debug.LogWarning ("There is no particle system");
			return;
		}
        taaOnPaskaGimpHack = Time.time + particleSystem.startLifetime + 0.1f;
    }

    // Update is called once per frame
    void Update () {
		if (particleSystem != null)
        {
            if (taaOnPaskaGimpHack < Time.time && !destroyed)
            {
                DestroyThis();
            }
        }
        else
        {
			// While no system is found, repeats the lookup each frame and logs a warning each
			// time.
			particleSystem = GetComponent<ParticleSystem> ();
			if (particleSystem == null) {
				Debug.LogWarning ("There is no particle system");
			}
        }
	}

    void DestroyThis()
    {
        destroyed = true;
        Destroy(gameObject);

    }
}

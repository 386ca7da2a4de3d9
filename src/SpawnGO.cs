using UnityEngine;

/// <summary>
/// Spawns GameObject when Awake is called.
/// </summary>
public class SpawnGO : MonoBehaviour
{
    /// <summary>
    /// Defines if this gameobject should spawn at Awake. Can instead be spawned by getting a reference to the component and calling GetOrSpawn()
    /// </summary>
    public bool autoSpawn = true;
    /// <summary>
    /// GameObject to spawn
    /// </summary>
    public GameObject objToSpawn;
    public GameObject SpawnedObject { get; private set; }

    void Awake()
    {
        if(autoSpawn)
        {
            Spawn();
        }

    }

    private void Spawn()
    {
        // Spawns at this position with no rotation; a second call replaces the reference without
        // destroying the earlier object.
        SpawnedObject = Instantiate(objToSpawn, transform.position, Quaternion.identity);
        HiveObject hiveObject = SpawnedObject.GetComponent<HiveObject>();
        if(hiveObject != null)
        {
            // Marks the spawned object as not player-made.
            hiveObject.CreatedByPlayer = false;
        }
    }

    /// <summary>
    /// If the GameObject has not been spawned yet, it spawns it, and returns the spawned gameobject.
    /// </summary>
    /// <returns></returns>
    public GameObject GetOrSpawn()
    {
        // Unity's null check is also true after the spawned object was destroyed, so a destroyed
        // object gets spawned again.
        if (SpawnedObject == null)
        {
            Spawn();
        }
        return SpawnedObject;
    }

}

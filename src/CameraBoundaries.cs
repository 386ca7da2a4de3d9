/*
 * A singleton that decides whether a point lies over an allowed area. Start gathers every collider
 * under the listed transforms, and IsPositionAllowed casts a ray straight down from the point
 * against each collider. With no colliders configured, every point is allowed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraBoundaries : MonoBehaviour
{
    public static CameraBoundaries Instance { get; private set; }

    [SerializeField]
    private List<Transform> allowedAreas = new List<Transform>();

    private List<Collider> allowedColliders;

    void Awake()
    {
        Instance = this;
    }

    void Start()
	{
        allowedColliders = new List<Collider>();
        foreach(Transform _transform in allowedAreas)
        {
            if(_transform == null)
                continue;
            
            // Nested children count too, so one listed parent can hold a whole set of area
            // colliders.
            Collider[] colliders = _transform.GetComponentsInChildren<Collider>();
            if(colliders != null)
                allowedColliders.AddRange(colliders);
        }
        
        if(allowedColliders.Count == 0)
            Debug.LogWarning("No CameraBoundaries set");
    }

    public bool IsPositionAllowed(Vector3 pos)
    {
        if(allowedColliders.Count == 0)
            return true;
        
        RaycastHit hit;
        foreach(Collider col in allowedColliders)
        {
            // Collider.Raycast tests only this collider, so other geometry can't block it. A point
            // below the collider's surface, or more than 1000 units above it, finds no hit.
            if(col.Raycast(new Ray(pos, Vector3.down), out hit, 1000))
            {
                return true;
            }
        }
        return false;
    }

    void LateUpdate()
    {
    }
}

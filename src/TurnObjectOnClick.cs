/*
 * Turns the object by turnAmount degrees about one chosen axis each time its collider is clicked,
 * moving at speed degrees per second in a coroutine. The turning flag blocks new clicks until the
 * turn ends. The angles are kept in the rotation field instead of being read back from the
 * transform, so they keep growing past 360.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurnObjectOnClick : MonoBehaviour {

    public float turnAmount = 40f;
    public float speed = 20f;
    public TurnAxels turnAxel;
    float newAngle;
    Vector3 rotation;
    bool turning;

    public AudioClip RotationSound;

    void Awake()
    {
        // Angles are read only here, so later changes made to the transform elsewhere are
        // overwritten by the next turn.
        rotation = transform.eulerAngles;
    }

    void Update()
    {
        if(GetComponent<Collider>() == null)
        {
            Debug.LogError("Collider is missing on turnable object");
        }

        if ((GetComponent<Collider>() != null) && !Screen.lockCursor && !turning)
        {
            RaycastHit hit;
            // Either mouse button counts, but only if the ray from the main camera through the
            // mouse hits this collider within 200 units.
            if (Input.GetMouseButtonDown(0) && (GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 200)) || Input.GetMouseButtonDown(1) && (GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 200)))
            {
                turning = true;
                if (turnAxel == TurnAxels.X)
                {
                    StartCoroutine(RotateX());
                }
                else if (turnAxel == TurnAxels.Y)
                {
                    StartCoroutine(RotateY());
                }
                else if (turnAxel == TurnAxels.Z)
                {
                    StartCoroutine(RotateZ());
                }
                if (turning && GetComponent<AudioSource>() != null && RotationSound != null)
                {
                    GetComponent<AudioSource>().PlayOneShot(RotationSound, 0.7f);
                }
            }
        }
    }

    public IEnumerator RotateY()
    {
        // For example, a turnAmount of 40 at speed 20 takes two seconds; a zero or negative
        // turnAmount ends at once without turning.
        newAngle = rotation.y + turnAmount;
        while (rotation.y < newAngle)
        {
            rotation.y = Mathf.MoveTowards(rotation.y, newAngle, speed * Time.deltaTime);
            transform.eulerAngles = rotation;
            yield return rotation;
        }
        // Flooring drops any fraction left in the angle, and clearing turning lets the next click
        // start a new turn.
        rotation.y = Mathf.Floor(rotation.y);
        turning = false;
    }

    public IEnumerator RotateX()
    {
        newAngle = rotation.x + turnAmount;
        while (rotation.x < newAngle)
        {
            rotation.x = Mathf.MoveTowards(rotation.x, newAngle, speed * Time.deltaTime);
            transform.eulerAngles = rotation;
            yield return rotation;
        }
        rotation.x = Mathf.Floor(rotation.x);
        turning = false;
    }

    public IEnumerator RotateZ()
    {
        newAngle = rotation.z + turnAmount;
        while (rotation.z < newAngle)
        {
            rotation.z = Mathf.MoveTowards(rotation.z, newAngle, speed * Time.deltaTime);
            transform.eulerAngles = rotation;
            yield return rotation;
        }
        rotation.z = Mathf.Floor(rotation.z);
        turning = false;
    }
}

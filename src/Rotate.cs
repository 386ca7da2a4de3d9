/*
 * Drives one of two motions, chosen by isDeathSpinWheel. As a plain rotator, Update turns the
 * object about each enabled axis at speed degrees per second, orbiting target when around is set.
 * As a death spin wheel, it shuttles between the start position and target: spin up, slide, spin
 * down, then flip direction. reverse, ready and moving carry that state across frames. Any Unit
 * entering the trigger loses its full maxLife.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float speed;
    public float maxSpeed;
    public float moveSpeed;
    public float accelerationSpeed;
    public Transform target;
    public Transform wheel;
    public bool around;
    public bool rotX;
    public bool rotY = true;
    public bool rotZ;
    public bool isDeathSpinWheel;
    public bool trapActive;
    public bool reverse;
    public bool moving;
    public bool ready;
    public Vector3 startPos;
    public Vector3 targetPos;

    private void Start()
    {
        if (isDeathSpinWheel)
        {
            // Both ends are captured once here, so moving target afterwards does not change the
            // path.
            startPos = transform.position;
            targetPos = target.position;

            // Starting reversed places the wheel at the target, so its first leg runs back to the
            // start.
            if (reverse)
                transform.position = targetPos;
        }
    }

    private void Update()
    {
        if (isDeathSpinWheel)
        {
            // moving keeps a leg running to its end after trapActive goes false. Each leg ends by
            // clearing moving, so with the trap off the wheel stops there.
            if (trapActive || moving)
            {
                if (!reverse)
                {
                    if (!ready)
                    {
                        moving = true;

                        // Example: accelerationSpeed 10 and maxSpeed 50 take about 5 seconds to
                        // reach full spin before the slide begins.
                        if (speed < maxSpeed)
                        {
                            speed += accelerationSpeed * Time.deltaTime;
                        }
                        else if (speed >= maxSpeed)
                        {
                            ready = true;
                        }
                    }
                    else if (ready)
                    {
                        // The slide ends within 1 unit of the target, not exactly on it. Speed
                        // then winds down to 0 or below before the leg flips.
                        if (Vector3.Distance(transform.position, targetPos) > 1f)
                        {
                            transform.position = Vector3.MoveTowards(transform.position, targetPos, moveSpeed * Time.deltaTime);
                        }
                        else if (speed > 0f)
                        {
                            speed -= accelerationSpeed * Time.deltaTime;
                        }
                        else if (speed <= 0f)
                        {
                            reverse = true;
                            ready = false;
                            moving = false;
                        }
                    }
                }
                else if (reverse)
                {
                    if (!ready)
                    {
                        moving = true;

                        // The return leg mirrors the forward one with negative speed, so the wheel
                        // spins the other way.
                        if (speed > (-maxSpeed))
                        {
                            speed -= accelerationSpeed * Time.deltaTime;
                        }
                        else if (speed <= (-maxSpeed))
                        {
                            ready = true;
                        }
                    }
                    else if (ready)
                    {
                        if (Vector3.Distance(transform.position, startPos) > 1f)
                        {
                            transform.position = Vector3.MoveTowards(transform.position, startPos, moveSpeed * Time.deltaTime);
                        }
                        else if (speed < 0f)
                        {
                            speed += accelerationSpeed * Time.deltaTime;
                        }
                        else if (speed >= 0f)
                        {
                            reverse = false;
                            ready = false;
                            moving = false;
                        }
                    }
                }

                // Only the wheel spins, about its own local right axis; this object only slides.
                wheel.transform.Rotate(Vector3.right, (Time.deltaTime * speed));
            }

            // The collider goes off while the trap is idle and on while it is active. While the
            // trap is off but a leg is still finishing, the collider is left as it was.
            if (GetComponent<BoxCollider>().enabled && !trapActive && !moving)
                GetComponent<BoxCollider>().enabled = false;
            else if (!GetComponent<BoxCollider>().enabled && trapActive)
                GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            // Each axis is handled separately, so enabling several applies each rotation in the
            // same frame.
            if (rotY)
            {
                if (around)
                {
                    transform.RotateAround(target.transform.position, Vector3.up, Time.deltaTime * speed);
                }
                else
                {
                    transform.Rotate(Vector3.up, Time.deltaTime * speed);
                }
            }
            if (rotX)
            {
                if (around)
                {
                    transform.RotateAround(target.transform.position, Vector3.right, Time.deltaTime * speed);
                }
                else
                {
                    transform.Rotate(Vector3.right, Time.deltaTime * speed);
                }
            }
            if (rotZ)
            {
                if (around)
                {
                    transform.RotateAround(target.transform.position, Vector3.forward, Time.deltaTime * speed);
                }
                else
                {
                    transform.Rotate(Vector3.forward, Time.deltaTime * speed);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            var unit = other.gameObject.GetComponent<Unit>();
            // Taking maxLife from the current Life leaves zero or less whenever Life is at most
            // maxLife; for example, 30 - 100 gives -70.
            unit.Life = unit.Life - unit.maxLife;
        }
    }
}

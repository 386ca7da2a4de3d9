/*
 * Controls a nestling launched from a behemoth. Firing starts a three-stage flight, run in
 * FixedUpdate: first to a point ahead of the behemoth, then to one side of it, then to a spot
 * behind it. Update marks the nestling as returning once it is no longer attacking. After the
 * return timer runs out near the spot behind the behemoth, it refills a spawn slot on the behemoth
 * and destroys itself. The stage flags are checked in order, so only one stage runs per physics
 * step.
 */
using UnityEngine;

public class NestlingStatus : MonoBehaviour
{
    public float ReturnDistance = 10;

    private bool returningToBehemoth = false;
    public bool ReturningToBehemoth {
        get { return returningToBehemoth; }
        set {
            // The one-second timer is reset only when the value changes from false to true.
            if (value != returningToBehemoth && value == true) {
                returnTimer = 1;
            }
            returningToBehemoth = value;
        }
    }
    public Unit OriginBehemoth;
    private Unit unit;

    private float returnTimer = 0;
    private float repeatTimer = 1;

    // BarrelRoll vars
    private bool firstRoll;
    private bool secondRoll;
    private bool thirdRoll;
    public bool rolling { get { return firstRoll || secondRoll || thirdRoll; } }
    private bool right;
    private Vector3 firstWaypoint;

    void Start()
    {
        unit = GetComponent<Unit>();
    }

    public void FiredProjectile()
    {
        ReturningToBehemoth = true;
        if (ReturningToBehemoth)
        {
            Debug.Log("Do a barrel roll");
            unit.ClearTasks();
            firstRoll = true;
            // The first waypoint lies on the behemoth's forward axis, at half the current distance
            // between nestling and behemoth.
            firstWaypoint = OriginBehemoth.transform.position + OriginBehemoth.transform.forward * (Vector3.Distance(transform.position, OriginBehemoth.transform.position) / 2);
            // This picks left or right with equal chance; Range(0, 2) returns 0 or 1.
            right = UnityEngine.Random.Range(0, 2) == 1 ? true : false;
        }
    }

    private void OnDrawGizmos()
    {
        Vector3 center = firstWaypoint;
        Gizmos.DrawWireCube(center, Vector3.one);
    }

    void Update()
    {
        if (!(unit.CurrentTask is AttackTask))
        {
            // This writes the field, not the property, so returnTimer is not reset here.
            returningToBehemoth = true;
        }

        if (ReturningToBehemoth)
        {
            // The target is the point ReturnDistance behind the behemoth's body. For example, with
            // the default of 10, the nestling must come within 5 of that point.
            float distance = Vector3.Distance(transform.position, OriginBehemoth.transform.position + (-OriginBehemoth.Body.forward) * ReturnDistance);
            // The timer only counts down while the nestling is returning, and the distance is
            // checked only after the timer has reached zero.
            if ((returnTimer -= Time.deltaTime) <= 0 && distance <= ReturnDistance/2)
            {
                OriginBehemoth.BehemothStatus.ReturnNestling();
                Destroy(gameObject);
            }
        }
    }

    void FixedUpdate()
    {
        if (firstRoll)
        {
            Roll();
            return;
        }
        if (secondRoll)
        {
            Roll2();
            return;
        }
        if (thirdRoll)
        {
            Roll3();
            return;
        }
    }

    private void Roll()
    {
        Vector3 newPos = firstWaypoint - transform.position;
        newPos = newPos.normalized;
        Quaternion targetRotation = Quaternion.LookRotation(newPos, Vector3.up);
        unit.Body.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 3f);
        // The body moves forward a fixed Speed each physics step, while its heading turns toward
        // the target.
        unit.Body.position += unit.Body.forward * unit.Speed;
        if (Vector3.Distance(transform.position, firstWaypoint) <= ReturnDistance)
        {
            // The nestling moves to the side stage once it is within ReturnDistance of the
            // waypoint.
            firstRoll = false;
            secondRoll = true;
        }
    }

    private void Roll2()
    {
        // The side target is twice ReturnDistance to the behemoth's right or left, as chosen in
        // FiredProjectile.
        Vector3 newPos = (OriginBehemoth.Body.position + (right ? OriginBehemoth.Body.right : -OriginBehemoth.Body.right) * ReturnDistance * 2) - transform.position;
        newPos = newPos.normalized;
        Quaternion targetRotation = Quaternion.LookRotation(newPos, Vector3.up);
        unit.Body.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 3f);
        unit.Body.position += unit.Body.forward * unit.Speed;
        if (Vector3.Distance(transform.position, OriginBehemoth.Body.position + (right ? OriginBehemoth.Body.right : -OriginBehemoth.Body.right) * ReturnDistance * 2) <= ReturnDistance)
        {
            secondRoll = false;
            thirdRoll = true;
        }
    }

    private void Roll3()
    {
        // The last stage steers toward the spot behind the behemoth, turning faster (factor 4). It
        // never clears thirdRoll, so it keeps running until Update destroys the nestling.
        Vector3 newPos = (OriginBehemoth.Body.position + (-OriginBehemoth.Body.forward) * ReturnDistance) - transform.position;
        newPos = newPos.normalized;
        Quaternion targetRotation = Quaternion.LookRotation(newPos, Vector3.up);
        unit.Body.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 4f);
        unit.Body.position += unit.Body.forward * unit.Speed;
    }
}

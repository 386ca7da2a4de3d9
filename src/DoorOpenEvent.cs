/*
 * Opens a door when fired: shows the handle, spawns a dust effect at the spawn point, plays the
 * open animation once and an optional sound, and sets a Door component on the animated object
 * moving. With openOnlyOnce set, later firings do nothing.
 */
using UnityEngine;

public class DoorOpenEvent : EventBase
{
    public AnimationHandler animationHandler;

    public GameObject DoorHandle;
    private Transform DoorDust;
    public Transform spawningPoint;
    public AudioClip CliptoPlay;
    public bool openOnlyOnce;

    private bool opened;


    public override void FireEvent()
    {
        if (!openOnlyOnce || !opened)
        {
            DoorHandle.SetActive(true);
            DoorDust = Instantiate(UnitSelection.Instance.doorDust) as Transform;
            DoorDust.transform.position = spawningPoint.position;
            // The dust copy is destroyed after ten seconds, so repeated firings don't pile up
            // effects.
            Destroy(DoorDust.gameObject, 10f);
            animationHandler.PlayAnimation(AnimationTypes.Open, AnimationStates.Once, false);
            if (CliptoPlay != null)
            {
                GetComponent<AudioSource>().clip = CliptoPlay;
                GetComponent<AudioSource>().Play();
            }
            // The Door component is optional; without it only the animation and effects run.
            var door = animationHandler.GetComponent<Door>();
            if (door != null)
            {
                door.DoorPositionBottom = false;
                door.Gear_rotate = true;
            }

            opened = true;
        }
    }
}

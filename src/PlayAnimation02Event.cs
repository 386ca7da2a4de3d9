/*
 * Plays the named clip on the target object's legacy Animation component when fired.
 */
using UnityEngine;

public class PlayAnimation02Event : EventBase
{
    [SerializeField]
    private GameObject ObjectToAnimate;

    [SerializeField]
    private string animType;


    public override void FireEvent()
    {
        ObjectToAnimate.GetComponent<Animation>().Play(animType);
    }
}

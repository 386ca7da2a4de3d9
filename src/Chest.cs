/*
 * Toggles a chest between open and closed on each Select, playing the matching animation. Further
 * selects are ignored until animationEnded is called back.
 */
using UnityEngine;

public class Chest : HiveObject
{
    public Transform spawningPoint;
    GameObject ChestLid;

    bool animationEnd = true;

    public bool ChestOpened = false;

    public AnimationHandler animationHandler;

    public override void Start()
    {
        base.Start();
        if (ChestOpened == true)
        {
            // A chest set as opened plays its open animation at start.
            animationHandler.PlayAnimation(AnimationTypes.Open, AnimationStates.Once, new AnimationClipClass.End(this.animationEnded));
        }
    }
    public override void Deselect()
    {
        if (Selected)
        {

            OnDeselected();

        }
    }

    public override void Select()
    {
        // Acts only when not already Selected and the previous animation has finished.
        if (Selected == false && animationEnd)
        {
            animationEnd = false;

            OnSelected();

            if (ChestOpened == false)
            {
                Debug.Log("Opening Chest");
                animationHandler.PlayAnimation(AnimationTypes.Open, AnimationStates.Once, new AnimationClipClass.End(this.animationEnded));
                ChestOpened = true;
            }
            else if (ChestOpened == true)
            {
                Debug.Log("Closing Chest");
                animationHandler.PlayAnimation(AnimationTypes.Close, AnimationStates.Once, new AnimationClipClass.End(this.animationEnded));
                ChestOpened = false;
            }
        }
    }
    public void animationEnded()
    {
        animationEnd = true;
    }
}

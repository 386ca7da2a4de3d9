/*
 * Holds while the assigned cutscene's own object is active and the cutscene has not played yet.
 */
using UnityEngine;

public class CutsceneNotPlayedEventCondition : EventConditionBase
{
    public Cutscene getCutscene
    {
        get
        {
            return this.cutscene;
        }
    }

    public override bool IsOk()
    {
        return this.cutscene.gameObject.activeSelf && this.cutscene.PlayedCount == 0;
    }

    [SerializeField]
    private Cutscene cutscene;
}

/*
 * Base component for AI conditions: IsOk reports whether the condition holds.
 */
using UnityEngine;
public abstract class CampaignAIConditionBase : MonoBehaviour
{
    public abstract bool IsOk();
    public abstract void GiveTaskToCompleteCondition();
}

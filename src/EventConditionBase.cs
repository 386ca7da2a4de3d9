/*
 * Base for components that answer through IsOk whether their condition is currently met.
 */
using UnityEngine;

public abstract class EventConditionBase : MonoBehaviour
{
	public abstract bool IsOk();
}

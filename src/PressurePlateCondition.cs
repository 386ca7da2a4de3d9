/*
 * Acts as a pressure plate: the condition is met while a unit of one of the enabled types is on
 * the trigger. Enter and exit events from the Unit layer switch the effect, the sound and the on
 * flag, and IsOk simply reports that flag.
 */
using UnityEngine;

public class PressurePlateCondition : EventConditionBase
{
    public bool on;
    public bool worker;
    public bool queen;
    public bool lego;
    public bool hunter;
    public Collider trigger;
    public GameObject effect;
    public bool TurnOnGameobject;

    public override bool IsOk()
    {
        if (on)
        {
            return true;
        }
        return false;
    }

    private void Start()
    {
        // The collider is forced on at start so the trigger callbacks fire even if it was disabled
        // in the scene.
        trigger.enabled = true;
    }
    
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("IS HIT");
        if (other.gameObject.layer == (LayerMask.NameToLayer("Unit")))
        {
            Debug.Log("IS UNIT");
            if (OnContactControl(other))
            {
                StartTrigger();
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == (LayerMask.NameToLayer("Unit")))
        {
            if (OnContactControl(other))
            {
                StopTrigger();
            }
        }
    }

    //Metodi määrittelee tapahtuuko jokin trigger vai ei
    private bool OnContactControl(Collider other)
    {
        // Each type flag opts that unit type in, and the unit must match one enabled flag.
        // Example: with only worker and hunter set, a Legionnaire entering changes nothing.
        return (worker && other.gameObject.GetComponent<Unit>().UnitType == UnitTypes.Worker)
            || (queen && other.gameObject.GetComponent<Unit>().UnitType == UnitTypes.HiveQueen)
            || (lego && other.gameObject.GetComponent<Unit>().UnitType == UnitTypes.Legionnaire)
            || (hunter && other.gameObject.GetComponent<Unit>().UnitType == UnitTypes.Hunter);
    }

    private void StartTrigger()
    {
        if (TurnOnGameobject)
        {
            effect.SetActive(true);
        }
        // The particle system is played whether or not the effect object was toggled on.
        effect.GetComponent<ParticleSystem>().Play();
        // Only starting plays the sound; stopping leaves a playing sound to finish.
        GetComponent<AudioSource>().Play();
        on = true;
    }

    private void StopTrigger()
    {
        if (TurnOnGameobject)
        {
            effect.SetActive(false);
        }
        effect.GetComponent<ParticleSystem>().Stop();
        on = false;
    }

}

/*
 * Tells the WaterLowerRise component on this object to lower or raise the water by writing 1 or 2
 * into its WaterLowered field.
 */
using UnityEngine;

public class ChangeWaterLevelEvent : EventBase
{

    private WaterLowerRise water;
    public bool lower = true;

    void Start()
    {
        water = GetComponent<WaterLowerRise>();
    }

    public override void FireEvent()
    {
        if (this.lower)
        {
            Debug.Log("Lasketaan vettä");
            this.water.WaterLowered = 1;
        }
        else
        {
            Debug.Log("Nostetaan vettä");
            this.water.WaterLowered = 2;
        }
    }
}

/*
 * Moves the Water object, and Water2 by the same offsets, between the WaterLowPosition and
 * WaterHighPosition heights when selected. WaterLowered holds the state: 1 lowers, 2 raises, and
 * any other value leaves the water still. Each Select made while not selected reverses the
 * direction.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Raises or lowers water depending of which style the gameobject is set in editor
/// </summary>
public class WaterLowerRise : HiveObject
{
    public Transform spawningPoint;
    public float WaterLowPosition = 10;
    public float WaterHighPosition = 15;
    public float RiseTimer = 0.001f;
    public float LowerAmount = 1;
    public int WaterLowered;
    public GameObject Water;
    public GameObject Water2;
    
    float timeIntens = 0;
    float timer = 0;

    public override void Start()
    {
        base.Start();
    }

    void Update()
    {
        if(WaterLowered == 1)
        {
            //Water lowering
            DoWaterLower();
        }
        else if (WaterLowered == 2)
        {
            //Water raising
            DoWaterRise();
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
        WaterRise();
    }

    public void WaterRise()
    {
        if (!Selected)
        {
            OnSelected();

            if (WaterLowered == 2)
            {

                // Restarting the step clock makes the new movement begin from the current time.
                timer = RiseTimer;
                timeIntens = Time.time;
                WaterLowered = 1;
            }
            // if water is lowered, raise it up
            else if (WaterLowered == 1)
            {
                timer = RiseTimer;
                timeIntens = Time.time;
                WaterLowered = 2;
            }
            else
            {
                // From any other state it starts raising without resetting timer or timeIntens.
                WaterLowered = 2;
            }
        }
    }

    void DoWaterRise()
    {
        // At most one step runs per frame, each waiting until another RiseTimer seconds have
        // passed. A step moves LowerAmount * 0.001 units, so with LowerAmount 1, going from 10 to
        // 15 takes 5000 steps. Only Water's height is checked, so it can end one step past the
        // bound, and Water2 has no limit of its own.
        if (Water && Water.transform.position.y < WaterHighPosition && Time.time - timeIntens >= timer)
        {

            Water.transform.position += new Vector3(0, (LowerAmount * 0.001f), 0);
            if (Water2)
            {
                Water2.transform.position += new Vector3(0, (LowerAmount * 0.001f), 0);
            }
            timer += RiseTimer;
        }
    }

    void DoWaterLower()
    {
        if (Water && Water.transform.position.y > WaterLowPosition && Time.time - timeIntens >= timer)
        {
            Water.transform.position -= new Vector3(0, (LowerAmount * 0.001f), 0);
            if (Water2)
            {
                Water2.transform.position -= new Vector3(0, (LowerAmount * 0.001f), 0);
            }
            timer += RiseTimer;
        }
    }

}

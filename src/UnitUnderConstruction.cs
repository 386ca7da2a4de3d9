/*
 * Tracks one unit's build progress, advanced by a caller invoking Update each frame. The first
 * call starts construction, and completion marks the unit finished and decrements the creator
 * player's queued count for its type.
 */
using UnityEngine;

public class UnitUnderConstruction
{
    public bool       UnderConstruction { get; private set; }
    public UnitGroupTypes UnitType { get; private set; }
    public bool       FullyConstructed  { get; private set; }
    public Building   Creator           { get; private set; }

    private float     startTime;
    public  float     PercentDone;
    public  float     constructionTime;

    public UnitUnderConstruction(UnitGroupTypes unitType, Building creator, float time)
    {
        UnitType = unitType;
        Creator           = creator;
        PercentDone       = 0.0f;
        FullyConstructed  = false;
        UnderConstruction = false;
        constructionTime = time;
    }

    public void StartConstruction()
    {
        startTime         = Time.time;
        UnderConstruction = true;
        Debug.Log("Unit construction started");
    }

    public void Update()
    {
        // The early return makes the queue decrement happen only once.
        if (FullyConstructed)
            return;

        if (!UnderConstruction)
        {
            this.StartConstruction();
        }

        // Progress sums frame time over constructionTime: with constructionTime 5, a 0.02 s frame
        // adds 0.004, so the unit finishes after about 250 frames.
        this.PercentDone += Time.deltaTime / constructionTime;
        if (PercentDone >= 1.0f)
        {
            GameData.players[Creator.Player].unitQueue[(int)UnitType] -= 1;
            this.PercentDone      = 1.0f;
            this.FullyConstructed = true;
            this.UnderConstruction = false;
            Debug.Log("Unit ready");
        }
    }
}

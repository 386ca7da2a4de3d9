/*
 * Limits how many living units can be assigned to this object at once, and reports whether its
 * TargetDetails still holds resources. The list is created in Awake, so calls must come after it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitCountLimiter : MonoBehaviour
{
    public int maxUnitCount = 1;
    List<Unit> currentUnits;

    public TargetDetails details { get; private set; }

    public bool StillSpaceLeft()
    {
        UpdateUnitList();
        if(currentUnits.Count >= maxUnitCount)
        {
            return false;
        }

        return true;
    }

    public bool StillFoodOrMineralsLeft()
    {
        if (details != null && details.resourceAmount > 0)
        {
            return true;
        }

        return false;
    }

    public bool AddUnitIfSpace(Unit unit)
    {
        UpdateUnitList();

        if(currentUnits.Count < maxUnitCount)
        {
            currentUnits.Add(unit);
            return true;
        }


        return false;
    }

    public void RemoveUnit(Unit unit)
    {
        if (currentUnits.Contains(unit))
        {
            currentUnits.Remove(unit);
            Debug.Log("Removed unit to clear space");
        }
        else
        {
            Debug.Log("Unit not removed");
        }
    }


    /// <summary>
    /// Drops destroyed or dead units, stepping the index back after each removal so the shifted
    /// element is not skipped. With maxUnitCount 1, a dead assigned unit frees the slot on the next
    /// check.
    /// </summary>
    private void UpdateUnitList()
    {
        for(int i = 0; i < currentUnits.Count; i++)
        {
            if(currentUnits[i] == null || currentUnits[i].Life <= 0)
            {
                currentUnits.RemoveAt(i);
                i--;
            }
        }
    }

    private void Awake()
    {
        currentUnits = new List<Unit>();
        details = GetComponent<TargetDetails>();
    }
}

/*
 * Keeps a pool of construction-bar instances under its own transform, matched by index to entries
 * in ConstructionBars.Instance.constructionBars. Update hides bars that no longer have an active
 * entry, and UpdateConstructionBar shows, positions and fills one bar. UpdateConstructionBarCount
 * grows the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanvasConstructionBarManager : MonoBehaviour
{
    public static CanvasConstructionBarManager Instance;

    public GameObject ConstructionBarPrefab;

    List<CanvasConstructionBar> bars = new List<CanvasConstructionBar>();

    private void Awake()
    {
        // Only the first instance to wake claims Instance; later instances keep running but cannot
        // be reached through it.
        if (Instance == null)
            Instance = this;
    }

    void Update()
    {
        // Update only hides bars: a bar past the end of the entries, or whose entry is not active,
        // is switched off. Showing is left to UpdateConstructionBar.
        for (int i = 0; i < bars.Count; i++)
        {
            if (i >= ConstructionBars.Instance.constructionBars.Count)
                bars[i].gameObject.SetActive(false);
            else if (i < ConstructionBars.Instance.constructionBars.Count && !ConstructionBars.Instance.constructionBars[i].active)
                bars[i].gameObject.SetActive(false);
        }
    }

    public void UpdateConstructionBar(int index)
    {
        // Both bounds checks turn an out-of-range index into a silent no-op.
        if (index >= bars.Count)
            return;

        if (index >= ConstructionBars.Instance.constructionBars.Count)
            return;

        bars[index].gameObject.SetActive(true);
        bars[index].transform.position = ConstructionBars.Instance.constructionBars[index].position;

        //Construction
        Building b = ConstructionBars.Instance.constructionBars[index].building;
        float p = 0;
        // Progress is taken in priority order: the first unit, then the first upgrade, then the
        // building's own progressDone. If none applies, p stays 0 and no parts show.
        if (b.UnitsUnderConstruction.Count > 0)
        {
            p = b.unitsList[0].PercentDone;
        }
        else if (b.UpgradesUnderResearch.Count > 0)
        {
            p = b.upgradesList[0].PercentDone;
        } // building progress 
        else if(b.progressDone > 0)
        {
             p = b.progressDone;
        }
        bars[index].SetProgress(p);
    }

    public GameObject MakeNewConstructionBar()
    {
        return Instantiate(ConstructionBarPrefab, transform);
    }

    public void UpdateConstructionBarCount(int count)
    {
        // Counts every child of this transform. The pool only grows; a smaller count leaves the
        // extra bars for Update to hide.
        var cnt = transform.childCount;
        bool needRefresh = false;
        if (cnt < count)
        {
            for (int i = 0; i < count - cnt; i++)
            {
                MakeNewConstructionBar();
                needRefresh = true;
            }
        }

        if (needRefresh)
            bars = new List<CanvasConstructionBar>(GetComponentsInChildren<CanvasConstructionBar>(true));
    }

}

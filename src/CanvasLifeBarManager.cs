/*
 * Keeps one canvas life bar per entry of HealthBars.Instance.healthBars, matched by list index.
 * UpdateLifeBarCount grows the pool of bar objects under this transform and shows or hides each
 * one, and UpdateLifeBar then moves a single bar, sizes and colours it by what owns it, and sets
 * its fill from life over max life. The bars list and this transform's children are expected to
 * stay in step, because the count is read from childCount while UpdateLifeBar indexes into bars.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanvasLifeBarManager : MonoBehaviour 
{
    /// <summary>
    /// The first manager to wake becomes the shared instance; any later one leaves it unchanged.
    /// </summary>
    public static CanvasLifeBarManager Instance;
    public Color AllyColor = Color.white;
    public Color AllyColorBack = Color.white;
    public Color EnemyColor = Color.white;
    public Color EnemyColorBack = Color.white;
    public Color NeutralColor = Color.white;
    public Color NeutralColorBack = Color.white;

    public GameObject LifeBarPrefab;

    private List<CanvasLifeBar> bars = new List<CanvasLifeBar>();

    void Awake() {
        if(Instance == null)
        {
            Instance = this;
        }
    }

	public GameObject MakeNewLifeBar()
    {
        return Instantiate(LifeBarPrefab, transform);
    }

    public void UpdateLifeBar(int index)
    {
        // Indices past the health bar list are skipped, since the pool can hold more bars than
        // there are entries.
        if(index >= HealthBars.Instance.healthBars.Count)
        {
            return;
        }

        float currentLife = 0;
        float maxLife = 0;

        bars[index].transform.position = HealthBars.Instance.healthBars[index].position;

        GameObject gameObject = null;

        // A group is checked before a building. If neither is set, life and max life stay 0, so
        // the fill is not touched and the bar keeps its last size and colour.
        if(HealthBars.Instance.healthBars[index].group != null)
        {
            // Size codes: hive queens get 1, groups whose first unit is a boss get 2, and all
            // other groups get 0. The boss check reads Units[0], so the group needs at least one
            // unit.
            if( HealthBars.Instance.healthBars[index].group.UnitGroupType == UnitGroupTypes.HiveQueen )
            {
                UpdateBarSize(index, 1);
            }
            else if( HealthBars.Instance.healthBars[index].group.Units[0].boss )
            {
                UpdateBarSize(index, 2);
            }
            else
            {
                UpdateBarSize(index, 0);
            }

            // Player 0 is checked first, so a Player 0 group that is also marked neutral still
            // gets ally colours.
            if(HealthBars.Instance.healthBars[index].group.Player == 0)
            {
                UpdateBarColor(index, isAlly: true);
            }
            else if (HealthBars.Instance.healthBars[index].group.neutral)
            {
                UpdateBarColor(index, isAlly: true, isNeutral: true );
            }
            else
            {
                UpdateBarColor(index);
            }
            
            currentLife = HealthBars.Instance.healthBars[index].group.Life;
            maxLife = HealthBars.Instance.healthBars[index].group.MaxLife;
            gameObject = HealthBars.Instance.healthBars[index].group.gameObject;
        }
        else if(HealthBars.Instance.healthBars[index].building != null)
        {
            UpdateBarSize(index, 2);

            if (HealthBars.Instance.healthBars[index].building.Player == 0)
            {
                UpdateBarColor(index, isAlly: true);
            }
            else
            {
                UpdateBarColor(index);
            }

            currentLife = HealthBars.Instance.healthBars[index].building.Life;
            maxLife = HealthBars.Instance.healthBars[index].building.maxLife;
            gameObject = HealthBars.Instance.healthBars[index].building.gameObject;
        }

        // A zero max life is skipped so the division never runs; the clamp caps overhealed values,
        // for example 150 / 100 gives a fill of 1.
        if (!Mathf.Approximately(maxLife, 0))
        {
            bars[index].Bar.FillAmount = Mathf.Clamp01(currentLife / maxLife);
        }
        
        // Realtime refreshing
        if (gameObject != null && bars[index].objectID != gameObject.GetInstanceID())
        {
            // objectID records which object the bar last showed, so Refresh runs once each time a
            // slot index starts tracking a different object.
            bars[index].objectID = gameObject.GetInstanceID();
            bars[index].Bar.Refresh();
        }
	}

    public void UpdateBarColor(int index, bool isAlly = false, bool isNeutral = false)
    {
        // Neutral takes priority over ally, and with both flags false the enemy colours are used.
        bars[index].Bar.SetForegroundColor( ( isNeutral ) ? NeutralColor : ( isAlly ? AllyColor : EnemyColor ) );
        bars[index].Bar.SetBackgroundColor( ( isNeutral ) ? NeutralColorBack : ( isAlly ? AllyColorBack : EnemyColorBack ) );
    }

    /// <summary>
    /// Bars are only ever added, never destroyed, so every index UpdateLifeBar is given has one;
    /// extra ones are hidden, and once the mission is won or lost every bar stays hidden.
    /// </summary>
    public void UpdateLifeBarCount(int count)
    {
        // The child count stands for the current pool size.
        int currentCount = transform.childCount;

        if (currentCount < count)
        {
            // For example, with 3 children and a count of 5, two new bars are appended.
            for(int i = 0; i < (count - currentCount); i++)
            {
                bars.Add( MakeNewLifeBar().GetComponent<CanvasLifeBar>() );
            }
        }

        // Deactivate healthbars
        if(MissionCompleted.Instance.WonOrLost == true)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                if (child.activeSelf == true)
                {
                    child.SetActive(false);
                }
            }
            return;
        }

        // Bars past the end of the health bar list are hidden, and the others follow their entry's
        // active flag. SetActive is only called when the state actually changes.
        for(int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (i >= HealthBars.Instance.healthBars.Count)
            {
                if (child.activeSelf == true)
                {
                    child.SetActive(false);
                }
                continue;
            }
            if (HealthBars.Instance.healthBars[i].active == true)
            {
                if (child.activeSelf == false)
                {
                    child.SetActive(true);
                }
            }
            else if (child.activeSelf == true)
            {
                child.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Code 0 resets the bar's size, 1 multiplies it by (1.75, 1.2) and 2 multiplies it by (3,
    /// 1.4). Any other value leaves the size as it is.
    /// </summary>
    public void UpdateBarSize(int index, int size = 0)
    {
        switch (size)
        {
            case 0:
                bars[index].ResetSize();
                break;
            case 1:
                bars[index].MultiplySize(new Vector2(1.75f, 1.2f));
                break;
            case 2:
                bars[index].MultiplySize(new Vector2(3f, 1.4f));
                break;
        }
    }
}

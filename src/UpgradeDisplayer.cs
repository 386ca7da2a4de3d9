/*
 * Reveals the listed objects one more at a time, holds the full set, then hides them all and
 * starts again. Setting CurrentUpgradeCount refreshes which objects are active. With three objects
 * and the default times, one shows at 5 s, two at 10 s and three at 15 s; all hide at 25 s, and
 * the first returns at 45 s.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows upgrade objects one by one in a loop.
/// </summary>
public class UpgradeDisplayer : MonoBehaviour
{
    public List<GameObject> UpgradeGameObjects = new List<GameObject>();
    public float upgradeTime = 5f;
    public float lastUpgradeVisibleTime = 10f;
    public float loopEndTime = 20f;
    private int maxUpgrades;
    private float nextUpgradeTime;
	
    private int _currentUpgradeCount;
    public int CurrentUpgradeCount { get
        {
            return _currentUpgradeCount;
        }
        private set {
            _currentUpgradeCount = value;
            UpdateUpgradeGameObjects();
        } }
	
	public int RemoveUpgrades()
	{
        // Returns how many objects were showing before they were all hidden.
        int t = CurrentUpgradeCount;
        CurrentUpgradeCount = 0;
        return t;
	}

    void Start()
    {
        maxUpgrades = UpgradeGameObjects.Count;
        UpdateUpgradeGameObjects();
		nextUpgradeTime = Time.time + upgradeTime;
	}
	
	void Update () {
        
        if (Time.time >= nextUpgradeTime)
        {
            if (CurrentUpgradeCount < maxUpgrades)
            {
                CurrentUpgradeCount++;
                nextUpgradeTime = Time.time + upgradeTime;
                if (CurrentUpgradeCount == maxUpgrades)
                {
                    nextUpgradeTime = Time.time + lastUpgradeVisibleTime;
                }
            }
            else
            {
                 RemoveUpgrades();
                nextUpgradeTime = Time.time + loopEndTime;
            }
        }
    }

    private void UpdateUpgradeGameObjects()
    {
        // maxUpgrades is set in Start, so before then nothing is touched, and objects added to the
        // list later are ignored.
        for (int i = 0; i < maxUpgrades; i++)
        {
            UpgradeGameObjects[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < CurrentUpgradeCount; i++)
        {
            if (i >= maxUpgrades)
            {
                break;
            }
            UpgradeGameObjects[i].gameObject.SetActive(true);
        }
    }
}

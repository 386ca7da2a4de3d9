/*
 * Tracks one upgrade's research progress: each Update call adds Time.deltaTime / constructionTime
 * to PercentDone, and the first call starts the research.
 */
using UnityEngine;

public class UpgradeUnderResearch
{
	public bool UnderConstruction { get; private set; }
	public UpgradeTypes	upgradeType { get; private set; }
	public bool FullyConstructed {get; private set;}

	public float PercentDone {get; private set;}
	public Building Creator { get; private set; }
	
	private float startTime;
	public float constructionTime;
	
	public UpgradeUnderResearch(UpgradeTypes upgradeType_, Building creator, float time)
	{
		upgradeType = upgradeType_;
		Creator = creator;
		PercentDone = 0.0f;
		FullyConstructed = false;
		UnderConstruction = false;
		constructionTime = time;
	}
	
	public void StartConstruction()
	{
		startTime = Time.time;
		UnderConstruction = true;
		Debug.Log("Upgrade research started");
	}
	
	public void Update()
	{
		if (FullyConstructed)
			return;
			
		if (this.UnderConstruction == false)
		{
			this.StartConstruction();
		}
		
		PercentDone += Time.deltaTime/constructionTime;

		if (this.PercentDone >= 1.0f)
		{
			// Runs once, since FullyConstructed stops later updates; it lowers the creator
			// player's queued count for this upgrade type and clamps PercentDone to exactly 1.
			GameData.players[Creator.Player].upgradeQueue[(int)upgradeType] -= 1;
			this.PercentDone 	  = 1.0f;
			this.FullyConstructed = true;
			this.UnderConstruction = false;
			Debug.Log("Research ready");
		}
	}
}

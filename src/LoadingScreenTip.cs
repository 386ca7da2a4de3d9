/*
 * Shows loading tips in shuffled order, changes the text every five seconds, and reshuffles after
 * each full pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreenTip : MonoBehaviour
{
	public string[] theTips = new string[]
	{
		"Tip: Rotate camera with \"Q\" and \"E\" keys, or by pressing the middle mouse button.",
		"Tip: You can rotate buildings by pressing the \"R\" key while placing them.",
		"Tip: Press \"X\" to retreat damaged units back to Hive building and heal.",
		"Tip: Medics can heal units but lack the resurrect function of Hive building.",
		"Tip: Units have soft and hard population cap.",
		"Tip: Units grow in power when leveling up.",
		"Tip: Press \"T\" to issue attack move.",
		"Tip: You can move the camera with WASD",
		"Tip: The Hive building can resurrect dead units from a squad for a small food cost",
		"Tip: Press \"F1\" to find an idle worker."
	};
	List<string> tips = new List<string>();
	public InterfaceObject teksti;

	private float changeTime;
	private float timer = 5;
	/// <summary>
	/// Starts at 1 because Start already shows the tip at index 0.
	/// </summary>
	private int nextTip = 1;
	// Use this for initialization
	void Start()
	{
		tips = new List<string>(theTips);
		tips.shuffle();
		teksti.Text = tips[0];
		var renderer = teksti.renderer;
		var shared = renderer.atlas;
	}

	// Update is called once per frame
	void Update()
	{
		// changeTime starts at 0, so the first change comes five seconds after the level loads.
		if (Time.timeSinceLevelLoad - changeTime > timer)
		{
			ChangeTip();
		}
	}

	void ChangeTip()
	{
		changeTime = Time.timeSinceLevelLoad;
		teksti.Text = tips[nextTip];
		// With ten tips, indices 1 to 9 follow the first one; the index then wraps to 0 and the
		// list is reshuffled before the next pick.
		if (nextTip < tips.Count - 1)
			nextTip++;
		else
		{
			nextTip = 0;
			tips.shuffle(); //shuffle, b'cus why the hell not
		}
	}
}

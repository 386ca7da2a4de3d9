/*
 * Scrolls a logo and the lines of Credits.txt up the screen at creditSpeed pixels per second, with
 * the cursor hidden and locked. It returns to the MainMenu scene when Escape is held or when
 * creditsTime seconds have passed since Start. Start reads the file once into credits. Update
 * recomputes the scroll offset y each frame, and OnGUI redraws everything from it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class Credits : MonoBehaviour {
	private List<string> credits = new List<string>();
	private List<Rect> positionRect = new List<Rect>();
	public GUISkin creditSkin;
	public float creditSpeed;
	private TextReader textReader;
	private float y;
	private float startTime;
	public float creditsTime;
	private float aika;
	public Texture Logo;

	/// <summary>
	/// Holds the frame rate cap that was in force before OnEnable, so OnDisable can restore it.
	/// </summary>
	int earlierTargetFPS = 60;

	void Update()
	{
		ExitCredits();
		// The offset grows linearly from the OnEnable time. For example, creditSpeed 40 after 5
		// seconds gives y = 200, moving the logo and text 200 pixels up.
		y = creditSpeed * (Time.time - startTime);
		if (Time.time > aika+creditsTime)
		{
			Cursor.visible = true;
			Screen.lockCursor = false;
			Application.LoadLevel("MainMenu");
		}


		
	}
	void OnEnable()
	{
		Debug.Log("OnEnable");
		startTime = Time.time;
		earlierTargetFPS = Application.targetFrameRate;
		Application.targetFrameRate = 180;
	}

	void OnDisable()
	{
		Debug.Log("OnDisable");
		Application.targetFrameRate = earlierTargetFPS;
	}

	// Use this for initialization
	void Start () {
		Cursor.visible = false;
		Screen.lockCursor = true;
		aika = Time.time;
		Time.timeScale = 1;

		// In the editor the path is relative to the project folder; in a build it is built from
		// Application.dataPath.
		if (Application.isEditor)
		{
			dataPath = "Assets/Resources/Credits.txt";
		}
		else 
		{
			dataPath = Application.dataPath + "/Resources/Credits.txt";
		}
		string line;

		int positionCount = 0;
		if (dataPath != null)
		{
			textReader = new StreamReader(dataPath);
			while ((line = textReader.ReadLine()) != null)
			{
				credits.Add(line);
				positionRect.Add(new Rect(Screen.width/2.55f,(Screen.height + 30*positionCount),600,100));
				positionCount++;
			}
		}
	}


	static string dataPath;

	private void ExitCredits()
	{
		if (Input.GetKey(KeyCode.Escape))
		{
			Cursor.visible = true;
			Screen.lockCursor = false;
			Application.LoadLevel("MainMenu");
		}
	}
	void OnGUI()
	{
		GUI.skin = creditSkin;
		GUI.DrawTexture(new Rect(Screen.width/2f-100,Screen.height -y,200,100),Logo);
		// The text area starts 400 pixels below the logo's top edge and is made tall enough for
		// every line, so the labels scroll together with the logo.
		GUILayout.BeginArea(new Rect(Screen.width/2f-300, Screen.height+400 - y,600, Screen.height + (50 * credits.Count)));
		for (int i = 0; i < credits.Count; i++)
		{
			GUILayout.Label(credits[i]);
		}
		GUILayout.EndArea();
	}
}

/*
 * Shows a scrolling end-credits screen: Start reads every line of a text file under the data
 * folder into a list, Update grows a scroll offset by creditSpeed per second, and OnGUI draws a
 * logo and the lines rising by that offset. Escape, or 55 seconds after Start, loads the main
 * menu.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TYText : MonoBehaviour
{
    public GUISkin creditSkin;
    public float creditSpeed;
    List<string> credits = new List<string>();
    List<Rect> positionRect = new List<Rect>();
    TextReader textReader;
    string path;
    float y;
    float aika;
    public Texture Logo;

    void Update()
    {
        ExitCredits();
        y += creditSpeed * Time.deltaTime;
        if (Time.time > aika + 55)
        {
            Application.LoadLevel("MainMenu");
        }

    }
    void Start()
    {
        aika = Time.time;
        // Time.deltaTime drives the scroll and is scaled by timeScale, so resetting it to 1 keeps
        // the credits moving if an earlier scene paused the game.
        Time.timeScale = 1;
        path = Application.dataPath + "/Resources/Endgame01.txt";
        textReader = new StreamReader(path);
        string line;
        int t = 0;
        while ((line = textReader.ReadLine()) != null)
        {
            credits.Add(line);
            positionRect.Add(new Rect((Screen.width/2.55f), Screen.height+30*t, 600, 100));
            t++;
        }
    }
    void ExitCredits()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            Application.LoadLevel("MainMenu");
        }
    }

    void OnGUI()
    {      
        GUI.skin = creditSkin;
        GUI.DrawTexture(new Rect(Screen.width/2f-200, Screen.height - y, 400, 200), Logo);

        GUILayout.BeginArea(new Rect(Screen.width / 2f - 300, Screen.height + 400 - y, 600, Screen.height + 50 * credits.Count));
            for (int i = 0; i < credits.Count; i++)
            {
                GUILayout.Label(credits[i]);
            }
        GUILayout.EndArea();
    }
}

/*
 * Launches Windows Media Player maximized on an MP3 under the application's data folder when the
 * component starts. Once the game has run more than 15 seconds, it kills every process named
 * wmplayer on each frame.
 */
using UnityEngine;

public class OpenVlcPlayer : MonoBehaviour {

    System.Diagnostics.Process myProcess;
    string path;

    void Start () {
        //This is for built file
        path = Application.dataPath + "/Resources/Audio/music02.mp3";
        Debug.Log("Ensimmäinen sijainti" + path);

        myProcess = new System.Diagnostics.Process();

        myProcess.StartInfo.FileName = @"C:\Program Files\Windows Media Player\wmplayer.exe";
        // The path is wrapped in quotes so spaces in the data folder stay a single argument.
        myProcess.StartInfo.Arguments  = "\"" + path + "\"";
        myProcess.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized;

        myProcess.Start();
    
    }
    
    
    void Update () {

        if (Time.time > 15)
        {
            System.Diagnostics.Process[] processByNameList = System.Diagnostics.Process.GetProcessesByName("wmplayer");
            foreach (System.Diagnostics.Process p in processByNameList)
            {
                p.Kill();
            }
        }
        
    }
}

/*
 * Firing only sets a flag; from then on OnGUI draws the completion texture each frame, and
 * releasing Space restores the listener volume and loads the ThankYou scene.
 */
using UnityEngine;

public class MissionCompletedEvent : EventBase
{

    public bool missionCompleted;

    public Texture2D tekstuuri;



    public override void FireEvent()
    {
        missionCompleted = true;
    }

    void OnGUI()
    {
        if (missionCompleted)

        {
            // Screen-relative rectangle: on 1920x1080 it sits near x 468, y 729, sized 960 by 240.
            GUI.DrawTexture(new Rect(Screen.width / 4.1f, Screen.height / 4 * 2.7f, Screen.width / 2f, Screen.height / 4.5f), tekstuuri);

            if (Input.GetKeyUp(KeyCode.Space) == true)
            {
                //Palatamme äänen pelin sisäiseksi arvoksi
                AudioListener.volume = (Options.instance != null ? Options.instance.volume : 1.0f);

                Application.LoadLevel("ThankYou");

            }
        }
    }

}

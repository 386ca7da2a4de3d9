/*
 * Plays a cutscene's dialog lines one after another; Start loads them from the resource folder
 * map/cutscene in English. For each line it plays the clip, shows the subtitle and speaker, waits
 * the line's length, then clears the subtitle and waits a gap. Holding Space while time runs
 * normally ends the whole step early. The SubtitleGUI and DialogAudio found in the scene are
 * cached in static fields shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KFDialog : CutsceneKeyframe {

    [SerializeField] private string map = "Map02";
    [SerializeField] private string cutscene = "";
    [SerializeField] private float minimumWaitBetweenDialogs = 0.5f;
    [SerializeField] private float waitAfterLastDialog;
    [SerializeField] private bool hideSpeaker = true;

    public float AudioVolum = 1.0f;

    private List<Dialog> dialogs;

    static SubtitleGUI gui;
    static DialogAudio audio;

    void Start()
    {
        dialogs = Dialog.Load(map + "/" + cutscene, "en");
        if(gui == null)
        {
            gui = FindObjectOfType(typeof(SubtitleGUI)) as SubtitleGUI;
        }
        if(audio == null)
        {
            audio = FindObjectOfType(typeof(DialogAudio)) as DialogAudio;
        }

        if(gui == null)
        {
            Debug.LogError("Can't find SubtitleGUI");
        }
        if(audio == null)
        {
            Debug.LogError("Can't find DialogAudio");
        }
    }

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        if (dialogs != null)
        {
            // Volume is AudioVolum × advisorVolume × volume from Options; for example, 1.0 × 0.8 ×
            // 0.5 gives 0.4. Without Options, only AudioVolum applies.
            audio.GetComponent<AudioSource>().volume = Options.instance!=null? this.AudioVolum*Options.instance.advisorVolume*Options.instance.volume : this.AudioVolum;
            int index = 0;
            foreach (var dialog in dialogs)
            {
                if (dialog.audio != null)
                {
                    audio.GetComponent<AudioSource>().ignoreListenerVolume = true;
                    audio.Play(dialog.audio);
                }
                gui.Subtitle(dialog.subtitle, dialog.speaker);
				// Time.time stops advancing while timeScale is 0, so pausing the game also
				// stretches the line. AudioListener.pause keeps the clip in step with it.
				float endWait = Time.time + dialog.length;
				while (Time.time < endWait)
				{
					if (Input.GetKey(KeyCode.Space) && Time.timeScale >= 1)
					{
						// Skipping clears the subtitle, stops the audio and unpauses the listener
						// before ending the step.
						gui.Subtitle("", "");
                        audio.GetComponent<AudioSource>().Stop();
                        AudioListener.pause = false;
                        IsPlaying = false;
                        yield break;
					}

					if (Time.timeScale == 0)
					{
						AudioListener.pause = true;
					}
					else
					{
						AudioListener.pause = false;
					}
					yield return 0;
				}
				AudioListener.pause = false;

                // Every line but the last is followed by minimumWaitBetweenDialogs; the last is
                // followed by waitAfterLastDialog.
                if (index < (dialogs.Count - 1))
                {
                    gui.Subtitle("", "", hideSpeaker);
                    yield return new WaitForSeconds(minimumWaitBetweenDialogs);
                }
                if (index == (dialogs.Count - 1))
                {
                    gui.Subtitle("", "", hideSpeaker);
                    yield return new WaitForSeconds(waitAfterLastDialog);
                }


                index++;

                
            }
            gui.Subtitle("", "", hideSpeaker);
        }
        IsPlaying = false;
    }



}

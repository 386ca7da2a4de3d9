/*
 * Plays a cutscene's dialog lines as subtitles and voice. Start loads the English lines for
 * map/cutscene and finds the SubtitleGUI and DialogAudio, which are cached in static fields shared
 * by all instances. Do is a coroutine that shows each line for its length, then clears it and
 * waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayDialog : MonoBehaviour {

	[SerializeField] string map = "Map02";
	[SerializeField] string cutscene = "";
	[SerializeField] float waitAfterLastDialog = 0;
	[SerializeField] float minimumWaitBetweenDialogs = 0.5f;
	[SerializeField] bool hideSpeaker = true;
    public float AudioVolum = 1;

	private static SubtitleGUI gui;
	private static DialogAudio audio;
	private List<Dialog> dialogs;


	// Use this for initialization
	void Start () {
		dialogs = Dialog.Load(map+"/"+cutscene, "en");
		if (gui == null) {
			gui = (SubtitleGUI) FindObjectOfType(typeof(SubtitleGUI));
		}
		if (audio == null) {
			audio = (DialogAudio) FindObjectOfType(typeof(DialogAudio));
		}
		if (gui == null) {
			Debug.LogError ("Can't find SubtitleGUI");
		}
		if (audio == null) {
			Debug.LogError ("Can't find DialogAudio");
		}
	}

	public IEnumerator Do(){
		if (dialogs != null) {
            // The volume is AudioVolum scaled by the advisor and master volumes when Options
            // exists.
            audio.GetComponent<AudioSource>().volume = Options.instance != null ? AudioVolum * Options.instance.advisorVolume * Options.instance.volume : AudioVolum;
            int index = 0;
			foreach (Dialog d in dialogs) {
				if (d.audio != null) {
					audio.GetComponent<AudioSource> ().ignoreListenerVolume = true;
					audio.Play (d.audio);
				}
				gui.Subtitle (d.subtitle, d.speaker, true);

				// Time.time does not advance while timeScale is 0, so a paused game holds the line
				// and pauses the listener.
				float endWait = Time.time + d.length;
				while (Time.time < endWait){
					// Space ends the whole sequence, not just the current line.
					if (Input.GetKey(KeyCode.Space)){
						gui.Subtitle("", "", true);
						audio.GetComponent<AudioSource> ().Stop ();
						AudioListener.pause = false;
						yield break;
					}
					if (Time.timeScale == 0) {
						AudioListener.pause = true;
					} else {
						AudioListener.pause = false;
					}
					yield return null;
				}
				AudioListener.pause = false;
				// Lines before the last wait minimumWaitBetweenDialogs; the last line waits
				// waitAfterLastDialog.
				if (index < dialogs.Count-1){
					gui.Subtitle("", "", hideSpeaker);
					yield return new WaitForSeconds(minimumWaitBetweenDialogs);
				}
				if (index == dialogs.Count-1){
					gui.Subtitle("", "", hideSpeaker);
					yield return new WaitForSeconds(waitAfterLastDialog);
				}
				index++;
			}
			gui.Subtitle("", "", hideSpeaker);
		}
	}
}

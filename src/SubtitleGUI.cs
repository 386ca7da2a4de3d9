/*
 * Shows subtitles and speaker portraits. Awake indexes the inspector list of speaker objects by
 * name. Subtitle turns on the named speaker's image, passes the speaker to SpeakerPortraitManager
 * and sets the text there. When no known speaker is given and disableSpeaker is true, it hides all
 * portraits instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubtitleGUI : MonoBehaviour {

    [SerializeField] private List<SpeakerGUIObject> speakersIn;
    private Dictionary<string, SpeakerGUIObject> speakers;

    void Awake () {
        speakers = new Dictionary<string, SpeakerGUIObject>();

        foreach (var speaker in speakersIn)
        {
            // Dictionary.Add throws if two speaker objects share a name.
            speakers.Add(speaker.name, speaker);
        }
    }

    void Start () {
		DisableSpeakerImages();
	}

    public void Subtitle (string subtitle, string speaker = "", bool disableSpeaker = true) {
            
        string subText = subtitle;

        if (speaker != "" && speakers.ContainsKey(speaker))
        {
            speakers[speaker].image.SetActive(true);
            SpeakerPortraitManager.Instance.SetSpeakerImage(speaker);
        }
        else if (disableSpeaker)
        {
            DisableSpeakerImages();
        }
        // Any "<br>" in the subtitle text becomes a line break.
        subText = subText.Replace("<br>", "\n");
        if (SpeakerPortraitManager.Instance.speakerText != null)
        {
           // With subtitles off in Options the text is cleared, but the speaker portrait still
           // shows.
           if(Options.instance.subtitles){
                SpeakerPortraitManager.Instance.SetSpeakerText(subText);
		   }
           else{
               SpeakerPortraitManager.Instance.SetSpeakerText("");
           }
        }
    }

	public void DisableSpeakerImages()
	{
        foreach (var speaker in this.speakers.Values)
        {
            speaker.image.SetActive(false);
        }
        // Also tells the portrait manager to clear its image.
        SpeakerPortraitManager.Instance.SetSpeakerImage("", true);
	}
}

/*
 * Loads a cutscene's dialog lines from two text resources and pairs them by line index. One
 * resource is a data file with an audio name, speaker and length per line; the other is a
 * subtitles file for one language. Each Dialog loads its audio clip when constructed and extends
 * its length to the clip's length when the clip is longer than the minimum.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class Dialog {
    public AudioClip audio {get; private set;}
    public string subtitle {get; private set;}
    public float length {get; private set;}
    public string speaker {get; private set;}

    private string audioPath;
    private float minLength;

    public Dialog (string subtitle, string audioPath, float minLength, string speaker)
    {
        length = minLength;
        this.subtitle = subtitle;
        this.audioPath = audioPath;
        this.minLength = minLength;
        this.speaker = speaker;
		Preload();      
    }

    private void Preload () {
        
        // An empty audio path leaves audio null and length at minLength.
        if (audioPath.Length == 0)
        {
            Debug.Log("No audio for dialog: " + this.subtitle);
            return;
        }

        var clip = Resources.Load(audioPath) as AudioClip;
        if (clip != null)
        {
            // For example, minLength 5 with a 3.2 second clip gives 5, and with a 7 second clip
            // gives 7.
            length = Mathf.Max(clip.length, this.minLength);
        }
        else
        {
            Debug.LogWarning("Audio loading failed: " + audioPath);
        }
        audio = clip;
    }

    private static string basePath = "Assets/Resources/Dialog/";

    public static List<Dialog> Load (string path, string lang = "en") 
    {
        // Paths are relative to a Resources folder and carry no extension.
        List<string> data = ReadFileLinesToList("Dialog/" + path + "/data");
        List<string> subtitles = ReadFileLinesToList("Dialog/" + path + "/subtitles-" + lang);

        if (data == null || subtitles == null)
        {
            Debug.LogError("Couldn't load: " + path);
            return null;
        }

        // Lines are paired by index, so both files must split into the same number of lines; a
        // trailing newline in only one of them adds an extra empty entry.
        if (data.Count != subtitles.Count)
        {
            Debug.LogError(data.Count + ":" + subtitles.Count + " Wrong amount of lines in " + path);
            return null;
        }

        var dialogs = new List<Dialog>();

        for (var i = 0; i < data.Count; i ++) {
            // A data line such as "intro01 | Commander | 4.5" gives the audio path
            // Dialog/<path>/Audio-en/intro01, the speaker Commander and a minimum length of 4.5.
            var split = data[i].Split('|').ToList();
            var audioFileName = split[0].Trim();
            var audioPath = "";
            if (audioFileName.Length > 0)
            {
                audioPath = "Dialog/" + path + "/Audio-" + lang + "/" + audioFileName;
            }

            string speaker = "";
            if (split.Count > 1)
            {
                speaker = split[1].Trim();
            }

            // The length is written with a decimal point; an unparsable one keeps the default.
            var length = 5.0f; // default
            if (split.Count > 2)
            {
                string lengthString = split[2].Trim();
                float parsedLength;
                if (lengthString.Length > 0 && float.TryParse(lengthString, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedLength))
                {
                    length = parsedLength;
                }
            }
        
            var dialog = new Dialog(subtitles[i], audioPath, length, speaker);

            dialogs.Add(dialog);
        }
        return dialogs;
    }

    public static List<string> ReadFileLinesToList(string fileName)
    {
        // Returns null when the resource is missing or is not a text asset, and Load reports that
        // as an error.
        var res = Resources.Load(fileName) as TextAsset;
        if (res != null)
        {
            return res.text.Split('\n').ToList();
        }
        else
        {
            return null;
        }
    }


}

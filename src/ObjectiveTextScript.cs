/*
 * Publishes the serialized objective label through a static field so SetText can change it from
 * anywhere. Each frame it shows or hides all children, depending on cutscenes, the mission outcome
 * and whether the text is blank.
 */
using TMPro;
using UnityEngine;

public class ObjectiveTextScript : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;

    public static TextMeshProUGUI Text = null;

    private static bool textEnabled = true;

    private void Awake()
    {
        ObjectiveTextScript.Text = text;
    }

    private void Update()
    {
        if (GameData.CutSceneIsPlaying() || MissionCompleted.Instance.WonOrLost || !textEnabled)
        {
            SetActiveChildren(false);
            return;
        }
        SetActiveChildren(true);
    }

    public static void SetText(string t)
    {
        textEnabled = !string.IsNullOrWhiteSpace(t);
        Text.text = t;
    }

    public void SetActiveChildren(bool active)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(active);
        }
    }
}

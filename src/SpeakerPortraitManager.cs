/*
 * Shows who is speaking in dialogue. SetSpeakerImage maps a speaker key to a portrait sprite, a
 * display name and a name colour, or enables one of two overlay images for the CAdvisor and Shadow
 * keys. SetSpeakerText then prefixes each dialogue line with the stored name in that colour, so
 * SetSpeakerImage must be called first for the right name to appear. Start looks up the object
 * named DialogPortraitAtlasRenderer and disables this component if it lacks an InterfaceRenderer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpeakerPortraitManager : MonoBehaviour
{
    public static SpeakerPortraitManager Instance;

    public TextMeshProUGUI speakerText;
    public Image Portrait;
    InterfaceRenderer oldPortraitRenderer;

    [Header("Portrait images")]
    [SerializeField] Sprite advisor, chalatoi, drownedGod, lavaGolem, artifact, necromancer;
    [SerializeField] Image shadow;
    [SerializeField] private Image corruptedAdvisor;
    [SerializeField] private Animator corruptedAdvisorAnimator;

    private string speakerName = "";
    private Color speakerColor = Color.white;

    [Header("Speaker Text Colours")]
    [SerializeField] Color advisorColor = Color.white;
    [SerializeField] Color chalatoiColor = Color.white;
    [SerializeField] Color drownedgodColor = Color.white;
    [SerializeField] Color lavagolemColor = Color.white;
    [SerializeField] Color artifactColor = Color.white;
    [SerializeField] Color necromancerColor = Color.white;
    [SerializeField] Color shadowColor = Color.white;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        oldPortraitRenderer = GameObject.Find("DialogPortraitAtlasRenderer").GetComponent<InterfaceRenderer>();
        if (oldPortraitRenderer == null)
        {
            Debug.LogWarning("Old portrait renderer not found, pls halp.");
            enabled = false;
        }
    }

    public void SetSpeakerImage(string speaker, bool disableSpeaker = false)
    {
        if (!disableSpeaker)
        {
            // Resetting to white restores visibility after an earlier CAdvisor, Shadow or default
            // call made the portrait clear.
            Portrait.color = Color.white;
        }
        switch (speaker)
        {
            case "Advisor":
                Portrait.sprite = advisor;
                speakerName = "Advisor:";
                speakerColor = advisorColor;
                break;
            case "CAdvisor":
                // The corrupted advisor is shown through its own animated image, so the normal
                // portrait is hidden.
                Portrait.sprite = null;
                Portrait.color = Color.clear;
                speakerName = "Advisor:";
                speakerColor = advisorColor;
                corruptedAdvisor.enabled = true;
                corruptedAdvisorAnimator.SetTrigger("Start");
                break;
            case "Lava Giant":
                Portrait.sprite = lavaGolem;
                speakerName = "Lava Giant:";
                speakerColor = lavagolemColor;
                break;
            case "Chalatoi":
                Portrait.sprite = chalatoi;
                speakerName = "Chalatoi Ambassador:";
                speakerColor = chalatoiColor;
                break;
            case "God":
                Portrait.sprite = drownedGod;
                speakerName = "Drowned God:";
                speakerColor = drownedgodColor;
                break;
            case "Necromancer":
                Portrait.sprite = necromancer;
                speakerName = "Necromancer:";
                speakerColor = necromancerColor;
                break;
            case "Artifact":
                Portrait.sprite = artifact;
                speakerName = "Artifact:";
                speakerColor = artifactColor;
                break;
            case "Shadow":
                // Shadow uses its own overlay and a "???:" name in place of a portrait.
                Portrait.sprite = null;
                Portrait.color = Color.clear;
                speakerName = "???:";
                speakerColor = shadowColor;
                shadow.enabled = true;
                break;
            default:
                // Only this case and disableSpeaker switch the shadow and corrupted-advisor
                // overlays off; the other named cases leave them as they were.
                Portrait.sprite = null;
                speakerName = "";
                Portrait.color = Color.clear;
                speakerColor = Color.white;
                shadow.enabled = false;
                corruptedAdvisor.enabled = false;
                break;
        }
        if (disableSpeaker)
        {
            // The portrait and overlays are cleared, but speakerName is kept, so later text still
            // carries the name, shown in white.
            Portrait.sprite = null;
            Portrait.color = Color.clear;
            speakerColor = Color.white;
            shadow.enabled = false;
            corruptedAdvisor.enabled = false;
        }
    }

    public void SetSpeakerText(string t)
    {
        if (string.IsNullOrEmpty(t))
        {
            speakerText.text = "";
        }
        else
            speakerText.text = "<color=#" + ColorUtility.ToHtmlStringRGB(speakerColor) + ">" + speakerName + "</color> " + t;
    }
}

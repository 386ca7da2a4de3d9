/*
 * Drives a shared tooltip made of two panels: this object, and a clone created in Awake that shows
 * a second message beside the first. ToolTipMessage components register through AddMessage, which
 * fills two index-aligned lists of messages and their GameObjects. On every GUI event it raycasts
 * the pointer through all GraphicRaycasters found at startup. A hit on a registered GameObject
 * shows its texts and places the panels; with no registered hit, both panels fade to transparent.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TooltipObjectScript : MonoBehaviour
{

    public float xOffset = 5;
    public float yOffset = 5;

    PointerEventData pointerEventData;
    EventSystem eventSystem;
    GameObject latestHit;

    List<GraphicRaycaster> graphicRaycasters;

    public static TooltipObjectScript Instance;
    /// <summary>
    /// messages[i] belongs to messagesGOs[i]; lookups go through IndexOf, so a GameObject
    /// registered twice resolves to its first entry.
    /// </summary>
    public List<ToolTipMessage> messages; // Knows GameObject it is attached to
    [HideInInspector]
    public List<GameObject> messagesGOs; // Knows messages

    TextMeshProUGUI selfText;
    Image backgroundImage;
    RectTransform textRectTransform;
    RectTransform selfRectTransform;

    TextMeshProUGUI siblingText;
    Image siblingBackgroundImage;
    RectTransform siblingTextRectTransform;
    RectTransform siblingRectTransform;
    [SerializeField]
    bool fadingOut;
    [SerializeField]
    float fadeOutTime = 0.5f;
    float fadeOutTimer;
    // Start is called before the first frame update
    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else //cloning thingy with destroying childs stuff and info
        {

            // This branch runs in the clone made at the end of Awake, because an instantiated
            // object's Awake runs during Instantiate. The first instance therefore gets the
            // clone's panel parts as its sibling fields before any OnGUI. Only this script is
            // removed, so the clone stays as the second panel.
            Instance.siblingRectTransform = transform.gameObject.GetComponent<RectTransform>();
            Instance.siblingTextRectTransform = transform.GetChild(0).GetComponent<RectTransform>();
            Instance.siblingBackgroundImage = transform.gameObject.GetComponent<Image>();
            Instance.siblingText = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            Destroy(this);

            return;
        }
        messages = new List<ToolTipMessage>();
        messagesGOs = new List<GameObject>();
        selfText = transform.GetChild(0).GetComponent<TextMeshProUGUI>();

        // Raycasters are collected once here, so canvases created later are not searched.
        GraphicRaycaster[] rs = FindObjectsOfType<GraphicRaycaster>();
        graphicRaycasters = new List<GraphicRaycaster>();
        for (int i = 0; i < rs.Length; i++) { graphicRaycasters.Add(rs[i]); }

        selfRectTransform = transform.gameObject.GetComponent<RectTransform>();
        textRectTransform = transform.GetChild(0).GetComponent<RectTransform>();
        backgroundImage = transform.gameObject.GetComponent<Image>();


        Instantiate(gameObject, transform.parent); // For sibling which is used when theres two tooltips
    }

    private void OnDestroy()
    {
        // Removing the clone's script also calls this, and the check keeps Instance pointing at
        // the first object.
        if(Instance == this)
        {
            Instance = null;
        }
    }
    private void OnGUI()
    {
        pointerEventData = new PointerEventData(eventSystem);
        pointerEventData.position = Input.mousePosition;


        List<RaycastResult> results = new List<RaycastResult>();
        List<RaycastResult> rs = new List<RaycastResult>();
        foreach (GraphicRaycaster rg in graphicRaycasters)
        {
            rg.Raycast(pointerEventData, rs);
            foreach (var item in rs)
            {
                results.Add(item);
            }
        }
        ToolTipMessage selectedMessage = null;

        foreach (var result in results)
        {
            if (messagesGOs.Contains(result.gameObject))
            {
                fadingOut = false;
                selfText.text = messages[messagesGOs.IndexOf(result.gameObject)].tooltipMessage;
                siblingText.text = messages[messagesGOs.IndexOf(result.gameObject)].tooltipMessage2;
                selectedMessage = messages[messagesGOs.IndexOf(result.gameObject)];
                // An empty first message hides both panels, even when a second message exists.
                if(selfText.text == "")
                {
                    siblingText.text = "";
                    fadingOut = true;
                    
                }
            }

            // Once a registered hit has set selectedMessage, later unregistered hits no longer
            // start the fade. An unregistered hit seen before any registered one does start it,
            // but a later registered hit clears it again.
            if (selectedMessage == null)
            {
                fadingOut = true;
            }
        }
        if(results.Count == 0)
        {
            fadingOut = true;
        }


        if (!fadingOut)
        {

            if (selectedMessage.tooltipPosition != null)
            {
                transform.position = selectedMessage.tooltipPosition.position;
            }
            else
            {
                Vector2 toolTipPos = pointerEventData.position;
                // Shifts the panel by half its size plus the offsets, so a 200 by 100 panel with
                // offsets of 5 is placed at the pointer plus (105, 55).
                toolTipPos.x += selfRectTransform.sizeDelta.x / 2 + xOffset;
                toolTipPos.y += selfRectTransform.sizeDelta.y / 2 + yOffset;
                transform.position = toolTipPos;
            }
            Color color = backgroundImage.color;
            color.a = 1;
            backgroundImage.color = color;
            selfText.color = color;
            // Resetting the timer makes the next fade start from full opacity.
            fadeOutTimer = 0;

            if (siblingText.text != "")
            {
                Vector3 preferredSize = new Vector3();
                // Both text areas get the larger width and height, so 120 by 40 and 90 by 60 give
                // 120 by 60 for each. The sibling then sits one panel width to the right.
                if(selfText.preferredHeight > siblingText.preferredHeight)
                {
                    preferredSize.y = selfText.preferredHeight; // Choose bigger of the two for height
                }
                else
                {
                    preferredSize.y = siblingText.preferredHeight; // Choose bigger of the two for height
                }
                if(selfText.preferredWidth > siblingText.preferredWidth)
                {
                    preferredSize.x = selfText.preferredWidth; // Choose bigger of the two for width
                }
                else
                {
                    preferredSize.x = siblingText.preferredWidth; // Choose bigger of the two for width
                }
                textRectTransform.sizeDelta = preferredSize;
                siblingBackgroundImage.color = color;
                siblingText.color = color;
                siblingTextRectTransform.sizeDelta = textRectTransform.sizeDelta;
                Vector3 sibPos = transform.position;
                sibPos.x += selfRectTransform.sizeDelta.x;
                siblingRectTransform.position = sibPos;
            }
            else
            {
                // With no second message, the sibling is made fully transparent and the text area
                // fits the first message alone.
                siblingBackgroundImage.color = Color.clear;
                siblingText.color = Color.clear;
                textRectTransform.sizeDelta = new Vector2(selfText.preferredWidth, selfText.preferredHeight);
            }

            return;
        }
        else if(fadingOut)
        {
            // Unscaled time keeps the fade running when time scale is zero. Lerp clamps, so with
            // fadeOutTime 0.5 the alpha is 0.5 after 0.25 seconds and stays 0 from 0.5 seconds on.
            fadeOutTimer += Time.unscaledDeltaTime;
            float lerpValue = fadeOutTimer / fadeOutTime;

            Color color = backgroundImage.color;
            color.a = Mathf.Lerp(1, 0, lerpValue);
            backgroundImage.color = color;
            selfText.color = color;
            if (siblingText.text != "")
            {

                siblingBackgroundImage.color = color;
                siblingText.color = color;
            }
        }
    }

    public void AddMessage(ToolTipMessage messageToBeAdded)
    {
        // Called from each ToolTipMessage's Start, so Instance and its lists must already exist
        // from Awake.
        messages.Add(messageToBeAdded);
        messagesGOs.Add(messageToBeAdded.gameObject);
    }
}

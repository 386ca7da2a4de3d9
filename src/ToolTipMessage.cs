using UnityEngine;

public class ToolTipMessage : MonoBehaviour
{
    public string tooltipMessage = "Set message here<br>br<br>fornewline";
    public string tooltipMessage2 = "";
    [Tooltip("Leave empty if following is wanted")]
    public Transform tooltipPosition;
    // Start is called before the first frame update
    void Start()
    {
        // Requires TooltipObjectScript.Instance to exist already, so its Awake must run before
        // this Start.
        TooltipObjectScript.Instance.AddMessage(this);
    }

}

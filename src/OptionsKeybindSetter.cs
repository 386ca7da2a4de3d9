/*
 * Shows one rebindable action on an options screen and lets the player capture a new key for it.
 * Awake finds the two text labels and adds a tooltip. Start then reads the stored key from the
 * Options singleton through GetKeybind, which also sets the tooltip text, and fills both labels.
 * StartListening turns off every GraphicRaycaster and shows a prompt. OnGUI takes the next key, or
 * cancels on a mouse event or Escape, and calls StopListening. Update then waits out a short frame
 * buffer before it ends listening and turns the raycasters back on.
 */
using UnityEngine;
using UnityEngine.Rendering;
using TMPro;
using UnityEngine.UI;

public class OptionsKeybindSetter : MonoBehaviour
{

    /// <summary>
    /// KeyCode value, stored as an int, that this row shows and captures; -1 for Not_Set. Capturing
    /// a key changes only this field, and Options is written only by SetKeybind.
    /// </summary>
    [HideInInspector]
    public int keybindOnThis;

	/// <summary>
	/// Each value except Not_Set maps to one int field of Options in both GetKeybind and
	/// SetKeybind, so a new entry needs a case in both switches. Start shows the name with
	/// underscores turned into spaces, so attack_Move_Key reads as "attack Move Key".
	/// </summary>
	public enum KeyBindNames {
		Not_Set,
		attack_Move_Key,
		hold_Key,
		stop_Key,
		find_Idle_Key,
		retreat_Key,
		inventory_Key,
		skip_Cutscene_Key,
		build_Key,
		delete_Units_Key,
		next_Selected_Unit_Key,
		skill_1_Key,
		skill_2_Key,
		skill_3_Key,
		up_Key,
		down_Key,
		left_Key,
		right_Key,
		camera_Left_Key,
		camera_Right_Key,
		rotate_Building_Key,
		hide_UI
	}

	public KeyBindNames keyBindName;

	private TextMeshProUGUI nameText;
	private TextMeshProUGUI bindText;

	private ToolTipMessage tooltip;

	/// <summary>
	/// True from StartListening until Update finishes the stop buffer; while it is true,
	/// StartListening does nothing.
	/// </summary>
	[HideInInspector]
    public bool listening = false;

    /// <summary>
    /// 0 means idle or capturing. StopListening sets it to 1 and Update counts it up to
    /// listenStopBufferSize. With a size of 2, listening ends and the raycasters come back on the
    /// first Update after the stop, so the key or click that ended capture is not also handled by
    /// the UI.
    /// </summary>
    private int listenStopBuffer = 0;
    int listenStopBufferSize = 2;

	/// <summary>
	/// Raycasters turned off by StartListening, kept so that Update turns the same ones back on.
	/// </summary>
	private GraphicRaycaster[] raycasters;

	/// <summary>
	/// Expects the action-name label as the first child and the key label as the second child.
	/// </summary>
	void Awake()
	{
		nameText = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
		bindText = transform.GetChild (1).GetComponent<TextMeshProUGUI> ();
		tooltip = gameObject.AddComponent<ToolTipMessage>();
	}

    // Use this for initialization
    void Start()
    {
		// Cleared first because GetKeybind sets the tooltip only for real actions, so Not_Set
		// leaves it empty.
		tooltip.tooltipMessage = "";
		keybindOnThis = GetKeybind(keyBindName);
		nameText.text = keyBindName.ToString();
		nameText.text = nameText.text.Replace ("_", " ");
		// Shows the raw KeyCode name. The -1 of Not_Set matches no KeyCode member, so it shows as
		// "-1".
		bindText.text = ((KeyCode)keybindOnThis).ToString ();
	}

    // Update is called once per frame
    void Update()
    {
        if (listenStopBuffer > 0)
        {
            listenStopBuffer++;
            if (listenStopBuffer == listenStopBufferSize)
            {
                listening = false;
                listenStopBuffer = 0;
				foreach (GraphicRaycaster raycaster in raycasters) {
					raycaster.enabled = true;
				}
            }
        }
    }

	/// <summary>
	/// OnGUI runs for each GUI event, several times a frame. A key is taken only while listening
	/// and while the stop buffer is idle, so events after the first accepted one are ignored.
	/// Layout and repaint events are neither key nor mouse events and have keyCode None, so they
	/// pass through without effect.
	/// </summary>
	public void OnGUI() {
        if (listening && listenStopBuffer == 0)
        {
            Event e = Event.current;
            // Any key event, press or release, other than Escape becomes the new binding.
            if (e.isKey && e.keyCode != KeyCode.Escape)
            {
                Debug.Log("Bound " + nameText.text + " to " + e.keyCode);
                keybindOnThis = (int)e.keyCode;
                StopListening();
            }
            else if (e.isMouse || e.keyCode == KeyCode.Escape)
            {
                StopListening();
            }
        }
	}

	/// <summary>
	/// Drops a captured but unsaved key by reading the value from Options again.
	/// </summary>
	public void ResetToSaved() {
		keybindOnThis = GetKeybind (keyBindName);
        SetCorrectDisplayText();
    }

    public void StartListening()
    {
		if (!listening) {
			listening = true;
			bindText.text = "PRESS ANY KEY";
			// Every GraphicRaycaster in the scene is turned off so that clicks cannot reach other
			// UI while the row waits for a key.
			raycasters = GameObject.FindObjectsOfType<GraphicRaycaster> ();
			foreach (GraphicRaycaster raycaster in raycasters) {
				raycaster.enabled = false;
			}
		}
    }

    void SetCorrectDisplayText()
    {
		// "Alpha" is removed so that number-row keys read as digits; for example, Alpha1 shows as
		// "1".
		string keyName = ((KeyCode)keybindOnThis).ToString();
		if (bindText != null)
        {
			keyName = keyName.Replace("Alpha", "");
			bindText.text = keyName;
        }
    }

    void StopListening()
    {
        // Starts the stop buffer instead of clearing listening at once; see listenStopBuffer.
        listenStopBuffer = 1;
        SetCorrectDisplayText();
    }

    /// <summary>
    /// Returns the stored KeyCode int from Options for the given key. When the tooltip exists, it
    /// also sets that action's hover text as a side effect. Not_Set gives -1. The default branch is
    /// reached only by values outside the enum; it logs an error and gives -2.
    /// </summary>
    int GetKeybind(KeyBindNames key)
    {
		switch (key) {
		case KeyBindNames.Not_Set:
			return -1;
		case KeyBindNames.attack_Move_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Commands the units to move toward position and attack the first enemy seen during movement";
			}
			return Options.instance.attackMoveKey;
		case KeyBindNames.hold_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Commands the selected units to stop and not be aggressive";
			}
			return Options.instance.holdKey;
		case KeyBindNames.stop_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Commands selected units to stop";
			}
			return Options.instance.stopKey;
		case KeyBindNames.find_Idle_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Find idle worker";
			}
			return Options.instance.findIdleKey;
		case KeyBindNames.retreat_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Selected units retreats to the Hive";
			}
			return Options.instance.retreatKey;
		case KeyBindNames.inventory_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Opens the inventory";
			}
			return Options.instance.inventoryKey;
		case KeyBindNames.skip_Cutscene_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Used to skip dialog and cutscenes";
			}
			return Options.instance.skipCutsceneKey;
		case KeyBindNames.build_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Opens the buildmenu when worker is selected";
			}
			return Options.instance.buildKey;
		case KeyBindNames.delete_Units_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Kills selected unit";
			}
			return Options.instance.deleteUnitsKey;
		case KeyBindNames.next_Selected_Unit_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "If multiple units are selected, selects the next one";
			}
			return Options.instance.nextSelectedUnitKey;
		case KeyBindNames.skill_1_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "First skill of the selected unit";
			}
			return Options.instance.skill1Key;
		case KeyBindNames.skill_2_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Second skill of the selected unit";
			}
			return Options.instance.skill2Key;
		case KeyBindNames.skill_3_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Third skill of the selected unit";
			}
			return Options.instance.skill3Key;
		case KeyBindNames.up_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Moves the camera forwards";
			}
			return Options.instance.upKey;
		case KeyBindNames.down_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Moves the camera downwards";
			}
			return Options.instance.downKey;
		case KeyBindNames.left_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Moves the camera to the left";
			}
			return Options.instance.leftKey;
		case KeyBindNames.right_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Moves the camera to the right";
			}
			return Options.instance.rightKey;
		case KeyBindNames.camera_Left_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Rotates the camera to the left";
			}
			return Options.instance.cameraLeftKey;
		case KeyBindNames.camera_Right_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Rotates the camera to the right";
			}
			return Options.instance.cameraRightKey;
		case KeyBindNames.rotate_Building_Key:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Rotates the building by 90 degrees";
			}
			return Options.instance.rotateBuildingKey;
		case KeyBindNames.hide_UI:
			if (tooltip != null) {
				tooltip.tooltipMessage = "Used to hide the UI";
			}
			return Options.instance.hideUIKey;
		default:
			Debug.LogError ("Lol how did you do this?");
			return -2;
		}
    }

    /// <summary>
    /// Writes keybind into the matching Options field. Not_Set and values outside the enum only log
    /// an error and store nothing.
    /// </summary>
    public void SetKeybind(KeyBindNames key, KeyCode keybind)
    {
		
		switch (key) {
		case KeyBindNames.Not_Set:
			Debug.LogError ("NotSet to " + keybind + "? No dice.");
			break;
		case KeyBindNames.attack_Move_Key:
			Options.instance.attackMoveKey = (int)keybind;
			break;
		case KeyBindNames.hold_Key:
			Options.instance.holdKey = (int)keybind;
			break;
		case KeyBindNames.stop_Key:
			Options.instance.stopKey = (int)keybind;
			break;
		case KeyBindNames.find_Idle_Key:
			Options.instance.findIdleKey = (int)keybind;
			break;
		case KeyBindNames.retreat_Key:
			Options.instance.retreatKey = (int)keybind;
			break;
		case KeyBindNames.inventory_Key:
			Options.instance.inventoryKey = (int)keybind;
			break;
		case KeyBindNames.skip_Cutscene_Key:
			Options.instance.skipCutsceneKey = (int)keybind;
			break;
		case KeyBindNames.build_Key:
			Options.instance.buildKey = (int)keybind;
			break;
		case KeyBindNames.delete_Units_Key:
			Options.instance.deleteUnitsKey = (int)keybind;
			break;
		case KeyBindNames.next_Selected_Unit_Key:
			Options.instance.nextSelectedUnitKey = (int)keybind;
			break;
		case KeyBindNames.skill_1_Key:
			Options.instance.skill1Key = (int)keybind;
			break;
		case KeyBindNames.skill_2_Key:
			Options.instance.skill2Key = (int)keybind;
			break;
		case KeyBindNames.skill_3_Key:
			Options.instance.skill3Key = (int)keybind;
			break;
		case KeyBindNames.up_Key:
			Options.instance.upKey = (int)keybind;
			break;
		case KeyBindNames.down_Key:
			Options.instance.downKey = (int)keybind;
			break;
		case KeyBindNames.left_Key:
			Options.instance.leftKey = (int)keybind;
			break;
		case KeyBindNames.right_Key:
			Options.instance.rightKey = (int)keybind;
			break;
		case KeyBindNames.camera_Left_Key:
			Options.instance.cameraLeftKey = (int)keybind;
			break;
		case KeyBindNames.camera_Right_Key:
			Options.instance.cameraRightKey = (int)keybind;
			break;
		case KeyBindNames.rotate_Building_Key:
			Options.instance.rotateBuildingKey = (int)keybind;
			break;
		case KeyBindNames.hide_UI:
			Options.instance.hideUIKey = (int)keybind;
			break;
		default:
			Debug.LogError ("How did you do this?");
			break;
		}
    }
}

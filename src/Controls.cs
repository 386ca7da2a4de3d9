/*
 * Samples keyboard and mouse input each frame into public static fields, so other code can read
 * the current state without holding a reference. Key bindings come from Options.instance, which
 * must exist before the first Update. Mouse positions are kept in three spaces: world space
 * through the main camera, UI space through a camera tagged UICamera when one exists, and raw
 * screen pixels. Each button also stores those positions from the frame it was pressed. Edge
 * scrolling, double clicks and double taps are derived from this state, and the static fields are
 * shared by every Controls instance.
 */
using UnityEngine;
using UnityEngine.UI;

// responds to user input
public class Controls : MonoBehaviour
{
	/// <summary>
	/// World-space cursor. The Start fields below hold this value from the frame each button went
	/// down, so a drag can be measured from its press position.
	/// </summary>
	public static Vector3 mouse = Vector3.zero;
	public static Vector3 mouseLeftStart = Vector3.zero;
	public static Vector3 mouseRightStart = Vector3.zero;
	public static Vector3 mouseMiddleStart = Vector3.zero;

	public static Vector3 UIMouse = Vector3.zero;
	public static Vector3 UIMouseLeftStart = Vector3.zero;
	public static Vector3 UIMouseRightStart = Vector3.zero;
	public static Vector3 UIMouseMiddleStart = Vector3.zero;

	public static Vector3 screenMouse = Vector3.zero;
	public static Vector3 mouseLeftStartScreen = Vector3.zero;
	public static Vector3 mouseRightStartScreen = Vector3.zero;
	public static Vector3 mouseMiddleStartScreen = Vector3.zero;

	/// <summary>
	/// The down flags are edge-tracked: they turn true on the first held frame, and the Start
	/// positions are captured only on that frame.
	/// </summary>
	public static bool mouseLeftDown = false;
	public static bool mouseLeftDoubleClick = false;
	public static bool mouseRightDown = false;
	public static bool mouseMiddleDown = false;

	/// <summary>
	/// Each flag is set while the cursor is at that screen edge, the middle button is up and
	/// scrollOff is false.
	/// </summary>
	public static bool mouseScrollRight = false;
	public static bool mouseScrollLeft = false;
	public static bool mouseScrollDown = false;
	public static bool mouseScrollUp = false;
	/// <summary>
	/// Keeps the last nonzero scroll axis value; see SetMouseWheel.
	/// </summary>
	public static float mouseWheel = 0;

	/// <summary>
	/// True from the press that completes a double tap until every key is released.
	/// </summary>
	public static bool doubleTapped = false;
	public static bool anyKeyDown = false;

	public static bool up = false;
	public static bool down = false;
	public static bool left = false;
	public static bool right = false;

	public static bool rotateLeft = false;
	public static bool rotateRight = false;

	public static bool rotateBuilding = false;

	public static bool movement = false;

	public static bool controlkey = false;
	public static bool shiftkey = false;

	public static bool rkey = false;
	public static bool fkey = false;
	public static bool attackMoveKey = false;
	public static bool holdKey = false;
	public static bool stopKey = false;
	public static bool findIdleKey = false;
	public static bool retreatKey = false;
	public static bool inventoryKey = false;
	public static bool skipKey = false;
	public static bool menuKey = false;
	public static bool buildKey = false;
	public static bool deleteKey = false;
	public static bool tabKey = false;
	public static bool skill1 = false;
	public static bool skill2 = false;
	public static bool skill3 = false;
	public static bool F1 = false;
	public static bool F2 = false;
	public static bool F3 = false;
	public static bool F4 = false;
	public static bool F5 = false;
	public static bool F6 = false;

	/// <summary>
	/// Suppresses edge scrolling; the block at the end of Update clears it whenever Menu was not
	/// pressed that frame.
	/// </summary>
	public static bool scrollOff = false;

	/// <summary>
	/// Top-row digit keys 0 to 9, read by key name.
	/// </summary>
	public static bool[] num = new bool[10];

	public static Camera MainCamera;
	public static Camera UICamera;

	/// <summary>
	/// The window in seconds for both double clicks and double taps, measured on Time.fixedTime.
	/// </summary>
	private float doubleClickWaitTime = 0.25f;
	private float doubleClickWait = 0;
	private float doubleTapWait = 0;

	private float doubleTapReset = 0;
	/// <summary>
	/// A count of 1 means a first press has been seen, so the next press inside the window
	/// completes the double. These are floats but only ever hold 0 or 1.
	/// </summary>
	private float doubleClickCount = 0;
	private float doubleTapCount = 0;

	/// <summary>
	/// The Input.inputString from the last key-press edge, compared with the next press to decide
	/// whether the same key was tapped twice.
	/// </summary>
	private string firstTap;
	private string secondTap;

	/// <summary>
	/// When set, forces scrollOff at the start of every Update, so the edge checks stay off for
	/// that frame.
	/// </summary>
	public bool noScroll = false;

	/// <summary>
	/// MainCamera is required by Update. UICamera stays null when no object is tagged UICamera, and
	/// UIMouse then keeps its last value.
	/// </summary>
	private void Awake()
	{
		MainCamera = Camera.main;
		var go = GameObject.FindGameObjectWithTag("UICamera");
		if (go != null)
		{
			UICamera = go.GetComponent<Camera>();
		}
	}

	private void Update()
	{
		if(noScroll)
		{
			scrollOff = true;
		}

		Quality();

		// With depth 0 the point lies in the camera's own plane, which for an orthographic camera
		// gives the world x and y under the cursor.
		mouse = MainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

		if (UICamera != null)
		{
			UIMouse = UICamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
		}

		screenMouse = Input.mousePosition;

		// Bindings are stored in Options as integers and cast to KeyCode. GetKey lines report held
		// keys, while GetKeyDown lines are true only on the press frame.
		attackMoveKey = Input.GetKey((KeyCode)Options.instance.attackMoveKey);
		holdKey = Input.GetKey((KeyCode)Options.instance.holdKey);
		stopKey = Input.GetKey((KeyCode)Options.instance.stopKey);
		findIdleKey = Input.GetKeyDown((KeyCode)Options.instance.findIdleKey);
		retreatKey = Input.GetKeyDown((KeyCode)Options.instance.retreatKey);
		inventoryKey = Input.GetKeyDown((KeyCode)Options.instance.inventoryKey);
		skipKey = Input.GetKeyDown((KeyCode)Options.instance.skipCutsceneKey);
		buildKey = Input.GetKeyDown((KeyCode)Options.instance.buildKey);
		deleteKey = Input.GetKeyDown((KeyCode)Options.instance.deleteUnitsKey);
		tabKey = Input.GetKeyDown((KeyCode)Options.instance.nextSelectedUnitKey);
		skill1 = Input.GetKeyDown((KeyCode)Options.instance.skill1Key);
        skill2 = Input.GetKeyDown((KeyCode)Options.instance.skill2Key);
        skill3 = Input.GetKeyDown((KeyCode)Options.instance.skill3Key);

		up = Input.GetKey((KeyCode)Options.instance.upKey);
		down = Input.GetKey((KeyCode)Options.instance.downKey);
		left = Input.GetKey((KeyCode)Options.instance.leftKey);
		right = Input.GetKey((KeyCode)Options.instance.rightKey);

		rotateLeft = Input.GetKey((KeyCode)Options.instance.cameraLeftKey);
		rotateRight = Input.GetKey((KeyCode)Options.instance.cameraRightKey);

		rotateBuilding = Input.GetKey((KeyCode)Options.instance.rotateBuildingKey);

		rkey = Input.GetKey(KeyCode.R);
		fkey = Input.GetKey(KeyCode.F);

		// Menu is a named button from the Input Manager and is true only on the frame it goes
		// down.
		menuKey = Input.GetButtonDown("Menu");


		F1 = Input.GetKey(KeyCode.F1);
		F2 = Input.GetKey(KeyCode.F2);
		F3 = Input.GetKey(KeyCode.F3);
		F4 = Input.GetKey(KeyCode.F4);
		F5 = Input.GetKey(KeyCode.F5);
		F6 = Input.GetKey(KeyCode.F6);

		controlkey = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
		shiftkey = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);


		for (int i = 0; i < 10; i++)
		{
			num[i] = Input.GetKey(i.ToString());
		}

		// The edge flags read here still hold last frame's values, because they are recomputed
		// further down.
		if (up || down || left || right || mouseScrollRight || mouseScrollLeft || mouseScrollDown || mouseScrollUp)
		{
			movement = true;
		}
		else
		{
			movement = false;
		}


		// On the first frame any key is down, a second tap counts when it arrives before
		// doubleTapWait and its inputString matches the first tap. Example: if A was last held at
		// fixed time 3.0, the wait is 3.25, so pressing A again at 3.2 sets doubleTapped.
		if (Input.anyKey && !anyKeyDown)
		{
			anyKeyDown = true;
			if (doubleTapWait >= Time.fixedTime && doubleTapCount == 1 && Input.inputString == firstTap)
			{
				doubleTapped = true;
				doubleTapCount = 0;
			}
			// The count is only armed when no double was just recognised, so a third quick tap
			// starts a new pair.
			if (doubleTapCount == 0 && !doubleTapped)
			{
				doubleTapCount = 1;
			}
			firstTap = Input.inputString;
		}
		else if (anyKeyDown && !Input.anyKey)
		{
			anyKeyDown = false;
			doubleTapped = false;
		}

		// Holding a key keeps pushing the window forward, so the window is measured from release.
		if (anyKeyDown)
		{
			doubleTapWait = Time.fixedTime + doubleClickWaitTime;
		}


		// The left button uses the same scheme as the double tap: a press within 0.25 s of the
		// last held frame, after a counted first click, sets mouseLeftDoubleClick until release.
		if (Input.GetMouseButton(0) && !mouseLeftDown)
		{
			mouseLeftStart = mouse;
			UIMouseLeftStart = UIMouse;
			mouseLeftStartScreen = screenMouse;
			mouseLeftDown = true;
			if (doubleClickWait >= Time.fixedTime && doubleClickCount == 1)
			{
				mouseLeftDoubleClick = true;
				doubleClickCount = 0;
			}
			
			if (doubleClickCount == 0 && !mouseLeftDoubleClick)
			{
				doubleClickCount = 1;
			}
		}
		else if (mouseLeftDown && !Input.GetMouseButton(0))
		{
			mouseLeftDown = false;
			mouseLeftDoubleClick = false;
		}

		if (mouseLeftDown)
		{
			doubleClickWait = Time.fixedTime + doubleClickWaitTime;
		}


		// The right and middle buttons track only the press edge and positions; they have no
		// double-click state.
		if (Input.GetMouseButton(1) && !mouseRightDown)
		{
			mouseRightStart = mouse;
			UIMouseRightStart = UIMouse;
			mouseRightStartScreen = screenMouse;
			mouseRightDown = true;
		}
		else if (!Input.GetMouseButton(1))
		{
			mouseRightDown = false;
		}

		if (Input.GetMouseButton(2) && !mouseMiddleDown)
		{
			mouseMiddleStart = mouse;
			UIMouseMiddleStart = UIMouse;
			mouseMiddleStartScreen = screenMouse;
			mouseMiddleDown = true;
		}
		else if (!Input.GetMouseButton(2))
		{
			mouseMiddleDown = false;
		}
		
		// On a 1920-pixel-wide screen, x above 1918 scrolls right and x below 1 scrolls left.
		// Holding the middle button disables edge scrolling.
		if (Input.mousePosition.x > Screen.width - 2 && !mouseMiddleDown && !scrollOff)
		{
			mouseScrollRight = true;
		}
		else
		{
			mouseScrollRight = false;
		}

		if (Input.mousePosition.x < 1 && !mouseMiddleDown && !scrollOff)
		{
			mouseScrollLeft = true;
		}
		else
		{
			mouseScrollLeft = false;
		}

		if (Input.mousePosition.y > Screen.height - 2 && !mouseMiddleDown && !scrollOff)
		{
			mouseScrollUp = true;
		}
		else
		{
			mouseScrollUp = false;
		}

		if (Input.mousePosition.y < 1 && !mouseMiddleDown && !scrollOff)
		{
			mouseScrollDown = true;
		}
		else
		{
			mouseScrollDown = false;
		}

		// While time is stopped, the cursor positions and button edges are sampled again with the
		// same logic as above.
		if (Time.timeScale == 0)
		{
			mouse = MainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

			if (UICamera != null)
			{
				UIMouse = UICamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
			}

			screenMouse = Input.mousePosition;

			if (Input.GetMouseButton(0) && !mouseLeftDown)
			{
				mouseLeftStart = mouse;
				UIMouseLeftStart = UIMouse;
				mouseLeftStartScreen = screenMouse;
				mouseLeftDown = true;
				if (doubleClickWait >= Time.fixedTime && doubleClickCount == 1)
				{
					mouseLeftDoubleClick = true;
					doubleClickCount = 0;
				}

				if (doubleClickCount == 0 && !mouseLeftDoubleClick)
				{
					doubleClickCount = 1;
				}
			}
			else if (mouseLeftDown && !Input.GetMouseButton(0))
			{
				mouseLeftDown = false;
				mouseLeftDoubleClick = false;
			}

			if (mouseLeftDown)
			{
				doubleClickWait = Time.fixedTime + doubleClickWaitTime;
			}


			if (Input.GetMouseButton(1) && !mouseRightDown)
			{
				mouseRightStart = mouse;
				UIMouseRightStart = UIMouse;
				mouseRightStartScreen = screenMouse;
				mouseRightDown = true;
			}
			else if (!Input.GetMouseButton(1))
			{
				mouseRightDown = false;
			}

			if (Input.GetMouseButton(2) && !mouseMiddleDown)
			{
				mouseMiddleStart = mouse;
				UIMouseMiddleStart = UIMouse;
				mouseMiddleStartScreen = screenMouse;
				mouseMiddleDown = true;
			}
			else if (!Input.GetMouseButton(2))
			{
				mouseMiddleDown = false;
			}
		}

		SetMouseWheel();

		// A menu press sets scrollOff. It survives into the next Update's edge checks and is
		// cleared at the end of that Update unless Menu is pressed again.
		if (menuKey && !scrollOff)
		{
			scrollOff = true;
			Debug.Log("Mouse camera scroll off");
		}
		else if (!menuKey && scrollOff)
		{
			scrollOff = false;
			Debug.Log("Mouse camera scroll on");
		}
	}

	/// <summary>
	/// Updates mouseWheel only when the axis is nonzero, so it keeps the last scroll amount instead
	/// of returning to 0.
	/// </summary>
	public static void SetMouseWheel()
	{
		float input = Input.GetAxis("Mouse ScrollWheel");
		if (input < 0)
		{
			mouseWheel = Input.GetAxis("Mouse ScrollWheel");
		}
		else if (input > 0)
		{
			mouseWheel = Input.GetAxis("Mouse ScrollWheel");
		}
	}

	private void Quality()
	{
	}
}

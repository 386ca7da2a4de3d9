/*
 * Draws a minimap on the UI canvas. It sorts visible unit groups, buildings and three kinds of
 * targetable into five categories, and gives each tracked transform a pooled blip image at the
 * same index. Update alternates between frames: one frame places the blips and the next hides the
 * spare ones, while the tracked lists are rebuilt on a timer. GetMinimapPos maps world x/z into
 * the screen rect built by CreateMinimapRect, and CheckMouseOver runs the reverse mapping to move
 * the camera or order selected units. Event markers live in two parallel lists that every add and
 * remove keeps aligned by index. Start reads the world bounds from Minimap.Instance, so that
 * instance must already exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasMinimap : MonoBehaviour
{
    /// <summary>
    /// The order of these values matters. Start renames blipContainers' children by index from
    /// them, and SpawnBlip casts a value to a child index to pick a blip's parent.
    /// </summary>
    private enum ContainerType
    {
        Targetables, Neutral, Enemy, FriendlyBuildings, FriendlyUnits
    }

#pragma warning disable 0649
    [SerializeField] private Color playerGroupColor = Color.blue;
    [SerializeField] private Color playerBuildingColor = Color.blue;
    [SerializeField] private Color enemyColor = Color.red;
    [SerializeField] private Color neutralColor = Color.yellow;
    [SerializeField] private Color targetableColor = Color.green;
    /// <summary>
    /// Index i of eventMarkers and index i of eventMarkerImages describe the same marker, so every
    /// add or remove must touch both lists.
    /// </summary>
    List<MinimapMarker> eventMarkers = new List<MinimapMarker>();
    List<Image> eventMarkerImages = new List<Image>();
    [SerializeField] private Color moveColor = Color.blue;
    /// <summary>
    /// Each n-list of transforms is paired by index with the matching n-list of blips. The blip
    /// lists only ever grow; blips past the end of their transform list are hidden rather than
    /// destroyed.
    /// </summary>
    List<Transform> nPlayerUnits = new List<Transform>();
    List<Transform> nEnemies = new List<Transform>();
    List<Transform> nBuildings = new List<Transform>();
    List<Transform> nTargetables = new List<Transform>();
    List<Transform> nNeutrals = new List<Transform>();
    List<Image> nPlayerBlips = new List<Image>();
    List<Image> nEnemyBlips = new List<Image>();
    List<Image> nBuildingBlips = new List<Image>();
    List<Image> nTargetableBlips = new List<Image>();
    List<Image> nNeutralBlips = new List<Image>();
    /// <summary>
    /// Copied from Minimap in Start. GetMinimapPos divides by its x and z components.
    /// </summary>
    Vector3 sizeOfTheWorld;
    Vector3 centerOfTheWorld;
    RectTransform rectTransform;
    [SerializeField] private GameObject cameraIcon;
    [SerializeField] private GameObject blipContainers;
    [SerializeField] private Image blipPrefab;
    Image mapImage;
    Image mapImageBackdrop;
    public static CanvasMinimap Instance;
    /// <summary>
    /// The minimap's rect in screen pixels. Mouse hit tests and blip placement both use it, and it
    /// is rebuilt when the screen width changes.
    /// </summary>
    Rect minimapArea;
    int ScreenWidth;
    [SerializeField] private Sprite[] eventMarkerAnimation;
    [SerializeField] private Sprite[] eventMarkerBattleAnimation;
    public float listUpdateDelay = 0.5f;

    /// <summary>
    /// Recounted with a linear scan on every read.
    /// </summary>
    public int BattleEventMarkerCount
    {
        get
        {
		    var count = 0;
            foreach (var item in eventMarkers)
            {
                if (item.Type == MinimapEventMarkerType.Battle)
                {
                    count++;
                }
            }
            return count;
        }
	}

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			// Only this component is destroyed, not its GameObject.
			Destroy(this);
		}
	}

	void Start()
	{
		sizeOfTheWorld = Minimap.Instance.sizeOfTheWorld;
		centerOfTheWorld = Minimap.Instance.CenterOfTheWorld;
		Minimap.Instance.StopAllCoroutines();
		rectTransform = GetComponent<RectTransform>();
		// Child 0 is the backdrop and child 1 is the map image. The map image's alpha is copied
		// onto the blips and also gates clicks in CheckMouseOver.
		mapImageBackdrop = transform.GetChild(0).GetComponent<Image>();
		mapImageBackdrop.enabled = false;
		mapImage = transform.GetChild(1).GetComponent<Image>();
		// blipContainers needs at least as many children as ContainerType has values.
		for (int i = 0; i < Enum.GetNames(typeof(ContainerType)).Length; i++)
		{
			blipContainers.transform.GetChild(i).gameObject.name = ((ContainerType)i).ToString();
		}
        CreateMinimapRect();
        // Blips are spawned here so they exist before the first Update places them.
        UpdateLists();
	}

    void CreateMinimapRect()
    {
        ScreenWidth = Screen.width;
        // Sizes are authored against a 1920-pixel-wide reference. For example, anchoredPosition
        // (20,20) and size 300x300 on a 1280-wide screen give a scale of about 0.667, so the rect
        // spans roughly 13..213 on both axes with its centre near (113,113).
        float scaleDifference = Screen.width / 1920.0f;
        minimapArea = new Rect(rectTransform.rect);
        Vector2 pos = new Vector2(rectTransform.anchoredPosition.x * scaleDifference, rectTransform.anchoredPosition.y * scaleDifference);
        minimapArea.width *= scaleDifference;
        minimapArea.height *= scaleDifference;
        pos.x += (rectTransform.sizeDelta.x / 2) * scaleDifference;
        pos.y += (rectTransform.sizeDelta.y / 2) * scaleDifference;
        minimapArea.center = pos;
    }

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Update()
	{
        // Only a change in width triggers a rebuild; a change in height alone keeps the old rect.
        if (ScreenWidth != Screen.width)
        {
            CreateMinimapRect();
        }

		// Any time scale other than exactly 1, or disabled UI, skips everything below, including
		// the list refresh and marker animation.
		if (Time.timeScale != 1 || DisableUI.instance.UIDisabled)
		{
			return;
		}

		cameraIcon.transform.position = GetMinimapPos(Camera.main.transform.position);
		Quaternion LookingDirection = Camera.main.transform.rotation;
		// Camera yaw becomes a screen-plane z rotation: yaw 0 gives 90°, and yaw 90 gives 0°.
		LookingDirection.eulerAngles = new Vector3(0, 0, -LookingDirection.eulerAngles.y + 90);
		cameraIcon.transform.rotation = LookingDirection;
		CheckMouseOver();
        // The timer is reset to 0 without carrying over the extra time. With a 0.5 s delay at 60
        // fps, UpdateLists runs about every 31 frames.
        if (listUpdateDelay <= listUpdateTimer)
        {
            UpdateLists();
            listUpdateTimer = 0;
        }
        else
        {
            listUpdateTimer += Time.deltaTime;
        }
        
		// The two routines alternate, so each one runs every other frame.
		if (cleanUpThisFrame)
		{
			CleanUpMinimap();
		}
		else
		{
			UpdateMinimap();
		}
		cleanUpThisFrame = !cleanUpThisFrame;
		// During a cutscene, markers are removed instead of animated.
		if(!GameData.CutSceneIsPlaying())
		{
			UpdateMarkers();
		}
		else
		{
			if(eventMarkers.Count > 0)
				KillAllEventMarkers();
		}
	}

	/// <summary>
	/// lastListCheckCount is the object count seen on the previous call. Setting forceContinue
	/// skips the early exit that compares against it.
	/// </summary>
	int lastListCheckCount = 0;
    public bool forceContinue = false;
	float listUpdateTimer = 0;

	/// <summary>
	/// Every building is collected regardless of visibility. A unit group is collected only if it
	/// is alive, non-empty and visible, and its first unit is not a salvage unit. UnitCount is
	/// tested before Units[0], so short-circuiting avoids indexing an empty group.
	/// </summary>
	void UpdateLists()
	{
		List<HiveObject> visibleObjects = new List<HiveObject>();
		foreach (PlayerClass player in GameData.players)
		{
			foreach (UnitGroup ug in player.GetUnitGroups())
			{
				if (ug.Life > 0 && ug.UnitCount > 0 && ug.CheckIfAnyIsVisible() && ug.Units[0].UnitType != UnitTypes.Salvage_unit)
				{
					visibleObjects.Add(ug);
				}
			}
			foreach (Building building in player.GetBuildings())
			{
				visibleObjects.Add(building);
			}
		}
		foreach (var targetable in UnitSelection.Targetables)
		{
			if (targetable is Targetable)
			{
				var t = targetable as Targetable;
				if (t.TargetableType == TargetableTypes.Dead_turtle || t.TargetableType == TargetableTypes.Mineral_Vein ||
					t.TargetableType == TargetableTypes.Fishingspot)
				{
					visibleObjects.Add(t);
				}
			}
		}
		// Only the total count is compared here, so swapping one object for another with the same
		// total leaves the lists unchanged unless forceContinue is set.
		if (lastListCheckCount == visibleObjects.Count && !forceContinue)
		{
			return;
		}
		lastListCheckCount = visibleObjects.Count;

		List<Transform> playerUnits = new List<Transform>();
		List<Transform> playerBuildings = new List<Transform>();
		List<Transform> enemies = new List<Transform>();
		List<Transform> neutrals = new List<Transform>();
		List<Transform> targetables = new List<Transform>();

		foreach (HiveObject obj in visibleObjects)
		{
			if (obj == null)
				continue;
			// The first matching branch wins. Groups of player 0 are always friendly, non-neutral
			// groups of other players are enemies, buildings of any other player count as enemies,
			// and only groups of other players can land in neutrals.
			if (obj is UnitGroup && obj.Player == 0)
				playerUnits.Add(obj.transform);
			else if (obj is UnitGroup && obj.Player != 0 && !(obj as UnitGroup).Units[0].neutral)
				enemies.Add(obj.transform);
			else if (obj is Building && obj.Player == 0)
				playerBuildings.Add(obj.transform);
			else if (obj is Building && obj.Player != 0)
				enemies.Add(obj.transform);
			else if (obj is UnitGroup && (obj as UnitGroup).Units[0].neutral)
				neutrals.Add(obj.transform);
			else if (obj is Targetable)
				targetables.Add(obj.transform);
		}


		// The comparison ignores order. When the lists match, the old list is kept so each blip
		// index stays on the same transform. When they differ, the whole list is replaced, and
		// blip i may now follow a different object.
		if (!CheckListEquality(playerUnits, nPlayerUnits))
			nPlayerUnits = playerUnits;
		if (!CheckListEquality(playerBuildings, nBuildings))
			nBuildings = playerBuildings;
		if (!CheckListEquality(enemies, nEnemies))
			nEnemies = enemies;
		if (!CheckListEquality(neutrals, nNeutrals))
			nNeutrals = neutrals;
		if (!CheckListEquality(targetables, nTargetables))
			nTargetables = targetables;

		// Only growth spawns blips. When a list shrinks, CleanUpMinimap hides the extra blips on
		// alternate frames.
		if (nPlayerUnits.Count > nPlayerBlips.Count)
		{
			int difference = nPlayerUnits.Count - nPlayerBlips.Count;
			for (int i = 0; i < difference; i++)
			{
				SpawnBlip(ContainerType.FriendlyUnits);
			}
		}
		if (nBuildings.Count > nBuildingBlips.Count)
		{
			int difference = nBuildings.Count - nBuildingBlips.Count;
			for (int i = 0; i < difference; i++)
			{
				SpawnBlip(ContainerType.FriendlyBuildings);
			}
		}
		if (nNeutrals.Count > nNeutralBlips.Count)
		{
			int difference = nNeutrals.Count - nNeutralBlips.Count;
			for (int i = 0; i < difference; i++)
			{
				SpawnBlip(ContainerType.Neutral);
			}
		}
		if (nEnemies.Count > nEnemyBlips.Count)
		{
			int difference = nEnemies.Count - nEnemyBlips.Count;
			for (int i = 0; i < difference; i++)
			{
				SpawnBlip(ContainerType.Enemy);
			}
		}
		if (nTargetables.Count > nTargetableBlips.Count)
		{
			int difference = nTargetables.Count - nTargetableBlips.Count;
			for (int i = 0; i < difference; i++)
			{
				SpawnBlip(ContainerType.Targetables);
			}
		}
	}

	/// <summary>
	/// UpdateLists ensures each blip list is at least as long as its transform list. Blip alpha
	/// follows the map image's alpha, so fading the map fades every blip.
	/// </summary>
	void UpdateMinimap()
	{
		for (int i = 0; i < nPlayerUnits.Count; i++)
		{

			if (nPlayerUnits[i] == null)
			{
				// A destroyed transform compares equal to null; its blip is parked off-screen and
				// deactivated.
				nPlayerBlips[i].transform.position = new Vector2(-500, -500);
				nPlayerBlips[i].gameObject.SetActive(false);
				continue;
			}
			nPlayerBlips[i].gameObject.SetActive(true);
			nPlayerBlips[i].transform.position = GetMinimapPos(nPlayerUnits[i].position);
			var c = playerGroupColor;
			c.a = mapImage.color.a;
			nPlayerBlips[i].color = c;
		}

		for (int i = 0; i < nEnemies.Count; i++)
		{
			if (nEnemies[i] == null)
			{
				nEnemyBlips[i].transform.position = new Vector2(-500, -500);
				nEnemyBlips[i].gameObject.SetActive(false);
				continue;
			}
			nEnemyBlips[i].gameObject.SetActive(true);
			nEnemyBlips[i].transform.position = GetMinimapPos(nEnemies[i].position);
			var c = enemyColor;
			c.a = mapImage.color.a;
			nEnemyBlips[i].color = c;
		}

		for (int i = 0; i < nBuildings.Count; i++)
		{
			if (nBuildings[i] == null)
			{
				nBuildingBlips[i].transform.position = new Vector2(-500, -500);
				nBuildingBlips[i].gameObject.SetActive(false);
				continue;
			}
			nBuildingBlips[i].gameObject.SetActive(true);
			nBuildingBlips[i].transform.position = GetMinimapPos(nBuildings[i].position);
			var c = playerBuildingColor;
			c.a = mapImage.color.a;
			nBuildingBlips[i].color = c;
		}
		for (int i = 0; i < nTargetables.Count; i++)
		{
			if (nTargetables[i] == null)
			{
				nTargetableBlips[i].transform.position = new Vector2(-500, -500);
				nTargetableBlips[i].gameObject.SetActive(false);
				continue;
			}
			nTargetableBlips[i].gameObject.SetActive(true);
			nTargetableBlips[i].transform.position = GetMinimapPos(nTargetables[i].position);
			var c = targetableColor;
			c.a = mapImage.color.a;
			nTargetableBlips[i].color = c;
		}
		for (int i = 0; i < nNeutrals.Count; i++)
		{
			if (nNeutrals[i] == null)
			{
				nNeutralBlips[i].transform.position = new Vector2(-500, -500);
				nNeutralBlips[i].gameObject.SetActive(false);
				continue;
			}
			nNeutralBlips[i].gameObject.SetActive(true);
			nNeutralBlips[i].transform.position = GetMinimapPos(nNeutrals[i].position);
			var c = neutralColor;
			c.a = mapImage.color.a;
			nNeutralBlips[i].color = c;
		}
	}

	/// <summary>
	/// Hides blips beyond the tracked count. For example, with 7 blips and 4 tracked units, indices
	/// 4 to 6 are deactivated.
	/// </summary>
	void CleanUpMinimap()
	{
		for (int i = nPlayerUnits.Count; i < nPlayerBlips.Count; ++i)
		{
			nPlayerBlips[i].gameObject.SetActive(false);
		}
		for (int i = nEnemies.Count; i < nEnemyBlips.Count; ++i)
		{
			nEnemyBlips[i].gameObject.SetActive(false);
		}
		for (int i = nBuildings.Count; i < nBuildingBlips.Count; ++i)
		{
			nBuildingBlips[i].gameObject.SetActive(false);
		}
		for (int i = nTargetables.Count; i < nTargetableBlips.Count; ++i)
		{
			nTargetableBlips[i].gameObject.SetActive(false);
		}
		for (int i = nNeutrals.Count; i < nNeutralBlips.Count; ++i)
		{
			nNeutralBlips[i].gameObject.SetActive(false);
		}
	}

	void SpawnBlip(ContainerType type)
	{
		// The parent is the container child whose index equals the enum value. The blip starts
		// off-screen until UpdateMinimap places it.
		Image newBlip = Instantiate(blipPrefab, blipContainers.transform.GetChild((int)type));
		newBlip.transform.position = new Vector2(-500, -500);

		switch (type)
		{
		case ContainerType.FriendlyUnits:
			nPlayerBlips.Add(newBlip);
			break;
		case ContainerType.FriendlyBuildings:
			nBuildingBlips.Add(newBlip);
			break;
		case ContainerType.Neutral:
			nNeutralBlips.Add(newBlip);
			break;
		case ContainerType.Enemy:
			nEnemyBlips.Add(newBlip);
			break;
		case ContainerType.Targetables:
			nTargetableBlips.Add(newBlip);
			break;
		}
	}

	/// <summary>
	/// Two lists count as equal when they have the same count and each item of list1 occurs in
	/// list2. The check runs in O(n²) and ignores multiplicity: [a,a,b] and [a,b,b] compare equal.
	/// </summary>
	bool CheckListEquality(List<Transform> list1, List<Transform> list2)
	{
		if (list1.Count != list2.Count)
			return false;
		foreach (var item in list1)
		{
			if (!list2.Contains(item))
				return false;
		}
		return true;
	}

	Vector2 mouseClickStartPos = Vector2.zero;
	void CheckMouseOver()
	{
		Vector2 mousePos = Input.mousePosition;
		Debug.DrawLine(new Vector2(minimapArea.center.x - minimapArea.width/2, minimapArea.center.y),
					   new Vector2(minimapArea.center.x + minimapArea.width/2, minimapArea.center.y), Color.magenta);
		Debug.DrawLine(new Vector2(minimapArea.center.x, minimapArea.center.y - minimapArea.height/2),
					   new Vector2(minimapArea.center.x, minimapArea.center.y + minimapArea.height/2), Color.magenta);
		// Input is ignored unless the map is fully opaque and time runs at normal speed.
		if (mapImage.color.a != 1.0f || Time.timeScale != 1)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			// The press position is kept after release. Moving the camera needs the last left
			// press to have started inside the rect, so a drag that begins outside and enters the
			// map does nothing.
			mouseClickStartPos = mousePos;
		}
		if (minimapArea.Contains(mousePos))
		{
			if (minimapArea.Contains(mouseClickStartPos) || (Input.GetMouseButtonDown(1)))
			{
                
                // Transform mouse position to be relative to the minimap size and location
                mousePos.x -= minimapArea.position.x;
                mousePos.y -= minimapArea.position.y;
                // Inverse x scale for correct values in the calculations
                mousePos.x = minimapArea.width - mousePos.x;
                mousePos.x -= minimapArea.width / 2;
                mousePos.y -= minimapArea.height / 2;

                Vector2 ratio = new Vector2(mousePos.x / minimapArea.width, mousePos.y / minimapArea.height);
				// World x takes the vertical ratio scaled by the world's z size, and world z takes
				// the horizontal ratio scaled by its x size, all at height 200.
				Vector3 posInWorld = centerOfTheWorld + new Vector3(sizeOfTheWorld.z * ratio.y, 200, sizeOfTheWorld.x * ratio.x);

				RaycastHit rayHit;
				if (Input.GetMouseButton(0))
				{
					// Runs every frame while the left button is held inside the map. The ray goes
					// down at most 500 units and hits only the Floor layer.
					if (Physics.Raycast(new Ray(posInWorld, Vector3.down), out rayHit, 500, 1 << LayerMask.NameToLayer("Floor")))
					{
						Controls.MainCamera.GetComponent<CameraMovement>().MoveCameraToTarget(rayHit.point);
						Debug.DrawLine(Input.mousePosition, rayHit.point);
					}
				}
				if (Input.GetMouseButtonDown(1))
				{
					// The ray starts 100 units higher, with no distance or layer limit, so the
					// first collider it meets becomes the move target.
					if (Physics.Raycast(new Ray(posInWorld + Vector3.up * 100, Vector3.down), out rayHit))
					{
						bool anyMoved = false;
						// AddMoveTask is called once per selected Unit. A group with several
						// selected units therefore receives the same order several times.
						foreach (HiveObject go in UnitSelection.selectedUnits)
						{
							if (go is Unit)
							{
								(go as Unit).Group.AddMoveTask(rayHit.point, true, false);
								anyMoved = true;
							}
						}
						if (anyMoved)
						{
							AddEventMarker(MinimapEventMarkerType.Move, rayHit.point);
						}
					}
				}
			}
		}
	}

	bool cleanUpThisFrame;

	/// <summary>
	/// Both marker types get twice as many frames as the move animation has sprites. Battle markers
	/// use the battle sprites with a 0.1 s frame delay; move markers use moveColor with a delay of
	/// 0.
	/// </summary>
	public void AddEventMarker(MinimapEventMarkerType type, Vector3 position)
	{
		MinimapMarker marker = null;
		switch (type)
		{
		case MinimapEventMarkerType.Battle:
			marker = new MinimapMarker(eventMarkerBattleAnimation, eventMarkerAnimation.Length*2, type, 1)
			{
				AnimationColor = Color.white,
				FrameDelay = 0.1f
			};
			break;
		case MinimapEventMarkerType.Move:
			marker = new MinimapMarker(eventMarkerAnimation, eventMarkerAnimation.Length*2, type, 0)
			{
				AnimationColor = moveColor,
				FrameDelay = 0
			};
			break;
		default:
			Debug.LogError("Minimap can't handle event type of " +  type.ToString() + "! Do it.", this);
			break;
		}

		if (marker != null)
		{
			Image newEventMarker = Instantiate(blipPrefab, blipContainers.transform);
			// This first sprite and the red colour last only until the next UpdateMarkers pass
			// replaces them from the marker's own animation.
			newEventMarker.sprite = eventMarkerAnimation[0];
			newEventMarker.color = Color.red;
			newEventMarker.SetNativeSize();
			newEventMarker.transform.position = GetMinimapPos(position);
			newEventMarker.name = "EventMarker";

			// The new marker is dropped when an existing marker lies closer than its own width.
			// For example, with a 32-pixel-wide image, a new marker 20 pixels from an old one is
			// destroyed, and its data is never stored.
			if (GetClosestRangeFromOtherMarkers(newEventMarker.transform) < newEventMarker.rectTransform.rect.width)
			{
				Destroy(newEventMarker.gameObject);
			}
			else
			{
				eventMarkers.Add(marker);
				eventMarkerImages.Add(newEventMarker);
			}
		}
		// Each pass removes the earliest-added battle marker and then recounts. With seven battle
		// markers, two passes remove the first two and the third pass exits.
		if (BattleEventMarkerCount > 5)
		{
			bool removedOne = true;
			while (removedOne)
			{
				int battleCount = 0;
				List<int> battleIndexes = new List<int>();
				for (int i = 0; i < eventMarkers.Count; i++)
				{
					if (eventMarkers[i].Type == MinimapEventMarkerType.Battle)
					{
						battleCount++;
						battleIndexes.Add(i);
					}
				}
				if (battleCount > 5)
				{
					for (int i = 0; i < battleCount - 5; i++)
					{
						// Only one removal per pass, because removing shifts the indexes collected
						// in battleIndexes.
						Destroy(eventMarkerImages[battleIndexes[i]].gameObject);
						eventMarkerImages.Remove(eventMarkerImages[battleIndexes[i]]);
						eventMarkers.Remove(eventMarkers[battleIndexes[i]]);
						removedOne = true;
						break;
					}
				}
				else
				{
					removedOne = false;
				}
			}
		}
	}

	/// <summary>
	/// Returns float.MaxValue when no markers exist, so the first marker is always accepted.
	/// </summary>
	float GetClosestRangeFromOtherMarkers(Transform markerToCompare)
	{
		float closestDistance = float.MaxValue;
		foreach (Image img in eventMarkerImages)
		{
			if (Vector2.Distance(markerToCompare.transform.position, img.transform.position) < closestDistance)
			{
				closestDistance = Vector2.Distance(markerToCompare.transform.position, img.transform.position);
			}
		}
		return closestDistance;
	}

	/// <summary>
	/// Each call removes at most one finished marker and then calls itself again. Frames advance
	/// only in a call that removed nothing, so after any removals the remaining markers step
	/// exactly once per frame. The recursion depth equals the number of removals made in that
	/// frame.
	/// </summary>
	public void UpdateMarkers()
	{
		bool removedAny = false;
		if (eventMarkers.Count > 0)
		{
			int battleMarkers = 0;
			List<int> indexes = new List<int>();
			for (int i = 0; i < eventMarkers.Count; i++)
			{
				if (eventMarkers[i].Done)
				{
					Destroy(eventMarkerImages[i].gameObject);
					eventMarkerImages.Remove(eventMarkerImages[i]);
					eventMarkers.Remove(eventMarkers[i]);
					removedAny = true;
					break;
				}
				else
				{
					if (eventMarkers[i].Type == MinimapEventMarkerType.Battle)
					{
						battleMarkers++;
						indexes.Add(i);
					}
				}
			}

			// Battle markers above five are trimmed, lowest indexes first.
			if (battleMarkers > 5)
			{
				for (int i = 0; i < battleMarkers - 5; i++)
				{
					Destroy(eventMarkerImages[indexes[i]].gameObject);
					eventMarkerImages.Remove(eventMarkerImages[indexes[i]]);
					eventMarkers.Remove(eventMarkers[indexes[i]]);
					removedAny = true;
				}
			}
			if (removedAny == false)
			{
				for (int i = 0; i < eventMarkers.Count; i++)
				{
					eventMarkers[i].NextFrame();
					eventMarkerImages[i].sprite = eventMarkers[i].CurrentFrame;
					eventMarkerImages[i].color = eventMarkers[i].AnimationColor;
				}
			}
			
		}

		if (removedAny)
			UpdateMarkers();
	}

	/// <summary>
	/// Removing while i increases skips every other item, so the do-while repeats until a pass
	/// removes nothing. Starting from [a,b,c,d,e], the passes remove a,c,e, then b, then d, and a
	/// fourth pass ends the loop.
	/// </summary>
	public void KillAllEventMarkers()
	{
		bool removedAny;
		do
		{
			removedAny = false;
			for (int i = 0; i < eventMarkers.Count; i++)
			{
			    Destroy(eventMarkerImages[i].gameObject);
			    eventMarkerImages.Remove(eventMarkerImages[i]);
			    eventMarkers.Remove(eventMarkers[i]);
			    removedAny = true;
			}
		}
		while (removedAny);
	}
	/// <summary>
	/// World z maps to screen x, inverted across the rect's height, and world x maps to screen y
	/// across its width, with the world's origin at the rect's corner. For example, a rect at
	/// (20,20) of 300x300 and a world of 1000x1000 put world (250,0) at (320,95). The result is not
	/// clamped.
	/// </summary>
	Vector2 GetMinimapPos(Vector3 worldPos)
	{
		return minimapArea.position + new Vector2((minimapArea.height) * (1 - (worldPos.z / sizeOfTheWorld.z)), (minimapArea.width) * (worldPos.x / sizeOfTheWorld.x));
	}
}

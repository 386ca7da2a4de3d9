/*
 * Draws the minimap markers and turns minimap clicks into camera moves or unit move orders. Once a
 * second, a coroutine sorts every player's unit groups and buildings into four transform lists by
 * owner and visibility. A second coroutine, spread over several frames, resizes each list's marker
 * group and places one marker per tracked transform, then positions and rotates the camera marker.
 * FixedUpdate plays timed event markers forward and then backward before dropping them.
 * WorldPosToMinimapPos maps world X/Z onto the minimap rectangle, and MinimapClick maps the mouse
 * back into the world.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Minimap : MonoBehaviour
{
    /// <summary>
    /// This value is exposed only through CenterOfTheWorld; the mappings in this class use
    /// sizeOfTheWorld alone.
    /// </summary>
    [SerializeField]
    private Vector3 centerOfTheWorld = new Vector3(250.0f, 0.0f, 250.0f);
    /// <summary>
    /// The world is treated as spanning 0..size on X and Z. Positions become fractions of that
    /// span, and Y is ignored.
    /// </summary>
    [SerializeField]
    public Vector3 sizeOfTheWorld = new Vector3(500.0f, 0.0f, 500.0f);

    [SerializeField]
    public InterfaceObject minimapInterfaceObject;
    [SerializeField]
    private AnimatedTexture battleEventMarker;

    /// <summary>
    /// Awake copies minimapBackground's pixels into this texture, so both must be readable and hold
    /// the same pixel count.
    /// </summary>
    [SerializeField]
    private Texture2D warningOverwritesTexture;
    [SerializeField]
    private Texture2D minimapBackground;

    [SerializeField]
    private InterfaceObject minimapUnitGroup;
    [SerializeField]
    private InterfaceObject minimapNeutral;
    [SerializeField]
    private InterfaceObject minimapEnemy;
    [SerializeField]
    private InterfaceObject minimapBuilding;
    [SerializeField]
    private InterfaceObject minimapCamera;

    /// <summary>
    /// Holds one marker group per entry in eventMarkers, matched by index in FixedUpdate.
    /// </summary>
    [SerializeField]
    private InterfaceObject minimapBattle;
    [SerializeField]
    private string minimapBattleSprite;
    /// <summary>
    /// Forward markers keep stepping while sprite is at most this value, so the highest frame
    /// reached is this value plus one. In reverse, alpha is sprite divided by this value.
    /// </summary>
    [SerializeField]
    private int mBattleAnimationLength;
    /// <summary>
    /// Seconds between frame steps of an event marker.
    /// </summary>
    [SerializeField]
    private float mBattleAnimationTime;

    private Vector3 scaleRatio;

    public Vector3 CenterOfTheWorld
    {
        get { return centerOfTheWorld; }
    }

    /// <summary>
    /// These lists are rebuilt every second by DoUpdateHiveObjectList and pruned by UpdateMinimap
    /// when a transform is gone or inactive. Entry i in a list is drawn by marker group i.
    /// </summary>
    List<Transform> unitGroups = new List<Transform>();
    List<Transform> enemies = new List<Transform>();
    List<Transform> neutrals = new List<Transform>();
    List<Transform> buildings = new List<Transform>();
    
    List<MinimapEventMarker> eventMarkers = new List<MinimapEventMarker>();

    /// <summary>
    /// Screen-space corners of the minimap rectangle: minimapOffset is its origin, minimapPosition
    /// is its far corner, and minimapStartingPosition is their difference, i.e. its size in pixels.
    /// </summary>
    Vector2 minimapPosition = Vector2.zero;
    Vector2 minimapOffset = Vector2.zero;
    Vector2 minimapStartingPosition = Vector2.zero;

    /// <summary>
    /// Set in Awake only when the configuration check passes.
    /// </summary>
    public static Minimap Instance { get; private set; }

    void Start()
    {
        // With a required texture or marker group missing, neither coroutine starts, so no markers
        // are drawn.
        if (warningOverwritesTexture == null || minimapBackground == null || minimapUnitGroup == null || minimapNeutral == null || 
			minimapEnemy == null || minimapBuilding == null || minimapBattle == null)
        {
            Debug.LogError("The Minimap has not been set correctly!");
            return;
        }

        if (minimapInterfaceObject != null)
        {
            // Clicks on the minimap interface are routed to MinimapClick.
            minimapInterfaceObject.pressed = MinimapClick;
        }
        else
        {
            Debug.LogError("There is no Minimap Interface set on Minimap!");
        }

        StartCoroutine(UpdateHiveObjectList());
        StartCoroutine(UpdateMinimap());
    }

	/// <summary>
	/// Awake runs before Start, so other components can reach Instance from their own Start.
	/// </summary>
	void Awake()
	{
        if (warningOverwritesTexture == null || minimapBackground == null || minimapUnitGroup == null || minimapNeutral == null ||
			minimapEnemy == null || minimapBuilding == null || minimapBattle == null)
		{
			Debug.LogError("The Minimap has not been set correctly!");
			return;
		}

        Instance = this;

		warningOverwritesTexture.SetPixels(minimapBackground.GetPixels());
		warningOverwritesTexture.Apply();
		
		// Adding ScaledSize to the interface position gives the far corner; MinimapClick
		// recomputes these values on every click.
		minimapPosition = Controls.UICamera.WorldToScreenPoint(minimapInterfaceObject.transform.position + minimapInterfaceObject.ScaledSize);
		minimapOffset = Controls.UICamera.WorldToScreenPoint(minimapInterfaceObject.transform.position);
		minimapStartingPosition = minimapPosition - minimapOffset;
	}

    /// <summary>
    /// Example with an animation length of 3 and a marker starting at sprite 0: frames 1, 2, 3, 4
    /// play forward one step per interval. One tick then flips the marker to reverse. Frames 3, 2,
    /// 1, 0 follow with alpha 1, 0.67, 0.33, 0, and on the next tick the marker is removed.
    /// </summary>
    public void FixedUpdate()
    {
        // Sizing the group every tick keeps group i paired with eventMarkers[i].
        minimapBattle.SetGroups(eventMarkers.Count, false);
        for (int i = 0; i < eventMarkers.Count; i++)
        {
            MinimapEventMarker e = eventMarkers[i];
            if (e.time < Time.fixedTime)
            {
                // A marker steps only while frames remain in its current direction; otherwise it
                // falls to the flip-or-remove branch.
                if ((!e.reverse && e.sprite <= mBattleAnimationLength) || (e.reverse && e.sprite > 0))
                {
                    if (e.reverse)
                        e.sprite--;
                    else
                        e.sprite++;

                    e.time = Time.fixedTime + mBattleAnimationTime;

                    InterfaceObject obj = minimapBattle.groups[i].interfaceObjects[0];
                    obj.transform.position = new Vector3(e.position.x, e.position.y, obj.transform.position.z);

                    // Battle markers use the configured sprite prefix. Other types use a fixed
                    // prefix and a cyan tint.
                    if (e.type == MinimapEventMarkerType.Battle)
                    {
                        obj.SpriteName = minimapBattleSprite + e.sprite;
                    }
                    else
                    {
                        obj.SpriteName = "minimapBattle0" + e.sprite;
                        obj.Color = new Color(0.0f, 0.78f, 0.89f);
                    }

                    if (e.reverse)
                    {
                        Color c = obj.Color;
                        // Fades out while reversing, reaching zero at sprite 0.
                        c.a = ((float)e.sprite / (float)mBattleAnimationLength);
                        obj.Color = c;
                    }

                    obj.FixedPosition = true;
                    obj.ReDraw(false);
                }
                else
                {
                    // The flip tick draws nothing. Because time isn't advanced here, the backward
                    // run begins on the very next tick.
                    if (!e.reverse)
                    {
                        e.reverse = true;
                    }
                    else
                    {
                        // Stepping i back keeps the loop from skipping the marker that shifts into
                        // slot i.
                        eventMarkers.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }

    // Doing this in coroutine because can be lots of iterating 
    IEnumerator UpdateHiveObjectList()
    {
        // Waits a second before the first pass, then gathers every player's unit groups and
        // buildings once per second.
        yield return new WaitForSeconds(1.0f);
        while (true)
        {
            List<HiveObject> hiveObjects = new List<HiveObject>();
            foreach (PlayerClass p in GameData.players)
            {
                foreach (UnitGroup ug in p.GetUnitGroups())
                {
                    hiveObjects.Add(ug);
                }
                foreach (Building building in p.GetBuildings())
                {
                    hiveObjects.Add(building);  
                }
            }

            DoUpdateHiveObjectList(hiveObjects);

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Clears all four lists and re-sorts them. Unit groups count only if any unit is visible:
    /// player 0's go to unitGroups, and others go to neutrals or enemies. Buildings are added
    /// unless fogOfWardisabled is set: player 0's go to buildings, and others go to enemies.
    /// </summary>
    private void DoUpdateHiveObjectList(List<HiveObject> hiveObjects)
    {
        unitGroups.Clear();
        neutrals.Clear();
        enemies.Clear();
        buildings.Clear();

        foreach (HiveObject ho in hiveObjects)
        {
            if (ho == null)
            {
                continue;
            }

            HiveObject h = ho;
            if (ho is UnitGroup)
            {
                if ((ho as UnitGroup).CheckIfAnyIsVisible())
                {
                    if (h.Player == 0)
                    {
                        unitGroups.Add(h.transform);
                    }
                    else
                    {
                        UnitGroup tempGroup = h as UnitGroup;
                        // Checking UnitCount first means Units[0] is read only for non-empty
                        // groups. The first unit decides neutrality for the whole group, and empty
                        // groups are listed as enemies.
                        if (tempGroup.UnitCount > 0 && tempGroup.Units[0].neutral)
                        {
                            //neutral units
                            neutrals.Add(h.transform);
                        }
                        else
                        {
                            enemies.Add(h.transform);
                        }
                    }
                }
            }
            else if (ho is Building)
            {
                if (!(ho as Building).fogOfWardisabled)
                {
                    if ((ho as Building).Player == 0)
                        buildings.Add(h.transform);
                    else
                        enemies.Add(h.transform);
                }
            }
        }
    }

	/// <summary>
	/// The position is converted once, at creation. A time of 0 lets FixedUpdate draw the first
	/// frame on its next tick.
	/// </summary>
	public void AddEventMarker(Vector3 worldPos, MinimapEventMarkerType type)
	{
        MinimapEventMarker newMarker = new MinimapEventMarker();
        newMarker.position = WorldPosToMinimapPos(worldPos);
        newMarker.type = type;
        newMarker.time = 0.0f;
        eventMarkers.Add(newMarker);
	}

    /// <summary>
    /// World Z runs across the minimap reversed, and world X runs up it. With a 500 by 500 world
    /// and a 200 by 200 minimap, world (250, y, 125) lands 150 across and 100 up from the interface
    /// origin.
    /// </summary>
    public Vector2 WorldPosToMinimapPos(Vector3 worldPos)
    {
        return (Vector2)minimapInterfaceObject.transform.position +
            new Vector2(minimapInterfaceObject.ScaledSize.y * (1.0f - (worldPos.z / sizeOfTheWorld.z)),
                        minimapInterfaceObject.ScaledSize.x * (worldPos.x / sizeOfTheWorld.x));
    }

    /// <summary>
    /// Each cycle spans five frames: two idle frames, then neutrals, then enemies, then player 0's
    /// groups, then buildings together with the camera marker. This splits the per-list work across
    /// frames.
    /// </summary>
    IEnumerator UpdateMinimap()
    {
		while (true)
		{
			yield return null;
			yield return null;
			minimapNeutral.SetGroups(neutrals.Count, false);
			for (int i = 0; i < neutrals.Count; i++)
			{
				Transform t = neutrals[i];
				if (t == null || !t.gameObject.activeInHierarchy)
				{
                    // The group is shrunk before the removal so its count keeps matching the list,
                    // and i-- revisits the slot the next transform shifts into.
                    minimapNeutral.SetGroups(neutrals.Count - 1, false);
					neutrals.RemoveAt(i);
					i--;
				}
				else
				{
					// The first object in group i is the marker for list entry i.
					InterfaceObject obj = minimapNeutral.groups[i].interfaceObjects[0];
                    obj.FixedPosition = true;

                    Vector2 pos = WorldPosToMinimapPos(t.position);
                    obj.transform.position = new Vector3(pos.x, pos.y, obj.transform.position.z);

                    obj.ReDraw(false);
				}
			}
		
			yield return null;
			minimapEnemy.SetGroups(enemies.Count, false);
			for (int i = 0; i < enemies.Count; i++)
			{
				Transform t = enemies[i];
				if (t == null || !t.gameObject.activeInHierarchy)
				{
                    // Same pruning as for neutrals: group count and list length stay equal.
                    minimapEnemy.SetGroups(enemies.Count - 1, false);
					enemies.RemoveAt(i);
					i--;
				}
				else
				{
					InterfaceObject obj = minimapEnemy.groups[i].interfaceObjects[0];
                    obj.FixedPosition = true;

                    Vector2 pos = WorldPosToMinimapPos(t.position);
                    obj.transform.position = new Vector3(pos.x, pos.y, obj.transform.position.z);

					obj.ReDraw(false);
				}
			}

			yield return null;
			minimapUnitGroup.SetGroups(unitGroups.Count, false);
			for (int i = 0; i < unitGroups.Count; i++)
			{
				Transform t = unitGroups[i];
				if (t == null || !t.gameObject.activeInHierarchy)
				{
					// Same pruning as for neutrals.
					minimapUnitGroup.SetGroups(unitGroups.Count - 1, false);
					unitGroups.RemoveAt(i);
					i--;
				}
				else
				{
					InterfaceObject obj = minimapUnitGroup.groups[i].interfaceObjects[0];
                    obj.FixedPosition = true;

                    Vector2 pos = WorldPosToMinimapPos(t.position);
                    obj.transform.position = new Vector3(pos.x, pos.y, obj.transform.position.z);
                    
					obj.ReDraw(false);
				}
			}

            yield return null;
			minimapBuilding.SetGroups(buildings.Count, false);
			for (int i = 0; i < buildings.Count; i++)
			{
				Transform t = buildings[i];
				if (t == null || !t.gameObject.activeInHierarchy)
				{
					// Same pruning as for neutrals.
					minimapBuilding.SetGroups(buildings.Count - 1, false);
					buildings.RemoveAt(i);
					i--;
				}
				else
				{
					InterfaceObject obj = minimapBuilding.groups[i].interfaceObjects[0];
					obj.FixedPosition = true;

					Vector2 pos = WorldPosToMinimapPos(t.position);
					obj.transform.position = new Vector3(pos.x, pos.y, obj.transform.position.z);

					obj.ReDraw(false);
				}
			}

			minimapCamera.FixedPosition = true;
			{		
				// The camera marker sits at the main camera's own X/Z, not at the point it looks
				// at.
				Vector2 pos = WorldPosToMinimapPos(Controls.MainCamera.transform.position);
				minimapCamera.transform.position = new Vector3(pos.x, pos.y, minimapCamera.transform.position.z);
			}

			// Turns camera yaw into the marker angle in radians: yaw 0 gives pi/2, and yaw 90
			// gives 0.
			minimapCamera.angle = Mathf.Deg2Rad * (90.0f - Camera.main.transform.eulerAngles.y);

			minimapCamera.ReDraw(false);
		}
    }

	/// <summary>
	/// Inverts WorldPosToMinimapPos for the mouse. A first pass divides the mouse offset from the
	/// rectangle's origin by the rectangle size to get u, measured from the right edge, for world
	/// Z, and v for world X. A second pass repeats this with the origin's X scaled by the first
	/// pass's depth fraction, and its result is used.
	/// </summary>
	public void MinimapClick()
	{
        // Clicks are ignored while time is stopped.
        if (Time.timeScale == 0)
        {
            return;
        }

        if (minimapInterfaceObject == null)
        {
            Debug.LogError("There is no Minimap Interface set on Minimap!");
            return;
        }

        // Find world position where you clicked
        Vector2 positionOnMinimap = Input.mousePosition;
        minimapPosition = Controls.UICamera.WorldToScreenPoint(minimapInterfaceObject.transform.position + minimapInterfaceObject.ScaledSize);
        minimapOffset = Controls.UICamera.WorldToScreenPoint(minimapInterfaceObject.transform.position);
        positionOnMinimap -= minimapOffset;
        minimapStartingPosition = minimapPosition - minimapOffset;
        float u = 1.0f - positionOnMinimap.x / minimapStartingPosition.x;
        float v = positionOnMinimap.y / minimapStartingPosition.y;
        Vector3 worldPos = new Vector3(sizeOfTheWorld.x * v, 200.0f, sizeOfTheWorld.z * u);

        // Convert to actual minimap image position that it can be clicked correctly
        float s = worldPos.z / sizeOfTheWorld.z;

        // Example: the origin is at screen (100, 50), the size is 200 by 200, the world is 500 by
        // 500, and the mouse is at (150, 150). The first pass gives u 0.75, so s is 0.75. The
        // second subtracts (75, 50), leaving (75, 100), which gives u 0.625 and world (250, 200,
        // 312.5).
        positionOnMinimap = Input.mousePosition;
        minimapPosition = Controls.UICamera.WorldToScreenPoint(minimapInterfaceObject.transform.position + minimapInterfaceObject.ScaledSize);
        minimapOffset = Controls.UICamera.WorldToScreenPoint(minimapInterfaceObject.transform.position);

        positionOnMinimap -= new Vector2(minimapOffset.x * s, minimapOffset.y);
        minimapStartingPosition = minimapPosition - minimapOffset;

        u = 1.0f - positionOnMinimap.x / minimapStartingPosition.x;
        v = positionOnMinimap.y / minimapStartingPosition.y;
        worldPos = new Vector3(sizeOfTheWorld.x * v, 200.0f, sizeOfTheWorld.z * u);

        // A left button held or released moves the camera to the floor point below. The ray starts
        // at height 200, reaches 500 down, and only hits the layer named Floor.
        if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            RaycastHit hit;
            if (Physics.Raycast(new Ray(worldPos, Vector3.down), out hit, 500.0f, 1 << LayerMask.NameToLayer("Floor")))
            {
                Controls.MainCamera.GetComponent<CameraMovement>().MoveCameraToTarget(hit.point);
            }
        }
        else if (Input.GetMouseButtonUp(1))
        {

			// On right-button release, the ray starts 100 higher and hits any layer. Each selected
			// Unit's group is ordered to the hit point, and a Move marker appears only if some
			// order was given.
			RaycastHit hit;
			Ray ray = new Ray(worldPos + Vector3.up * 100.0f, Vector3.down);
			if (Physics.Raycast(ray, out hit))
			{

				bool setEvent = false;

				foreach (HiveObject selectedUnit in UnitSelection.selectedUnits)
				{
					if (selectedUnit is Unit)
					{
						(selectedUnit as Unit).Group.AddMoveTask(hit.point, true, false);
						setEvent = true;
					}
				}

				if (setEvent)
				{
					AddEventMarker(hit.point, MinimapEventMarkerType.Move);
				} 
			}
        }
	}
}

/*
 * Turns mouse and keyboard input into the player's selection of units, buildings and targetables,
 * and turns right-clicks (or left-clicks while attack-moving) into tasks for the selected unit
 * groups. Update returns early while the time scale is below 0.99. Otherwise it records mouse
 * releases, handles the idle-worker, attack-move and tab keys, then runs HandleClick,
 * HandleSelection and HandleGroups, and finally rebuilds selectedGroups. The static lists and
 * Instance are shared with other code: selectedUnits is the selection, GetSelectedGroups derives
 * the distinct groups and selectedGroup from it, and mainSelectionIndex picks the primary group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitSelection : MonoBehaviour
{
	public bool allowUserInteraction = true;
	public Transform hiveBuilding;
	public Transform clickIndicator;
	public Transform pileOfMinerals;
	public Transform pileOfFish;
	public Transform pileOfMeat;
	public Transform boneDeath;
	public Transform bloodSpatter;
	public Transform bloodPool;
	public Transform bonedustSpatter;
	public Transform barracksBuilding;
	public Transform flame;
	public Transform fireDying;
	public Transform doorDust;
	public Transform enemyClickIndicator;
	public Transform salvageUnit;
	public Transform neutralClickIndicator;
	public Transform healingEffect;
	public Transform gatherMineralsEffect;
	public Transform gatherMeatEffect;
	public Transform fishingEffect;
	public Transform levelUpEffect;
	public Transform ItemClickIndicator;
	public Transform hoverItem;
	public Transform hoverEnemy;
	public Transform hoverNeutral;
	public Transform hoverPlayer;
	public Transform hoverBuilding;
	public Transform hoverEnemyBuilding;
	public Transform workerdenBuilding;
	public Transform shadowSalvageUnit;
	public float dragWidth;
	public float dragHeight;
	/// <summary>
	/// Counts acknowledgement clips started this frame. HandleClick plays one only while this is
	/// zero, and LateUpdate resets it, so at most one clip starts per frame.
	/// </summary>
	[NonSerialized]
	public static int AcknowledgeSoundCount = 0;
	/// <summary>
	/// Set when the left button goes down: true if that press selected nothing and shift was not
	/// held. A later release without a drag then clears the selection.
	/// </summary>
	private bool allowUnitDeselect;
	/// <summary>
	/// Screen-space press point and current cursor point while the left button is held; a distance
	/// over 4 pixels between them counts as a drag.
	/// </summary>
	private Vector3 mouseLeftDownPos = Vector3.zero;
	private Vector3 mouseLeftUpPos = Vector3.zero;
	private bool mouseLeftDown;
	private bool shiftDown;
	private bool unitsWereSelected;
	private bool overGui;
	public bool ClickIndicatorInGame;
	/// <summary>
	/// Index into selectedGroups of the primary group, used for acknowledgement sounds and skill
	/// buttons; it is reset to 0 whenever it falls out of range.
	/// </summary>
	public static int mainSelectionIndex = 0;
	/// <summary>
	/// Per number key, whether it was already down last frame, so holding a key fires its
	/// control-group action only once.
	/// </summary>
	private bool[] pressing = new bool[10];
	/// <summary>
	/// Ten member lists, one per number key, indexed like Controls.num; Awake creates them before
	/// any HandleGroups call.
	/// </summary>
	public List<HiveObject>[] controlGroups = new List<HiveObject>[10];
	public static UnitGroup selectedGroup;
	public static bool isDragging = false;
	public static List<HiveObject> Units = new List<HiveObject>();
	public static List<HiveObject> Buildings = new List<HiveObject>();
	public static List<HiveObject> selectedUnits = new List<HiveObject>();
	public static List<HiveObject> Targetables = new List<HiveObject>();
	public static List<UnitGroup> selectedGroups = new List<UnitGroup>();
	public static UnitSelection Instance;
	/// <summary>
	/// fixedTime after which the next right-click order is accepted; each order pushes it
	/// rightMouseDelay (0.1 s) ahead.
	/// </summary>
	public float rightMouseDelayTime;
	private float rightMouseDelay = 0.1f;
	private GameObject circle;
	private Unit enemy;
	private Building enemyBuilding;
	/// <summary>
	/// Cleared when an order is issued and set again on any button release, so one held press
	/// issues one order.
	/// </summary>
	private bool MouseReleased = true;

	public Texture2D mainCursor;
	public Texture2D attackCursor;
	public Texture2D highlightCursor;

	[HideInInspector]
	private int queuedAudioClip = 0;

	public bool  attackMove;

	public int dnaPool;

	private void Awake()
	{
		Instance = this;
		for (int i = 0; i < 10; i++)
		{
			controlGroups[i] = new List<HiveObject>();
		}
	}

	/// <summary>
	/// Assigns new lists rather than clearing the old ones, so other code holding the previous list
	/// objects keeps their contents. Control groups and mainSelectionIndex are left as they are.
	/// </summary>
	public static void ResetLists()
	{
		Units = new List<HiveObject>();
		Buildings = new List<HiveObject>();
		selectedUnits = new List<HiveObject>();
		Targetables = new List<HiveObject>();
		selectedGroups = new List<UnitGroup>();
		selectedGroup = null;
	}

	private void Update()
	{
		// No input is handled, and no release is recorded, while the time scale is below 0.99.
		if (Time.timeScale < 0.99f) {
			return;
		}

		// Releases are recorded before the placement and interaction checks, so a release made
		// while input is blocked still re-arms HandleClick.
		if (Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(0))
		{
			MouseReleased = true;
		}

		if (BuildingPlacement.placementModeActive || !allowUserInteraction)
			return;

		if (Controls.findIdleKey) {
			FindIdleWorker ();
		}

		// Attack-move starts only if the first selected object belongs to player 0. It hides the
		// AoE circle and sets the attack cursor with its hotspot at 30,30.
		if (Controls.attackMoveKey && !attackMove && selectedUnits.Count > 0 && selectedUnits [0].Player == 0) {
			attackMove = true;
			AoeCircle.instance.circle.enabled = false;
			SetCursor (attackCursor, new Vector2 (30, 30));
		}

		GetSelectedGroups ();
		// The index may reach selectedGroups.Count here, and the check below then resets it.
		// Example with 2 groups: 0 becomes 1, then 1 becomes 2, which is reset to 0.
		if (Controls.tabKey && selectedGroups.Count > 0) {
			if (mainSelectionIndex < selectedGroups.Count) {
				mainSelectionIndex++;
			} else {
				mainSelectionIndex = 0;
			}
			HUDSkillButtons.SetCorrectButtons();
		}
		if(selectedGroups.Count < 1 || mainSelectionIndex >= selectedGroups.Count) {
			mainSelectionIndex = 0;
		}

		// Orders are issued only when the cursor is off the GUI, but selection and control groups
		// are updated either way.
		if (!overGui && !MouseRay.Instance.overGUI)
		{
			HandleClick();
		}
		HandleSelection();
		HandleGroups();
		// Runs again so that selectedGroup reflects selection changes made earlier in this frame.
		GetSelectedGroups ();
	}

	void LateUpdate(){
		AcknowledgeSoundCount = 0;
	}

	private void HandleClick()
	{
		// Fires for a right press once the delay has passed, the mouse has been released since the
		// last order and the AoE circle is hidden, or for a left press in attack-move mode.
		if ((Controls.mouseRightDown && rightMouseDelayTime < Time.fixedTime && MouseReleased && !AoeCircle.instance.circle.enabled) || (Controls.mouseLeftDown && attackMove && MouseReleased))
		{
			rightMouseDelayTime = Time.fixedTime + rightMouseDelay;
			MouseReleased = false;
			// Distinct groups of the selected player-0 units; buildings and targetables in the
			// selection fail the Unit cast and add nothing.
			List<UnitGroup> activeGroups = new List<UnitGroup>();
			foreach (HiveObject u in selectedUnits.ToList())
			{
				Unit unit = u as Unit;
				if (unit != null && unit.Group != null && !activeGroups.Contains(unit.Group) && unit.Player == 0)
				{
					activeGroups.Add(unit.Group);
				}
			}
			if (activeGroups.Count > 0)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				int unitLayer = LayerMask.NameToLayer("Unit");
				int buildingLayer = LayerMask.NameToLayer("Building");
				int floorLayer = LayerMask.NameToLayer("Floor");
				int targetableLayer = LayerMask.NameToLayer("Targetable");
				int layermask = (1 << floorLayer) | (1 << targetableLayer) | (1 << unitLayer) | (1 << buildingLayer);
				
				// All hits up to 300 units are sorted nearest first. The loop below acts on the
				// first hit that decides an order and then breaks; some hits continue on to the
				// one behind.
				List<RaycastHit> hits = new List<RaycastHit>(Physics.RaycastAll(ray, 300f, layermask));
				if (hits.Count > 0)
				{
					hits.Sort((x, y) => x.distance.CompareTo(y.distance));
					foreach(RaycastHit hit in hits)
					{
						GameObject hitObject = hit.transform.gameObject;
						// The acknowledgement sound comes from the first unit of the group at
						// mainSelectionIndex. Although this runs once per hit,
						// AcknowledgeSoundCount lets it start only once per frame.
						if (activeGroups[mainSelectionIndex].Units[0] != null){
							Unit unit = activeGroups[mainSelectionIndex].Units[0];
							var audioSource = unit.GetComponent<AudioSource>();
							if (audioSource != null && unit.unitAcknowledge.Count > 0) {
								// Clamps the index for a unit with fewer clips than the previous
								// one. Example with 3 clips: plays 0, 1, 2, then resets to 0 and
								// shuffles the list.
								if(queuedAudioClip >= unit.unitAcknowledge.Count) {
									queuedAudioClip = unit.unitAcknowledge.Count-1;
								}
								if(!audioSource.isPlaying && AcknowledgeSoundCount == 0)
								{
									AcknowledgeSoundCount ++;
									audioSource.volume = Options.instance.unitVolume / 2;
									audioSource.clip = unit.unitAcknowledge[queuedAudioClip];
									audioSource.Play ();
									if (queuedAudioClip < unit.unitAcknowledge.Count - 1){
										queuedAudioClip++;
									} else {
										queuedAudioClip = 0;
										ArrayTools.shuffle<AudioClip>(unit.unitAcknowledge);
									}
								}
							}
						}

						if (hitObject.layer == unitLayer)
						{
							enemy = hitObject.GetComponent<Unit>();
							// For an own, unselected unit, each group that can heal and has no
							// tasks gets a heal task. If no group qualifies, the loop moves on to
							// the next hit, for example the floor behind it, so the click becomes
							// a move.
							if (enemy.Player == 0 && !enemy.Selected) {
								bool assignTask = false;
								foreach (UnitGroup group in activeGroups) {
									if (group.CanDoTask (UnitTasks.Heal) && !group.HasTasks ()) {
										group.AddHealTask (hitObject.transform, false);
										assignTask = true;
									}
								}
								if (!assignTask) {
									continue;
								}
							} else {
								// The target circle of a living enemy is shown for 0.5 s.
								// setTargetCircleOff later hides whichever objects enemy and
								// enemyBuilding hold at that time.
								if (enemy.Life > 0 && enemy.Player != 0) {
									enemy.targetCircle.SetActive (true);
									Invoke ("setTargetCircleOff", 0.5f);
								}
								foreach (UnitGroup group in activeGroups) {
									// Attack tasks go only to groups of another player and only
									// against killable units. Clicking an own selected unit
									// therefore reaches this branch but assigns nothing, and still
									// ends the loop.
									if (enemy.Player != group.Player && enemy.killable) {
										group.AddAttackTask (hitObject.transform, false, false);
									}
								}
							}
							break;
						}
						else if (hitObject.layer == buildingLayer)
						{
							enemyBuilding = hitObject.GetComponent<Building>();

							// A building that is neither under construction nor finished ends the
							// loop with no order.
							if(!enemyBuilding.UnderConstruction && !enemyBuilding.FullyConstructed)
							{
								break;
							}

							// For an own building, each group moves to the WALKABLEIMPORTANT grid
							// cell nearest to it. Squared distance is enough for the comparison,
							// and Vector3.zero marks that no cell has been found yet.
							if ( enemyBuilding.Player == 0)
							{
								Vector3 nodeInteractPosition = Vector3.zero;
								float nodeInteractDistance = 0;
								Vector3 placePosition = Vector3.zero;
								foreach (UnitGroup group in activeGroups) {
									for( int i=0; i<enemyBuilding.buildingGrid.walkable.Count; i++){
										if(enemyBuilding.buildingGrid.walkable[i] == BuildingGridTypes.WALKABLEIMPORTANT){
											Vector3 walkablePosition = enemyBuilding.buildingGrid.GetWalkablePosition(i);
											float dist = Vector3.SqrMagnitude(group.transform.position - walkablePosition);
											if ( nodeInteractPosition == Vector3.zero || dist < nodeInteractDistance) {
												nodeInteractPosition = walkablePosition;
												nodeInteractDistance = Vector3.SqrMagnitude(group.transform.position - nodeInteractPosition);
											}
										}
									}
									// The chosen cell is snapped to its A* node's land position
									// and lowered by half the map generator's Size.y.
									int nodeInteractIndex = AStarMapGenerator.GetNodeByVector (nodeInteractPosition);
									placePosition = AStarMapGenerator.Nodes[nodeInteractIndex].landPosition;
									placePosition.y -= AStarMapGenerator.Instance.Size.y / 2;
									group.AddMoveTask (placePosition, false);
								}
								break;
							}

							if (enemyBuilding.Life > 0 && enemyBuilding.targetCircle != null) {
								enemyBuilding.targetCircle.SetActive (true);
								Invoke ("setTargetCircleOff", 0.5f);
							}
							foreach (UnitGroup group in activeGroups) {
								if (enemyBuilding.Player != group.Player) {
									group.AddAttackTask (hitObject.transform, false, true);
								}
							}
							break;
						}
						else if (hitObject.layer == floorLayer)
						{
							// set all active groups to move to one location
							foreach (UnitGroup group in activeGroups) {
								group.AddMoveTask (hit.point, true, attackMove);
								if (attackMove) {
									foreach (Unit u in group.Units) {
										u.attackMoveOn = true;
									}
								} else {
									foreach (Unit u in group.Units) {
										u.attackMoveOn = false;
									}
								}
							}
							break;
						}
						else
						{
							// Any other layer is acted on only if the object has a targetable
							// TargetDetails; otherwise the loop continues with the next hit.
							// Attack, RangedAttack and Build targets issue nothing but still end
							// the loop through the break after the switch.
							TargetDetails targetDetails = hitObject.GetComponent<TargetDetails>();
							if (targetDetails != null && targetDetails.Targetable)
							{
								switch (targetDetails.task)
								{
									case UnitTasks.Attack:
									case UnitTasks.RangedAttack:
									case UnitTasks.Build:
										break;

									case UnitTasks.Mine:
										// The MineWall is read from the hit object's parent, not
										// from the hit object itself.
										MineWall mineWall = hitObject.transform.parent.GetComponent<MineWall>();
										foreach (UnitGroup group in activeGroups)
										{
											group.AddMineTask(mineWall);
										}
										break;
									
									case UnitTasks.Fishing:
										Transform lakeT = hitObject.transform;
										foreach (UnitGroup group in activeGroups) {
											group.AddFishTask(lakeT, pileOfFish);
										}
										break;	
									
									case UnitTasks.GatherMeat:
										Transform meatT = hitObject.transform;
										foreach (UnitGroup group in activeGroups) {
											group.AddGatherMeatTask(meatT, pileOfMeat);
										}
										break;

									case UnitTasks.PickUpResources:
										Transform resourcesT = hitObject.transform;
										foreach (UnitGroup group in activeGroups) {
											group.AddResourcePickUpTask(resourcesT);
										}
										break;
		
									case UnitTasks.ObstacleClear:
										Transform obstacleT = hitObject.transform;
										foreach (UnitGroup group in activeGroups) {
											group.AddObstacleClearTask(obstacleT);
										}
										break;

									case UnitTasks.GatherMinerals:
										Transform mineralsT = hitObject.transform;
										foreach (UnitGroup group in activeGroups) {
											group.AddGatherMinerals(mineralsT, pileOfMinerals);
										}
										break;
									
									default:
										// set all active groups to move to one location
										foreach (UnitGroup group in activeGroups) {
											group.AddMoveTask (hit.point, true, attackMove);
											if(attackMove) {
												foreach(Unit u in group.Units) {
													u.attackMoveOn = true;
												}
											} else {
												foreach(Unit u in group.Units) {
													u.attackMoveOn = false;
												}
											}
										}
										break;
								}
								break;
							}
						}
					}
				}
			}
		}
		// Runs every frame whether or not an order was issued: any button release leaves
		// attack-move and restores the main cursor, and a right release also hides the AoE circle.
		if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
			attackMove = false;
			SetCursor(mainCursor, Vector2.zero);
		}
		if(Input.GetMouseButtonUp(1)) {
			AoeCircle.instance.circle.enabled = false;
		}
	}
	
	/// <summary>
	/// Sends the units of the given groups to clickPosition. Frozen units are dropped. A single
	/// unit moves straight there, and several units get a square-ish grid of slots centred on the
	/// click.
	/// </summary>
	private void HandleMovement(Vector3 clickPosition, ref List<UnitGroup> groups)
	{
		List<Unit> units = new List<Unit>();
		foreach (UnitGroup unitGroup in groups)
		{
			units.AddRange(unitGroup.Units);
		}
		RaycastHit hit;
		
		CreateClickIndicator(clickPosition);
		
		for (int i = 0; i < units.Count; ++i)
		{
			if (units[i].Frozen)
			{
				// Decrementing i after RemoveAt keeps the element that shifted into slot i from
				// being skipped.
				units.RemoveAt(i);
				--i;
			}
		}
		
		if (units.Count == 1)
		{
			Unit unit = units[0];
			CreateClickIndicator(clickPosition);
			if (unit.retreating)
			{
				unit.retreating = false;
				unit.Speed = unit.SpeedCopy;
			}
			
			if (!attackMove)
			{
				if (clickPosition != unit.movePos)
				{
					unit.AddTask(new MoveTask(unit, clickPosition), true);
					unit.attackMoveOn = false;
				}
			}
			else
			{
				if (clickPosition != unit.movePos)
				{
					unit.AddTask(new MoveTask(unit, clickPosition, true), true);
					unit.attackMoveOn = true;
					Debug.Log("attackmove");
				}
			}
		}
		else if (units.Count > 1)
		{
			Vector3 centerPoint = Vector3.zero;
			float distance = 2.0f;
			// The grid is laid out row by row with 2-unit spacing. Example for 5 units: floor(sqrt
			// 5) = 2 per row gives offsets (0,0), (2,0), (0,2), (2,2), (0,4). Their centre is
			// (0.8, 1.6) from the click, and subtracting that centre below shifts the grid so it
			// is centred on the click.
			int positionsPerLine = Mathf.FloorToInt(Mathf.Sqrt(units.Count));
			List<Vector3> positions = new List<Vector3>();
			
			for (int i = 0; i < units.Count; i++)
			{
				Vector3 currentPosition = clickPosition;
				currentPosition.x += (i % positionsPerLine) * distance;
				currentPosition.z += (i / positionsPerLine) * distance;
				positions.Add(currentPosition);
				centerPoint.x += positions[i].x;
				centerPoint.z += positions[i].z;
			}
			
			centerPoint /= (float)units.Count;
			centerPoint.y = clickPosition.y;
			
			// Units are ordered by their distance from the grid centre before the slots are
			// shifted, farthest first, so outlying units choose their slots first.
			List<Unit> SortedUnits = SortTheUnitList(centerPoint, units);
			
			Vector3 direction = centerPoint - clickPosition;
			for (int i = 0; i < positions.Count; i++)
			{
				positions[i] -= direction;
			}
			
			Vector3 raycastOffset = new Vector3(0.0f, 10.0f, 0.0f);
			foreach (Unit unit in SortedUnits)
			{
				// Each unit takes its nearest remaining slot, and the slot is removed afterwards
				// so no two units share one. The floor point is found by casting downward from 10
				// units above the slot, up to 25 units.
				int index = GetClosestPosition(unit.transform.position, positions);
				Vector3 offsetedPosition = positions[index] + raycastOffset;
				UnityEngine.Physics.Raycast(offsetedPosition, positions[index] - offsetedPosition, out hit, 25.0f, 1 << LayerMask.NameToLayer("Floor"));
				if (unit.retreating)
				{
					unit.retreating = false;
					unit.Speed = unit.SpeedCopy;
				}
				
				if (!attackMove)
				{
					if (clickPosition != unit.movePos)
					{
						unit.AddTask(new MoveTask(unit, hit.point, false), true);
						unit.attackMoveOn = false;
					}
				}
				else
				{
					if (clickPosition != unit.movePos)
					{
						unit.AddTask(new MoveTask(unit, hit.point, true), true);
						unit.attackMoveOn = true;
					}
				}
				positions.RemoveAt(index);
			}
		}
	}
	
	/// <summary>
	/// Linear scan by Euclidean distance. On ties the earliest slot wins, and an empty list returns
	/// 0.
	/// </summary>
	private int GetClosestPosition(Vector3 pos, List<Vector3> positions)
	{
		int index = 0;
		int closestIndex = 0;
		float distance  = Mathf.Infinity;
		
		foreach (Vector3 _pos in positions)
		{
			float dist = Vector3.Distance(pos, _pos);
			if (dist < distance)
			{
				closestIndex = index;
				distance = dist;
			}
			++index;
		}
		return closestIndex;
	}
	
	/// <summary>
	/// Returns the units ordered by horizontal (XZ) distance from position, farthest first.
	/// distances is kept parallel to remainingUnits by removing the same index from both.
	/// </summary>
	private List<Unit> SortTheUnitList(Vector3 position, List<Unit> Units)
	{
		List<Unit> Units_sorted = new List<Unit>();
		List<Unit> remainingUnits = new List<Unit>(Units);
		List<float> distances = new List<float>();
		
		foreach (Unit unit in Units)
		{
			float x = unit.transform.position.x - position.x;
			float z = unit.transform.position.z - position.z;
			distances.Add(Mathf.Sqrt((x * x) + (z * z)));
		}
		// j is decremented and then incremented, so it stays 0 and the loop runs until
		// remainingUnits is empty. Because the comparison is >=, equal distances pick the last of
		// them.
		for (int j = 0; j < remainingUnits.Count; j--, j++)
		{
			float largestFound = Mathf.NegativeInfinity;
			int index = 0;
			for (int k = 0; k < remainingUnits.Count; k++)
			{
				if (distances[k] >= largestFound)
				{
					largestFound = distances[k];
					index = k;
				}
			}
			Units_sorted.Add(remainingUnits[index]);
			remainingUnits.RemoveAt(index);
			distances.RemoveAt(index);
		}
		return Units_sorted;
	}
	
	private void HandleSelection()
	{
		// A press starts selection only above the bottom 17.5% of the screen and only when no
		// inventory drag, attack-move or AoE circle is active.
		if (Input.GetMouseButton(0) && !mouseLeftDown && !attackMove && !InventoryGUI.instance.dragging && !AoeCircle.instance.circle.enabled && !MouseRay.Instance.overGUI)
		{
			if( Input.mousePosition.y > (Screen.height*0.175f) ){
				mouseLeftDown = true;
				mouseLeftDownPos = mouseLeftUpPos = Input.mousePosition;
				// allowUnitDeselect is assigned after SelectHiveObject returns, so inside that
				// call it still holds the value from the previous press.
				allowUnitDeselect = !SelectHiveObject(mouseLeftDownPos) && !Controls.shiftkey;
			}
		}
		else if (!Input.GetMouseButton(0) && mouseLeftDown && !attackMove && !AoeCircle.instance.circle.enabled)
		{
			mouseLeftDown = false;
			// isDragging still holds last frame's value here. Further down, mouseLeftDown is now
			// false, so it is reset in the same frame.
			if (isDragging)
			{
				// Ctrl or shift adds the box contents to the current selection; otherwise the
				// selection is replaced. If the box selects nothing, the object under the release
				// point is tried instead.
				if (!Controls.controlkey && !Controls.shiftkey)
				{
					DeselectAllUnits();
				}
				SelectUnitsInDragRange();
				isDragging = false;
				dragWidth = dragHeight = 0;
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(mouseLeftUpPos);
				int layermask = (1 << LayerMask.NameToLayer("Unit")) | (1 << LayerMask.NameToLayer("Building")) | (1 << LayerMask.NameToLayer("Targetable"));
				if (selectedUnits.Count == 0 && !MouseRay.Instance.MouseRayHitsGUI() && Physics.Raycast(ray, out hit, 300, layermask))
				{
					HiveObject hiveObject = hit.transform.gameObject.GetComponent<HiveObject>();
					if (hiveObject != null && !hiveObject.Selected && hiveObject.Selectable && !selectedUnits.Contains(hiveObject) && !hiveObject.fogOfWardisabled)
					{
						selectedUnits.Add(hiveObject);
						hiveObject.Select();
					}
				}
			}
			else if (allowUnitDeselect && selectedUnits.Count > 0)
			{
				DeselectAllUnits();
			}
		}
		
		if (Controls.mouseLeftDoubleClick && !MouseRay.Instance.overGUI)
		{
			DoubleClickSelection();
		}
		
		if (mouseLeftDown)
		{
			mouseLeftUpPos = Input.mousePosition;
		}
		
		// Past a 4-pixel threshold the press becomes a drag, unless an inventory item is being
		// dragged.
		if (mouseLeftDown && Vector3.Distance(mouseLeftDownPos, mouseLeftUpPos) > 4.0f && !InventoryGUI.instance.dragging)
		{
			isDragging = true;
		}
		else
		{
			isDragging = false;
		}
		
		if (isDragging)
		{
			dragWidth = mouseLeftUpPos.x - mouseLeftDownPos.x;
			if( mouseLeftUpPos.y > ( Screen.height*0.175f ) ){
				// Heights are in GUI coordinates, where y runs downward, and the box cannot extend
				// into the bottom 17.5% strip. Example, screen height 1000, press at y 600, cursor
				// at y 100: the cutoff is 175 and dragHeight = (1000 - 175) - (1000 - 600) = 425.
				dragHeight = (Screen.height - mouseLeftUpPos.y) - (Screen.height - mouseLeftDownPos.y);
			}else{
				float altHeight = Screen.height * 0.175f;
				dragHeight = (Screen.height - altHeight) - (Screen.height - mouseLeftDownPos.y);
			}            
		}
	}
	
	/// <summary>
	/// Called by name through Invoke, 0.5 s after a target circle is shown.
	/// </summary>
	private void setTargetCircleOff()
	{
		if (enemy != null && enemy.targetCircle != null) {
			enemy.targetCircle.SetActive (false);	
		}
		if (enemyBuilding != null && enemyBuilding.targetCircle != null) {
			enemyBuilding.targetCircle.SetActive (false);	
		}
	}
	
	/// <summary>
	/// Sets each member's partOfControlGroup flag for that slot, or clears it when add is false.
	/// </summary>
	private void UpdateControlGroups(int controlGroup, bool add = true)
	{
		for (int i = 0; i < controlGroups[controlGroup].Count; i++)
		{
			controlGroups[controlGroup][i].partOfControlGroup[controlGroup] = add;
		}
	}
	
	/// <summary>
	/// Ctrl plus a number saves the selection into that slot, first clearing the flags of the old
	/// members. Shift plus a number adds any members not already there. The number alone recalls
	/// the slot, reselecting its members and dropping any that are not selectable from
	/// selectedUnits.
	/// </summary>
	private void HandleGroups()
	{
		for (int i = 0; i < 10; i++)
		{
			if (Controls.num[i] && !pressing[i])
			{
				pressing[i] = true;
				if (Controls.controlkey)
				{
					Debug.Log("Saved control group " + i);
					UpdateControlGroups(i, false);
					controlGroups[i] = new List<HiveObject>(selectedUnits);
					UpdateControlGroups(i);
				}
				else if (Controls.shiftkey)
				{
					Debug.Log("Added units to control group " + i);
					foreach (HiveObject unit in selectedUnits)
					{
						if (!controlGroups[i].Contains(unit))
						{
							controlGroups[i].Add(unit);
						}
					}
					UpdateControlGroups(i);
				}
				else if (controlGroups[i].Count > 0)
				{
					CheckControlGroup(controlGroups[i]);
					foreach (HiveObject unit in selectedUnits.ToList())
					{
						if (unit.Selectable)
						{
							unit.Select();
						}
						else
						{
							selectedUnits.Remove(unit);
						}
					}
				}
				else
				{
					Debug.Log("Group " + i + " is empty");
				}
			}
			else if (!Controls.num[i] && pressing[i])
			{
				pressing[i] = false;
			}
		}
	}
	
	private void addUnitstoGroup()
	{
	}
	
	/// <summary>
	/// Clears the selection, then makes selectedUnits a new list of the group's non-null,
	/// selectable members. Destroyed objects fail Unity's == null check and are skipped. The stored
	/// control-group list itself is not pruned.
	/// </summary>
	private void CheckControlGroup(List<HiveObject> group)
	{
		DeselectAllUnits();
		List<HiveObject> cleanGroup = new List<HiveObject>();
		foreach (HiveObject unit in group)
		{
			if (unit == null)
			{
				continue;
			}
			if ((unit.GetComponent<Unit>() != null && unit.GetComponent<Unit>().Selectable) || unit.Selectable)
			{
				cleanGroup.Add(unit);
			}
		}
		selectedUnits = new List<HiveObject>(cleanGroup);
		// A double tap on the group key also moves the camera to the first remaining member,
		// unless a cutscene is playing.
		if (!GameData.CutSceneIsPlaying() && Controls.doubleTapped && cleanGroup.Count > 0)
		{
			CameraMovement.Instance.MoveCameraToTarget(cleanGroup[0].transform);
		}
	}
	
	private void OnGUI()
	{
		if (isDragging && !GameData.CutSceneIsPlaying())
		{
			// The press point is flipped into GUI coordinates, and negative width or height draw
			// the box toward the upper left.
			ExtensionMethods.DrawBox(new Rect(mouseLeftDownPos.x, Screen.height - mouseLeftDownPos.y, dragWidth, dragHeight), Color.gray);
		}
	}
	
	public void CreateClickIndicator(Vector3 pos)
	{
		UnityEngine.Object.Instantiate<Transform>(this.clickIndicator, pos + new Vector3(0.0f, 0.5f, 0.0f), Quaternion.identity);
	}
	
	/// <summary>
	/// Resets mainSelectionIndex as well, since the old group index no longer refers to anything.
	/// </summary>
	public void DeselectAllUnits()
	{
		foreach (HiveObject unit in selectedUnits)
		{
			unit.Deselect();
		}
		selectedUnits.Clear();
		mainSelectionIndex = 0;
	}
	
	/// <summary>
	/// Returns true only when the object under the cursor becomes newly selected. The existing
	/// selection is kept only when shift adds a player-0 object to a player-0 selection. Clicking
	/// an object that is already selected removes it and returns false.
	/// </summary>
	private bool SelectHiveObject(Vector3 unitPosition)
	{
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(unitPosition);
		int layermask = (1 << LayerMask.NameToLayer("Unit")) | (1 << LayerMask.NameToLayer("Building")) | (1 << LayerMask.NameToLayer("Targetable"));
		if (!MouseRay.Instance.MouseRayHitsGUI() && Physics.Raycast(ray, out hit, 300, layermask))
		{
			HiveObject hiveObject = hit.transform.gameObject.GetComponent<HiveObject>();
			if (selectedUnits.Count > 0)
			{
				if (!Controls.shiftkey || (hiveObject != null && hiveObject.Player != 0) || selectedUnits[0].Player != 0)
				{
					foreach (HiveObject hiveObject_ in selectedUnits)
					{
						hiveObject_.Deselect();
					}
					selectedUnits.Clear();
				}
			}

			// Unity's bool conversion treats a missing or destroyed component as false.
			if(!hiveObject){
				return false;
			}
			// turtles are selected as the target targetable object type.
			if (hiveObject is Unit && (hiveObject as Unit).UnitType == UnitTypes.Turtle && (hiveObject as Unit).Life <= 0){
				hiveObject = hiveObject.GetComponent<Targetable>();
			}

			if (!hiveObject.Selected && hiveObject.Selectable && !selectedUnits.Contains(hiveObject) && !hiveObject.fogOfWardisabled)
			{
				selectedUnits.Add(hiveObject);
				hiveObject.Select();
			}
			else
			{
				hiveObject.Deselect();
				selectedUnits.Remove(hiveObject);
				return false;
			}

			return true;
		}

		// A miss clears the selection only when shift is not held and the previous press allowed
		// deselection.
		if (!Controls.shiftkey && allowUnitDeselect)
			DeselectAllUnits();
		return false;
	}

	/// <summary>
	/// Selects what lies inside the drag box, in priority order: player-0 units first, then
	/// buildings of any player only if no unit was selected, then targetables only if nothing else
	/// was.
	/// </summary>
	private void SelectUnitsInDragRange()
	{
		mainSelectionIndex = 0;
		Rect selectRect;
		// Normalises the box to positive width and height. Example, screen height 1000, press at
		// (400, 600), dragWidth -100, dragHeight -100: the box is x 300, y 300, width 100, height
		// 100.
		if (dragWidth < 0 && dragHeight < 0)
		{
			selectRect = new Rect(mouseLeftDownPos.x - Mathf.Abs(dragWidth), (Screen.height - mouseLeftDownPos.y) - Mathf.Abs(dragHeight), Mathf.Abs(dragWidth), Mathf.Abs(dragHeight));
		}
		else if (dragWidth < 0 && dragHeight >= 0)
		{
			selectRect = new Rect(mouseLeftDownPos.x - Mathf.Abs(dragWidth), (Screen.height - mouseLeftDownPos.y), Mathf.Abs(dragWidth), dragHeight);
		}
		else if (dragHeight < 0 && dragWidth >= 0)
		{
			selectRect = new Rect(mouseLeftDownPos.x, (Screen.height - mouseLeftDownPos.y) - Mathf.Abs(dragHeight), dragWidth, Mathf.Abs(dragHeight));
		}
		else
		{
			selectRect = new Rect(mouseLeftDownPos.x, (Screen.height - mouseLeftDownPos.y), dragWidth, dragHeight);
		}
		
		if (Units != null)
		{
			foreach (HiveObject unit in Units)
			{
				if (unit == null)
				{
					continue;
				}
				Vector3 screenPos = Camera.main.WorldToScreenPoint(unit.transform.position);
				// World positions are projected and flipped into the same top-down coordinates as
				// selectRect.
				Vector2 screenPosVector2 = new Vector2(screenPos.x, Screen.height - screenPos.y);
				if (selectRect.Contains(screenPosVector2) && !unit.Selected && unit.Player == 0 && unit.Selectable && !unit.fogOfWardisabled)
				{
					unit.Select();
					if (!selectedUnits.Contains(unit))
					{
						selectedUnits.Add(unit);
					}
				}
			}
		}

		if (Buildings == null)
		{
			return;
		}

		if (selectedUnits.Count == 0)
		{
			foreach (HiveObject building in Buildings)
			{
				Vector3 screenPos = Camera.main.WorldToScreenPoint(building.transform.position);
				Vector2 screenPosVector2 = new Vector2(screenPos.x, Screen.height - screenPos.y);
				if (selectRect.Contains(screenPosVector2) && !building.Selected && !building.fogOfWardisabled)
				{
					building.Select();
					if (!selectedUnits.Contains(building))
					{
						selectedUnits.Add(building);
					}
				}
			}
		}
		
		if (Targetables != null && selectedUnits.Count == 0)
		{
			foreach (HiveObject targetable in Targetables)
			{
				if ((Targetables != null) && (targetable != null))
				{
					Vector3 screenPos = Camera.main.WorldToScreenPoint(targetable.transform.position);
					Vector2 screenPosVector2 = new Vector2(screenPos.x, Screen.height - screenPos.y);
					if (selectRect.Contains(screenPosVector2) && !targetable.Selected)
					{
						targetable.Select();
						if (!selectedUnits.Contains(targetable))
						{
							selectedUnits.Add(targetable);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds every selectable player-0 unit of the clicked unit's type within 70 world units of it,
	/// using the press point. Distinct then removes units that were already selected.
	/// </summary>
	private void DoubleClickSelection()
	{
		Ray ray = Camera.main.ScreenPointToRay(mouseLeftDownPos);
		RaycastHit hit;
		if (Units != null && Physics.Raycast(ray, out hit, 300, 1 << LayerMask.NameToLayer("Unit")))
		{
			Unit clickedUnit = hit.transform.gameObject.GetComponent<Unit>();
			foreach(Unit unit in GameData.players[0].GetUnits())
			{
				if (unit.UnitType == clickedUnit.UnitType && (Vector3.Distance(unit.Position, clickedUnit.Position) < 70) && unit.Selectable)
				{
					unit.Select();
					selectedUnits.Add(unit);
				}
			}
			selectedUnits = selectedUnits.Distinct().ToList();
		}
	}

	/// <summary>
	/// Picks the idle, unselected player-0 worker nearest the camera by squared distance; the dist
	/// &gt; 0 test skips a unit exactly at the camera position.
	/// </summary>
	private void FindIdleWorker()
	{	
		Unit idleWorker = null;
		float minDist = Mathf.Infinity;
		foreach(Unit unit in Units)
		{ 
			if(unit.UnitType == UnitTypes.Worker && !unit.HasTasks() && !unit.Selected && unit.Player == 0)
			{
				float dist = (unit.Position - Camera.main.transform.position).sqrMagnitude;
				if(dist < minDist && dist > 0)
				{
					minDist = dist;
					idleWorker = unit;
				}
			}
		}

		if(idleWorker == null){
			Debug.Log("All workers working");
		}

		// When a worker is found and no cutscene is playing, the selection is replaced with just
		// that worker and the camera moves to it.
		if (!GameData.CutSceneIsPlaying() && idleWorker != null) {
			DeselectAllUnits();
			CameraMovement.Instance.MoveCameraToTarget (idleWorker.transform);
			idleWorker.Select ();
			if (!selectedUnits.Contains (idleWorker)) {
				selectedUnits.Add (idleWorker);
			}
		}
	}

	public void SetCursor(Texture2D cursor, Vector2 hotspot){
		Cursor.SetCursor(cursor, hotspot, CursorMode.Auto);
	}

	/// <summary>
	/// Rebuilds selectedGroups from the current selection each call, one entry per distinct group.
	/// mainSelectionIndex is clamped to 0 when out of range, and selectedGroup is null when nothing
	/// is selected.
	/// </summary>
	public void GetSelectedGroups() {
		selectedGroups = new List<UnitGroup> ();
		foreach (HiveObject u in selectedUnits.ToList()) {
			Unit unit = u as Unit;
			if (unit != null && unit.Group != null) {
				selectedGroups.Add (unit.Group);
			}
		}
		selectedGroups = selectedGroups.Distinct ().ToList ();
		if (mainSelectionIndex >= selectedGroups.Count) {
			mainSelectionIndex = 0;
		}
		selectedGroup = (selectedGroups.Count > 0 && selectedGroups[mainSelectionIndex] != null) ? selectedGroups[mainSelectionIndex] : null;
	}
}

/*
 * Drives the in-game HUD from the current selection each frame. Update compares the selection with
 * last frame's snapshot and the main selection index to set SelectionChanged, then shows one
 * middle panel (single unit, multi-unit grid, targetable, building or none) and fills it from
 * UnitSelection, GameData and the selected objects. The portrait and skill buttons refresh through
 * the changePortrait flag one frame after a selection change, and equipment icons refresh whenever
 * updateItemIcons is set. LateUpdate then copies the alpha of a background InterfaceObject onto
 * every collected HUD image and text and derives HudEnabled from it, which gates the next Update.
 * Public methods let UI buttons cancel queue entries, unequip slots, toggle the inventory and hide
 * skill buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later HUDManager destroys its own game object in
    /// Awake.
    /// </summary>
    public static HUDManager Instance;

	#region Variables

	[HideInInspector]
	public AdvisorAudio Advisor;

	// hud ui as described in the editor
	[HeaderAttribute("Grids")]
	public GameObject UnitGrid;
	/// <summary>
	/// Icons in the multi-selection grid, rebuilt by UpdateMultiInfo on selection changes with at
	/// most 26 entries, one per selected group in selection order.
	/// </summary>
	UnitImageReferences[] unitGridImages;
	public GameObject UnitImagePrefab;
	public GameObject ButtonGrid;

	/// <summary>
	/// Fixed set of queue slots for a building's production queue; slot i shows queue entry i, and
	/// entries beyond the slot count are summarised in QueueExtraText.
	/// </summary>
	public ImageAndTooltip[] queueImages;

	[HeaderAttribute("Middle info objects")]
	public GameObject SingleInfo;
	public GameObject MultiInfo;
	public GameObject BuildingInfo;
    public GameObject TargetableInfo;

    [HeaderAttribute("Images")]
    public Image UnitPortrait;
    public List<Image> SingleUnitIcons;
    public Image MapImage;

    [HeaderAttribute("Buttons")]
    public Button InventoryButton;
    public GameObject GodSpecialButton;
    [HideInInspector]
    public List<Button> ButtonGridButtons;
    [HideInInspector]
    public List<ToolTipMessage> ButtonGridButtonsTooltips;
    [HideInInspector]
    public List<Image> ButtonGridButtonsIcons;

    [HeaderAttribute("Bars")]
    public MultiLifebarLerp HealthFill;
    public MultiLifebarLerp ExpFill;
    public ToolTipMessage ExpTooltip;
    public MultiLifebarLerp BuildingHealthFill;
    public MultiLifebarLerp TargetableBarFill;
    public GameObject TargetableBarContainer;
    public UnityEngine.UI.Image BuildProgressFill;

    [HeaderAttribute("Selection Texts")]
    public TextMeshProUGUI UnitLifeText;
    public TextMeshProUGUI UnitExpText;
    public TextMeshProUGUI UnitNameText;
    public TextMeshProUGUI UnitLevelText;
    public TextMeshProUGUI UnitAttackText;
    public TextMeshProUGUI UnitDefenseText;
    public TextMeshProUGUI TargetableHintText;
    public TextMeshProUGUI TargetableBarText;
    public TextMeshProUGUI TargetableNameText;

    [HeaderAttribute("Resources")]
    public TextMeshProUGUI FoodText;
    public TextMeshProUGUI MineralsText;
    public TextMeshProUGUI PopulationText;
    public TextMeshProUGUI DnaText;

    //Single Unit Equipment
    [HeaderAttribute("Single unit item images")]
    public GameObject ItemImageContainer;
	public Image WeaponImage;
	public Image HeadgearImage;
	public Image ArmourImage;
	public Image ShieldImage;
	public Image Trinket1Image;
	public Image Trinket2Image;

    [HeaderAttribute("Building HUD references")]
    public TextMeshProUGUI InProgressUnitNameText;
    public TextMeshProUGUI BuildingName;
    public TextMeshProUGUI BuildingHealthText;
    public TextMeshProUGUI QueueExtraText;
    public GameObject BuildQueueContainer;
    public GameObject TurretInfoContainer;
    public TextMeshProUGUI TurretAttackText;

    [HeaderAttribute("Buildings")]
    public Transform HiveBuildingPrefab;
	public Transform BarracksBuildingPrefab;
	public Transform WorkerdenBuildingPrefab;
    public Transform TurretBuildingPrefab;
    public Transform[] BurrowBuildingPrefab;
	public Transform SpringBuildingPrefab;

    public Transform NestlingMoundPrefab;
    public Transform ConchBuildingPrefab;

    [HeaderAttribute("UnitGroups")]
    public Transform WorkerGroupPrefab;
	public Transform LegionaireGroupPrefab;
	public Transform HunterGroupPrefab;
	public Transform MedicGroupPrefab;
	public Transform QueenGroupPrefab;
    public Transform RhinoGroupPrefab;
    public Transform WaspGroupPrefab;
    public Transform AvatarGroupPrefab;

    public Transform BehemothGroupPrefab;

	[HeaderAttribute("Atlases")]
	public InterfaceRenderer itemAtlas;
	public InterfaceRenderer portraitAtlas;

    [HeaderAttribute("Player Unit Icons")]
    public UnitImageAndGlow WorkerIcon;
	public UnitImageAndGlow HunterIcon;
    public UnitImageAndGlow MedicIcon;
    public UnitImageAndGlow LegionnaireIcon;
    public UnitImageAndGlow QueenIcon;
    public UnitImageAndGlow RhinoIcon;
    public UnitImageAndGlow WaspIcon;
    public UnitImageAndGlow AvatarIcon;
    public UnitImageAndGlow BehemothIcon;

    [Serializable]
    public struct UnitImageAndGlow
    {
        public Sprite normal;
        public Sprite glow;

    }

    [Serializable]
    public struct ImageAndTooltip
    {
        public Image image;
        public ToolTipMessage tooltip;
    }

    [HeaderAttribute("Upgrade icons")]
    public Sprite AttackIcon;
    public Sprite DefenseIcon;
    public Sprite WaspGetIcon;
    public Sprite MedicGetIcon;
    public Sprite DiveGetIcon;
    public Sprite RhinoGetIcon;
    public Sprite RessGetIcon;

    /// <summary>
    /// Active Image and TextMeshProUGUI components under this HUD, gathered by UpdateGraphicsLists,
    /// whose alpha LateUpdate syncs to the background each frame.
    /// </summary>
    List<Image> allHudImages = new List<Image>();
    List<TextMeshProUGUI> allTexts = new List<TextMeshProUGUI>();

    // state properties
    [HideInInspector]
    public bool SelectionChanged;

    // private properties
    bool updateItemIcons = false;
    /// <summary>
    /// Set at the end of Update when a selection change left units selected, so the portrait and
    /// skill buttons are rebuilt on the following frame rather than the frame of the change.
    /// </summary>
    bool changePortrait = false;
    bool buildingSelected = false;
    /// <summary>
    /// Written only in LateUpdate from the background alpha; it starts false, so the first Update
    /// returns early until LateUpdate has run once.
    /// </summary>
    [HideInInspector]
    public bool HudEnabled;
    /// <summary>
    /// Remembers that the enable transition has been handled, so the portrait and skill buttons are
    /// rebuilt once per switch to enabled, not every frame.
    /// </summary>
    bool hudJustEnabled;


    /// <summary>
    /// Its colour alpha is the single source of the HUD fade, read in LateUpdate.
    /// </summary>
    InterfaceObject oldGuiBackground;

    /// <summary>
    /// Found under the main camera in Start; it stays null when no child has the expected name, and
    /// building selection sounds are then skipped.
    /// </summary>
    AudioSource buildingAudioSource;

    [Header("Player Unit Icon Colors")]
    public Color DefaultIconColor = Color.green;
    public Color LowHealthColor = Color.red;
    [Header("TargetableBar Colors")]
    public Color FoodBarColor = Color.red;
    public Color FoodBarBackColor = Color.red;
    public Color MineralBarColor = Color.blue;
    public Color MineralBarBackColor = Color.blue;

    /// <summary>
    /// Snapshot of UnitSelection.selectedUnits from the end of the previous Update, compared
    /// element by element in CheckListEquality.
    /// </summary>
    List<HiveObject> previousSelectionList = new List<HiveObject>();
    /// <summary>
    /// Starts at -1 so the main selection index always differs from it on the first frame with
    /// selected groups.
    /// </summary>
    int lastFrameMainSelectionIndex = -1;

    /// <summary>
    /// The last portrait sprite built from the atlas; kept so its sprite and texture can be
    /// destroyed when the next portrait replaces it.
    /// </summary>
    Sprite portraitSprite;

    #endregion
    #region methods
    void Awake()
	{
        // make sure HudManager can be found
        if (Instance == null)
           Instance = this;
        else
            Destroy(gameObject);
        // hide the unit portrait in the bottom middle in the centre (since due to bug the image will otherwise be 
        // visiable at the start of the game for a blink)
        UnitPortrait.enabled = false;
        // The button lists are built here, in Awake, so they exist before any Start or Update of
        // other objects asks for the skill buttons.
        CreateSkillButtonList();
        // Skill buttons start disabled until a selection causes HUDSkillButtons.SetCorrectButtons
        // to run.
        HUDSkillButtons.DisableAllButtons();
    }

	void Start()
	{
		// The background found here supplies the alpha that LateUpdate copies onto the HUD.
		oldGuiBackground = GameObject.Find ("_Tech/GUI/Background").GetComponent<InterfaceObject> ();
        // First pass at collecting HUD graphics; LateUpdate repeats it whenever the selection
        // changes.
        UpdateGraphicsLists();
        Advisor = GameObject.Find ("Advisor").GetComponent<AdvisorAudio> ();

		// Scans every child of the main camera, so if several are named BuildingSelectedSounds the
		// last one found is used.
		for (int i = 0; i < Camera.main.transform.childCount; i++) 
		{
            if (Camera.main.transform.GetChild (i).name == "BuildingSelectedSounds") 
			{
				buildingAudioSource = Camera.main.transform.GetChild (i).GetComponent<AudioSource> ();
			}
		}

		// hide all the queue images since they are copies and should not be visible initially
		foreach (ImageAndTooltip image in queueImages)
        {
			image.image.gameObject.SetActive(false);
		}
    }
	#endregion

	#region HUD Updates
	void Update()
	{
        // HudEnabled is computed in LateUpdate, so a hidden HUD skips every panel and selection
        // update until the background alpha rises again.
        if (!HudEnabled)
            return;
        // update the ui
        UpdateResourceInfo();
        // The special button is optional; a scene without it just skips the toggle.
        if(GodSpecialButton != null)
            GodSpecialButton.SetActive(UnitSkillsGUI.instance.specialAvail);

        // check selection
        SelectionChanged = !CheckListEquality();
		// With the same objects selected, switching the main group (for example tabbing through
		// groups) still counts as a change; this only applies while groups are selected.
		if(!SelectionChanged && UnitSelection.selectedGroups.Count > 0)
		{
			SelectionChanged = !(lastFrameMainSelectionIndex == UnitSelection.mainSelectionIndex);
		}
		lastFrameMainSelectionIndex = UnitSelection.mainSelectionIndex;
		// Both lookups run every frame; the branches below prefer units, then a targetable, then a
		// building.
		Building selectedBuilding = GetBuilding();
        Targetable selectedTargetable = GetSelectedTargetable();
        // Exactly one group selected shows the single-unit panel; two or more show the grid;
        // otherwise the targetable or building panel is shown, and with nothing selected every
        // panel is hidden.
        if (UnitSelection.selectedGroups.Count == 1)
        {
            EnableHudObject("SingleInfo");
            UpdateSingleInfo();
            UpdateSingleUnitIcons();
			// A new single selection requests an equipment icon refresh, done further down in this
			// Update.
			if(SelectionChanged)
				updateItemIcons = true;

			// The build key toggles the build menu for a worker group: it opens the menu when
			// closed and cancels building when open.
			if (UnitSelection.selectedGroups [0].UnitGroupType == UnitGroupTypes.Worker && Input.GetKeyDown((KeyCode)Options.instance.buildKey) && !SkillButtons.Instance.buildMenuOpen)
			{
				SkillButtons.Build();
			} 
			else if(UnitSelection.selectedGroups [0].UnitGroupType == UnitGroupTypes.Worker && Input.GetKeyDown((KeyCode)Options.instance.buildKey) && SkillButtons.Instance.buildMenuOpen)
			{
				SkillButtons.CancelBuild();
			}
        }
        else if (UnitSelection.selectedGroups.Count > 1)
        {
            EnableHudObject("MultiInfo");
            UpdateMultiInfo();
			
			// With several groups, the build key acts on the main selected group rather than the
			// first.
			if (UnitSelection.selectedGroups [UnitSelection.mainSelectionIndex].UnitGroupType == UnitGroupTypes.Worker && Input.GetKeyDown((KeyCode)Options.instance.buildKey) && !SkillButtons.Instance.buildMenuOpen)
			{
				SkillButtons.Build();
			} 
			else if(UnitSelection.selectedGroups [UnitSelection.mainSelectionIndex].UnitGroupType == UnitGroupTypes.Worker && Input.GetKeyDown((KeyCode)Options.instance.buildKey) && SkillButtons.Instance.buildMenuOpen)
			{
				SkillButtons.CancelBuild();
			}
        }
        else if (selectedTargetable != null)
        {
            EnableHudObject("TargetableInfo");
            UpdateTargetableInfo(selectedTargetable);
        }
        else if(selectedBuilding != null)
        {
            EnableHudObject("BuildingInfo");
            UpdateBuildingInfo();
        }
        else
        {
            EnableHudObject("None");
        }

		// Example: frame N changes the selection, changePortrait is still false, so the portrait
		// is hidden and buttons disabled; the end of frame N sets changePortrait, and in frame N+1
		// the portrait and buttons are rebuilt for the new selection.
		if (changePortrait)
        {
            // With nothing selected at all, only the portrait is hidden, but the skill buttons are
            // still recomputed below.
            if (UnitSelection.selectedGroups.Count <= 0 && selectedBuilding == null && selectedTargetable == null)
            {
                UnitPortrait.enabled = false;
            }
            else
            {
                UpdatePortrait();

                // The building's selection sound plays once, on the frame its portrait is shown.
                if(selectedBuilding != null)
                {
                    if(selectedBuilding.selectedAudioClip != null && buildingAudioSource != null)
                       buildingAudioSource.PlayOneShot(selectedBuilding.selectedAudioClip);
                }
            }

            HUDSkillButtons.SetCorrectButtons();
        }
        else if(SelectionChanged)
        {
            UnitPortrait.enabled = false;
            HUDSkillButtons.DisableAllButtons();
        }
		// Requires selected units as well as a change, so the rebuild is armed only when the
		// change left something in selectedUnits.
		changePortrait = ((UnitSelection.selectedUnits.Count > 0) && SelectionChanged);

		// The flag is cleared inside UpdateEquipmentUI only for player-owned selections, so for
		// other selections the refresh is retried every frame.
		if (updateItemIcons)
		{
			UpdateEquipmentUI ();
		}

		// A copy is stored so the next frame compares against this frame's contents, not against
		// the live list.
		previousSelectionList = new List<HiveObject>(UnitSelection.selectedUnits);
    }

    private void LateUpdate()
    {
        // Panel switches and newly created grid icons change which children are active, so the
        // graphic lists are rebuilt on the frame of the change.
        if(SelectionChanged)
        {
            UpdateGraphicsLists();
        }

        

        // Only alpha is copied; each element keeps its own RGB, so life colours and tints survive
        // the fade.
        UnityEngine.Color background = oldGuiBackground.Color;
        foreach (var image in allHudImages)
        {
            // Grid icons destroyed this frame can leave entries that compare equal to null until
            // the next rebuild.
            if (image == null)
                continue;
            var c = image.color;
            c.a = background.a;
            image.color = c;
        }

        foreach (var t in allTexts)
        {
            var c = t.color;
            c.a = background.a;
            t.color = c;
        }

        // The HUD counts as shown from half opacity upward: a background alpha of 0.4 disables it,
        // 0.5 enables it.
        if (background.a < 0.5f)
        {
            HudEnabled = false;
        }
        else
        {
            HudEnabled = true;
        }

            // Hiding clears hudJustEnabled, so the next time the HUD becomes enabled the portrait
            // and buttons are rebuilt once.
            if (!HudEnabled)
        {
            hudJustEnabled = false;
            UnitPortrait.enabled = false;
            HUDSkillButtons.DisableAllButtons();
        }
        else if(!hudJustEnabled)
        {
            hudJustEnabled = true;
            UpdatePortrait();
            HUDSkillButtons.SetCorrectButtons();
        }

            // Queue slots are disabled with the HUD but keep their active state, so
            // UpdateBuildingInfo's choice of visible slots survives a fade.
            foreach (ImageAndTooltip image in queueImages)
            {
                image.image.enabled = HudEnabled;
            }

            // Icon i is shown only for an existing unit of the first selected group owned by
            // player 0; for example, a group of 3 with 5 icons shows icons 0 to 2.
            int i = 0;
            foreach (Image image in SingleUnitIcons)
            {
                if (UnitSelection.selectedGroups.Count > 0 && i < UnitSelection.selectedGroups[0].Units.Count && UnitSelection.selectedGroups[0].Player == 0)
                {
                    image.enabled = HudEnabled;
                }
                else
                {
                    image.enabled = false;
                }
                i++;
            }

            // Grid icons follow the HUD state as a whole through UnitImageReferences.SetActive.
            if(unitGridImages != null && unitGridImages.Length > 0)
            {
                foreach (UnitImageReferences t in unitGridImages)
                {
                    t.SetActive(HudEnabled);
                }
            }

            // Covers the six equipment slots that GetCorrectItemImage maps, so all six images must
            // be assigned; the check avoids re-setting an unchanged enabled state.
            for (int j = 0; j < 6; j++)
            {
                Image image = GetCorrectItemImage(j);
                if (image.enabled != HudEnabled)
                {
                    image.enabled = HudEnabled;
                }
            }
    }
    #endregion

    #region building
    /// <summary>
    /// Fills the building panel from the selected building: its name, either construction progress
    /// or its production state, and its health.
    /// </summary>
    void UpdateBuildingInfo()
    {
        // Looked up again here rather than passed in; Update only calls this when GetBuilding
        // found a building.
        Building selectedBuilding = GetBuilding();
        BuildingName.text = MiddleInformationGUI.Instance.buildingNames[(int)selectedBuilding.BuildingName];
		// Reset every frame so the fill only shows progress when one of the branches below sets
		// it.
		BuildProgressFill.fillAmount = 0;
		
		// An unfinished building shows CONSTRUCTING and its own build progress; progress is 0
		// while construction has not started.
		if (!selectedBuilding.FullyConstructed)
        {
			InProgressUnitNameText.text = "CONSTRUCTING";
			QueueExtraText.text = "";
			
			if(selectedBuilding.UnderConstruction)
				BuildProgressFill.fillAmount = selectedBuilding.PercentDone;
			else
				BuildProgressFill.fillAmount = 0;
			
			// Queue slots are cleared only on selection change, so a newly selected unfinished
			// building does not show another building's queue.
			if(SelectionChanged)
            {
                foreach (ImageAndTooltip image in queueImages)
                {
                    image.image.gameObject.SetActive(false);
                }
			}
		}
		else
        {
			int extraItems = 0;

            // Turrets show their damage in place of the build queue.
            if (selectedBuilding.BuildingType == BuildingTypes.Turret)
            {
                TurretInfoContainer.SetActive(true);
                BuildQueueContainer.SetActive(false);
                TurretAttackText.text = selectedBuilding.Damage.ToString();
            }
            else
            {
                TurretInfoContainer.SetActive(false);
                BuildQueueContainer.SetActive(true);
            }
            // Buildings of other players and burrows never show a queue; this overrides the
            // container set just above.
            if (selectedBuilding.Player != 0 || selectedBuilding.BuildingType == BuildingTypes.Burrow)
            {
                BuildQueueContainer.SetActive(false);
            }
            else if(selectedBuilding.UnitsUnderConstruction.Count == 0 && selectedBuilding.UpgradesUnderResearch.Count == 0)
            {
                InProgressUnitNameText.text = "";
				foreach (ImageAndTooltip image in queueImages)
                {
					image.image.gameObject.SetActive(false);
				}
			}
			else if (selectedBuilding.UnitsUnderConstruction.Count > 0)
            {
				// Counts entries beyond the first four; for example, 6 queued units give +2, while
				// 3 give -1 and clear the text below.
				extraItems = selectedBuilding.UnitsUnderConstruction.Count - 4;
				// The first entry of unitsList is the one in progress, so it supplies the label
				// and the progress fill.
				InProgressUnitNameText.text = MiddleInformationGUI.Instance.unitNames[(int)selectedBuilding.unitsList[0].UnitType];
                BuildProgressFill.fillAmount = selectedBuilding.unitsList[0].PercentDone;
                
                // Slot i shows queue entry i; slots past the queue length are hidden.
                for (int i = 0; i < queueImages.Length; i++)
                {
					if(i < selectedBuilding.UnitsUnderConstruction.Count)
                    {
                        queueImages[i].image.gameObject.SetActive(true);

                        queueImages[i].tooltip.tooltipMessage = MiddleInformationGUI.Instance.unitNames[(int)selectedBuilding.unitsList[i].UnitType];
                        queueImages[i].image.sprite = GetUnitImage(selectedBuilding.unitsList[i].UnitType);
                        UpdateQueueIconSize(queueImages[i].image, true);
                    }
                    else
                    {
                        queueImages[i].image.gameObject.SetActive(false);
					}
				}
			}
            else if(selectedBuilding.UpgradesUnderResearch.Count > 0)
            {
                // Same layout as the unit queue, driven by upgradesList; upgrade icons are drawn
                // at reduced scale.
                extraItems = selectedBuilding.UpgradesUnderResearch.Count - 4;
                InProgressUnitNameText.text = MiddleInformationGUI.Instance.upgradeNames[(int)selectedBuilding.upgradesList[0].upgradeType];
                BuildProgressFill.fillAmount = selectedBuilding.upgradesList[0].PercentDone;

                for (int i = 0; i < queueImages.Length; i++)
                {
                    if(i < selectedBuilding.UpgradesUnderResearch.Count)
                    {
                        queueImages[i].image.gameObject.SetActive(true);

                        queueImages[i].tooltip.tooltipMessage = MiddleInformationGUI.Instance.upgradeNames[(int)selectedBuilding.upgradesList[i].upgradeType];
                        queueImages[i].image.sprite = GetUpgradeIcon(selectedBuilding.upgradesList[i]);
                        UpdateQueueIconSize(queueImages[i].image, false);
                    }
                    else
                    {
                        queueImages[i].image.gameObject.SetActive(false);
                    }
                }
            }

			if (extraItems <= 0)
				QueueExtraText.text = "";
			else
				QueueExtraText.text = "+" + extraItems.ToString();
        }

        // Clamp01 keeps the bar between empty and full even if Life falls below zero or exceeds
        // maxLife.
        BuildingHealthFill.FillAmount = Mathf.Clamp01(selectedBuilding.Life / selectedBuilding.maxLife);
        BuildingHealthText.text = Mathf.Round(selectedBuilding.Life) + " / " + selectedBuilding.maxLife;
    }

    /// <summary>
    /// Unit icons are shown at full scale and upgrade icons at 0.6, so both kinds of art fit the
    /// same slot.
    /// </summary>
    void UpdateQueueIconSize(Image image, bool isUnit)
    {
        var rectTrans = image.GetComponent<RectTransform>();
        if(isUnit)
            rectTrans.localScale = new Vector2(1f, 1f);
        else
            rectTrans.localScale = new Vector2(0.6f, 0.6f);
    }
    #endregion
    #region Targetables
    /// <summary>
    /// Shows the resource bar, name and hint for a selected targetable; the bar shows remaining
    /// over maximum resources.
    /// </summary>
    void UpdateTargetableInfo(Targetable targetable)
    {
        // Refresh runs only on a new selection, so switching between targetables does not carry
        // the previous bar state over.
        if(SelectionChanged)
            TargetableBarFill.Refresh();

        switch(targetable.TargetableType)
        {
            case TargetableTypes.Mineral_Vein:
                TargetableBarContainer.SetActive(true);
                TargetableNameText.text = "Mineral Vein";
                TargetableBarFill.SetBackgroundColor(MineralBarBackColor);
                TargetableBarFill.SetForegroundColor(MineralBarColor);
                TargetableBarFill.FillAmount = targetable.resourcesNow / targetable.resourcesMax;
                TargetableBarText.text = targetable.resourcesNow + " / " + targetable.resourcesMax;
                TargetableHintText.text = "Use a Worker to gather minerals";
                break;
            case TargetableTypes.Fishingspot:
                TargetableBarContainer.SetActive(true);
                TargetableNameText.text = "Fishing Spot";
                TargetableBarFill.SetBackgroundColor(FoodBarBackColor);
                TargetableBarFill.SetForegroundColor(FoodBarColor);
                TargetableBarFill.FillAmount = targetable.resourcesNow / targetable.resourcesMax;
                TargetableBarText.text = targetable.resourcesNow + " / " + targetable.resourcesMax;
                TargetableHintText.text = "Use a Worker to fish for food";
                break;
            case TargetableTypes.Dead_turtle:
                TargetableBarContainer.SetActive(true);
                TargetableNameText.text = "Dead Turtle";
                TargetableBarFill.SetBackgroundColor(FoodBarBackColor);
                TargetableBarFill.SetForegroundColor(FoodBarColor);
                TargetableBarFill.FillAmount = targetable.resourcesNow / targetable.resourcesMax;
                TargetableBarText.text = targetable.resourcesNow + " / " + targetable.resourcesMax;
                TargetableHintText.text = "Use a Worker to gather meat";
                break;
            // Chests have no resource bar; TargetableNameText is not written here, so it keeps its
            // previous value.
            case TargetableTypes.Chest:
                TargetableBarContainer.SetActive(false);
                TargetableHintText.text = "Use a Worker to open the chest";
                break;
            // Unlisted types hide the bar and clear the hint, again leaving the name text as it
            // was.
            default:
                TargetableBarContainer.SetActive(false);
                TargetableHintText.text = "";
                break;
        }
    }
    #endregion
    #region general
    /// <summary>
    /// Shows the named panel and hides the other three; "None" or any unknown name hides all four,
    /// and the activeInHierarchy checks skip SetActive calls that would change nothing.
    /// </summary>
    void EnableHudObject(string name)
    {
        switch (name)
        {
            case "SingleInfo":
                if (!SingleInfo.activeInHierarchy)
                    SingleInfo.SetActive(true);
                if (MultiInfo.activeInHierarchy)
                    MultiInfo.SetActive(false);
                if (BuildingInfo.activeInHierarchy)
                    BuildingInfo.SetActive(false);
                if (TargetableInfo.activeInHierarchy)
                    TargetableInfo.SetActive(false);
                break;
            case "MultiInfo":
                if (!MultiInfo.activeInHierarchy)
                    MultiInfo.SetActive(true);
                if (SingleInfo.activeInHierarchy)
                    SingleInfo.SetActive(false);
                if (BuildingInfo.activeInHierarchy)
                    BuildingInfo.SetActive(false);
                if (TargetableInfo.activeInHierarchy)
                    TargetableInfo.SetActive(false);
                break;
            case "BuildingInfo":
                if (!BuildingInfo.activeInHierarchy)
                    BuildingInfo.SetActive(true);
                if (SingleInfo.activeInHierarchy)
                    SingleInfo.SetActive(false);
                if (MultiInfo.activeInHierarchy)
                    MultiInfo.SetActive(false);
                if (TargetableInfo.activeInHierarchy)
                    TargetableInfo.SetActive(false);
                break;
            case "TargetableInfo":
                if (!TargetableInfo.activeInHierarchy)
                    TargetableInfo.SetActive(true);
                if (SingleInfo.activeInHierarchy)
                    SingleInfo.SetActive(false);
                if (MultiInfo.activeInHierarchy)
                    MultiInfo.SetActive(false);
                if (BuildingInfo.activeInHierarchy)
                    BuildingInfo.SetActive(false);
                break;
            case "None":
            default:
                if (SingleInfo.activeInHierarchy)
                    SingleInfo.SetActive(false);
                if (MultiInfo.activeInHierarchy)
                    MultiInfo.SetActive(false);
                if (BuildingInfo.activeInHierarchy)
                    BuildingInfo.SetActive(false);
                if (TargetableInfo.activeInHierarchy)
                    TargetableInfo.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Returns the first selected targetable whose component is enabled, or null; GetItem below
    /// does the same without the enabled check.
    /// </summary>
    Targetable GetSelectedTargetable()
    {
        foreach (HiveObject hiveObject in UnitSelection.Targetables)
        {
            Targetable target = hiveObject as Targetable;
            if (hiveObject.Selected && target != null && hiveObject.enabled)
                return target;
        }
        return null;
    }

    /// <summary>
    /// Maps a research entry to its icon; upgrade types not listed here get a null sprite.
    /// </summary>
    Sprite GetUpgradeIcon(UpgradeUnderResearch upgrade)
    {
        switch (upgrade.upgradeType)
        {
            case UpgradeTypes.AttackUp:
                return AttackIcon;
            case UpgradeTypes.DefenseUp:
                return DefenseIcon;
            case UpgradeTypes.WaspGet:
                return WaspGetIcon;
            case UpgradeTypes.MedicGet:
                return MedicGetIcon;
            case UpgradeTypes.DiveGet:
                return DiveGetIcon;
            case UpgradeTypes.RhinoGet:
                return RhinoGetIcon;
            case UpgradeTypes.RessGet:
                return RessGetIcon;
            default:
                return null;
        }
    }

    /// <summary>
    /// Looks up a queue icon by name in IconPictureReferenceBank; None yields null, and any
    /// unlisted type asks the bank for an empty name.
    /// </summary>
    Sprite GetUnitImage(UnitGroupTypes type)
    {
        string imageName = "";
        switch (type)
        {
            case UnitGroupTypes.None:
                return null;
            case UnitGroupTypes.Worker:
                imageName = "scalesCommandMiner";
                break;
            case UnitGroupTypes.HunterSquad:
                imageName = "scalesCommandHunter";
                break;
            case UnitGroupTypes.Medic:
                imageName = "scalesCommandMedic";
                break;
            case UnitGroupTypes.LegionnaireSquad:
                imageName = "scalesCommandLegionnaire";
                break;
            case UnitGroupTypes.HiveQueen:
                imageName = "scalesCommandHiveQueen";
                break;
            case UnitGroupTypes.Rhino:
                imageName = "scalesCommandRhino+";
                break;
            case UnitGroupTypes.Wasp:
                imageName = "scalesCommandWasp+";
                break;
            case UnitGroupTypes.Avatar:
                imageName = "scalesAvatar";
                break;
        }
        return IconPictureReferenceBank.Instance.GetImage(imageName);
    }

    /// <summary>
    /// Called with a queue slot index; it cancels a unit when units are queued and an upgrade
    /// otherwise, matching which queue UpdateBuildingInfo displays, then refreshes the skill
    /// buttons.
    /// </summary>
    public void CancelInQueue(int index)
    {
		Building building = GetBuilding();
        if (building.UnitsUnderConstruction.Count > 0)
        {
            building.CancelUnit(index);
        }
        else if (building.UpgradesUnderResearch.Count > 0)
        {
            building.CancelUpgrade(index);
        }
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// GetComponentsInChildren without arguments returns only components on active objects, so
    /// graphics in hidden panels are missed until the next rebuild after a selection change.
    /// </summary>
    void UpdateGraphicsLists()
    {
        allHudImages.Clear();
        Image[] images = GetComponentsInChildren<Image>();
        foreach (Image i in images)
        {
            allHudImages.Add(i);
        }
        allTexts.Clear();
        TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>();
        foreach (TextMeshProUGUI t in texts)
        {
            allTexts.Add(t);
        }
    }

    #endregion

    #region Single
    /// <summary>
    /// Sprites are reassigned only on selection change, while colours are refreshed every frame so
    /// health changes show without rebuilding the icons.
    /// </summary>
    void UpdateSingleUnitIcons()
    {
        UnitGroup group = UnitSelection.selectedGroups[0];
        if (group.Units.Count > 0)
        {
            if (SelectionChanged)
            {
                // Icons past the group's unit count get a null unit, which disables them.
                for (int i = 0; i < SingleUnitIcons.Count; i++)
                {
                    if (i >= group.Units.Count)
                    {
                        UpdateUnitIcon(SingleUnitIcons[i]);
                    }
                    else
                    {
                        UpdateUnitIcon(SingleUnitIcons[i], group.Units[i]);
                    }
                }
            }

            for (int i = 0; i < SingleUnitIcons.Count; i++)
            {
                if (i >= group.Units.Count)
                {
                    // Icons with no unit get DefaultIconColor.
                    SingleUnitIcons[i].color = GetLifeColor();
                }
                else
                {
                    SingleUnitIcons[i].color = GetLifeColor(group.Units[i]);
                }
            }
        }
    }

    /// <summary>
    /// Lerps by the life fraction, and Color.Lerp clamps it to 0 to 1; with the default colours, 25
    /// of 100 life gives (0.75, 0.25, 0), mostly red.
    /// </summary>
    Color GetLifeColor(Unit unit = null)
    {
        if (unit == null)
            return DefaultIconColor;
        float t = unit.Life / unit.maxLife;
        return Color.Lerp(LowHealthColor, DefaultIconColor, t);
    }

    /// <summary>
    /// The group version of GetLifeColor, using the group's total Life over MaxLife.
    /// </summary>
    Color GetLifeColorGroup(UnitGroup group = null)
    {
        if (group == null)
            return DefaultIconColor;
        float t = group.Life / group.MaxLife;
        return Color.Lerp(LowHealthColor, DefaultIconColor, t);
    }

    /// <summary>
    /// A null unit hides the image; icons appear only when the first selected object belongs to
    /// player 0, and glow picks the highlighted sprite that marks the main selection.
    /// </summary>
    void UpdateUnitIcon(Image image, Unit unit = null, bool glow = false)
	{
        if(unit == null)
        {
            image.enabled = false; return;
        }

        if (IsSelectionPlayer())
        {
            image.enabled = true;
            switch (unit.UnitType)
			{
                case UnitTypes.None:
                    image.enabled = false; break;
                case UnitTypes.Worker:
					image.sprite = (glow ? WorkerIcon.glow : WorkerIcon.normal) ;
					break;
				case UnitTypes.Hunter:
					image.sprite = (glow ? HunterIcon.glow : HunterIcon.normal) ;
					break;
				case UnitTypes.Medic:
					image.sprite = (glow ? MedicIcon.glow : MedicIcon.normal) ;
					break;
				// Salvage units reuse the worker icon.
				case UnitTypes.Salvage_unit:
					image.sprite = (glow ? WorkerIcon.glow : WorkerIcon.normal) ;
					break;
				case UnitTypes.Legionnaire:
					image.sprite = (glow ? LegionnaireIcon.glow : LegionnaireIcon.normal) ;
					break;
				case UnitTypes.HiveQueen:
					image.sprite = (glow ? QueenIcon.glow : QueenIcon.normal) ;
					break;
                case UnitTypes.Rhino:
                    image.sprite = (glow ? RhinoIcon.glow : RhinoIcon.normal);
					break;
				case UnitTypes.Wasp:
					image.sprite = (glow ? WaspIcon.glow : WaspIcon.normal) ;
					break;
				case UnitTypes.Avatar:
					image.sprite = (glow ? AvatarIcon.glow : AvatarIcon.normal) ;
					break;
                case UnitTypes.Behemoth:
                    image.sprite = (glow? BehemothIcon.glow: BehemothIcon.normal);
					break;
				default:
                    image.enabled = false;
					break;
			}
		}
        else
        {
            image.enabled = false;
        }
	}
	
	/// <summary>
	/// Builds a standalone sprite by copying the named region's pixels out of the portrait atlas
	/// texture; when no atlas sprite has that name it logs and returns, leaving the current
	/// portrait untouched.
	/// </summary>
	void UpdatePortrait()
	{
        string imageName = GetPortraitImageName();

		AtlasSprite sprite = portraitAtlas.atlas.sprites.Find(m => m.name == imageName);
        if(sprite == null)
        {
            Debug.Log ("Info is null!");
			return;
		}
		// GetPixels requires the atlas texture to be readable; the region is given by the sprite's
		// position and size within the atlas.
		Color[] pixels = portraitAtlas.atlas.atlasTexture.GetPixels((int)sprite.pos.x, (int)sprite.pos.y, (int)sprite.w, (int)sprite.h);
		Texture2D fullTexture = new Texture2D((int)sprite.w, (int)sprite.h);
		fullTexture.SetPixels(pixels);
		fullTexture.Apply();
		
		if(fullTexture != null)
		{
			UnitPortrait.enabled = true;
			// Pivot at the centre; the rect covers the whole new texture.
			Sprite set = Sprite.Create(fullTexture, new Rect(0,0,sprite.w,sprite.h), new Vector2(0.5f,0.5f));
			UnitPortrait.sprite = set;
            UnitPortrait.color = Color.white;
            // The previous sprite and its texture are destroyed so repeated selections do not
            // accumulate textures; the current one is kept for the next swap.
            if (portraitSprite != null)
            {
                Destroy(portraitSprite.texture);
                Destroy(portraitSprite);
            }
            portraitSprite = set;
		}
		else
		{
			UnitPortrait.enabled = false;
			Debug.LogWarning("Tried to show portrait for " + imageName + " it does not exist?");
		}

	}

    /// <summary>
    /// Picks the portrait name by priority: the selected unit group, then a selected building, then
    /// a selected targetable; the first unit's type decides a group's portrait, and any unmatched
    /// case returns an empty name.
    /// </summary>
    string GetPortraitImageName()
    {
        // UnitSelection.selectedGroup is preferred, with the group of the main selected unit as
        // the fallback.
        UnitGroup group = UnitSelection.selectedGroup != null ? UnitSelection.selectedGroup : GetUnitGroup();
        Building building = GetBuilding();
        Targetable targetable = GetItem();
        string imageName = "";
        if (group != null && group.Units.Count > 0)
        {
            Unit unit = group.Units[0];
            if (unit.UnitType == UnitTypes.HiveQueen)
            {
                imageName = "portraitHiveQueen";
            }
            else if (unit.UnitType == UnitTypes.Worker)
            {
                imageName = "portraitMiner";
            }
            else if (unit.UnitType == UnitTypes.Legionnaire)
            {
                imageName = "portraitLegionnaire";
            }
            else if (unit.UnitType == UnitTypes.Hunter)
            {
                imageName = "portraitHunter";
            }
            else if (unit.UnitType == UnitTypes.Medic)
            {
                imageName = "portraitMedic";
            }
            else if (unit.UnitType == UnitTypes.Wasp)
            {
                imageName = "portraitWasp";
            }
            else if (unit.UnitType == UnitTypes.Necromancer || unit.UnitType == UnitTypes.Necromancer2)
            {
                imageName = "portraitNecromancer";
            }
            else if (unit.UnitType == UnitTypes.Avatar)
            {
                imageName = "portraitAvatar";
            }
            else if (unit.UnitType == UnitTypes.Crab_Boss)
            {
                imageName = "portraitCrabBoss";
            }
            else if (unit.UnitType == UnitTypes.Turtle)
            {
                imageName = "portraitTurtle";
            }
            else if (unit.UnitType == UnitTypes.Lizardman_Axe || unit.UnitType == UnitTypes.Lizardman_bow || unit.UnitType == UnitTypes.Lizardman_Spear || unit.UnitType == UnitTypes.Lizardman_SwordShield)
            {
                imageName = "portraitLizardman";
            }
            else if (unit.UnitType == UnitTypes.Skeleton_Axe || unit.UnitType == UnitTypes.Skeleton_Bow || unit.UnitType == UnitTypes.Skeleton_Spear || unit.UnitType == UnitTypes.Skeleton_SwordShield || unit.UnitType == UnitTypes.Skeleton_King)
            {
                imageName = "portraitSkeleton";
            }
            else if (unit.UnitType == UnitTypes.Wraith)
            {
                imageName = "portraitWraith";
            }
            else if (unit.UnitType == UnitTypes.Chalatoi)
            {
                imageName = "portrait_Chalatoi01";
            }
            else if (unit.UnitType == UnitTypes.Chalatoi_Sword)
            {
                imageName = "portrait_Chalatoi01";
            }
            else if (unit.UnitType == UnitTypes.Chalatoi_Axe)
            {
                imageName = "portrait_Chalatoi01";
            }
            else if (unit.UnitType == UnitTypes.Chalatoi_Armored)
            {
                imageName = "portrait_Chalatoi01";
            }
            else if (unit.UnitType == UnitTypes.Chalatoi_Spear)
            {
                imageName = "portrait_Chalatoi01";
            }
            else if (unit.UnitType == UnitTypes.Chalatoi_Worker)
            {
                imageName = "portraitGoblin";
            }
            else if (unit.UnitType == UnitTypes.Dimetrodon)
            {
                imageName = "portrait_dimetrodon01";
            }
            else if (unit.UnitType == UnitTypes.Rhino)
            {
                imageName = "portrait_Swarmer01";
            }
            else if (unit.UnitType == UnitTypes.Shadow_Legionnaire || unit.UnitType == UnitTypes.Shadow_Hunter || unit.UnitType == UnitTypes.Shadow_Worker
                || unit.UnitType == UnitTypes.Shadow_Medic || unit.UnitType == UnitTypes.Shadow_Wasp || unit.UnitType == UnitTypes.Shadow_HiveQueen)
            {
                imageName = "portraitShadow";
            }
            else if (unit.UnitType == UnitTypes.Arkanoth)
            {
                imageName = "portrait_Chalatoi01";
            }
            else if (unit.UnitType == UnitTypes.Tentacle)
            {
                imageName = "portraitTentacle";
            }
            else if (unit.UnitType == UnitTypes.Drowned_God)
            {
                imageName = "portraitDrownedGod";
            }
            else if (unit.UnitType == UnitTypes.Behemoth)
            {
                imageName = "portraitBehemoth";
            }
            else if (unit.UnitType == UnitTypes.Nestling)
            {
                imageName = "portraitNestling";
            }
            else if (unit.UnitType == UnitTypes.Infestor)
            {
                imageName = "portraitInfestor";
            }
            else
            {
                imageName = "";
            }
        }
        else if (building != null)
        {
            if (building.BuildingName == BuildingNames.Barracks)
            {
                imageName = "portraitBarracks";
            }
            else if (building.BuildingName == BuildingNames.Hive)
            {
                imageName = "portraitHive";
            }
            else if (building.BuildingName == BuildingNames.Worker_Den)
            {
                imageName = "portraitWorkerden";
            }
            else if (building.BuildingName == BuildingNames.ChiefHut)
            {
                imageName = "portraitChiefHut01";
            }
            else if (building.BuildingName == BuildingNames.Hut01)
            {
                imageName = "portraitHut01";
            }
            else if (building.BuildingName == BuildingNames.Hut02)
            {
                imageName = "portraitHut02";
            }
            else if (building.BuildingName == BuildingNames.SkullDen)
            {
                imageName = "portraitSkullden01";
            }
            else if (building.BuildingName == BuildingNames.Forge)
            {
                imageName = "portraitForge01";
            }
            else if (building.BuildingName == BuildingNames.Turret)
            {
                imageName = "portraitTurret";
            }
            else if (building.BuildingName == BuildingNames.Shadow_Hive || building.BuildingName == BuildingNames.Shadow_Worker_Den || building.BuildingName == BuildingNames.Shadow_Barracks)
            {
                imageName = "portraitShadow";
            }
            else if (building.BuildingName == BuildingNames.Burrowa)
            {
                imageName = "burrow01a_portrait";
            }
            else if (building.BuildingName == BuildingNames.Burrowb)
            {
                imageName = "burrow01b_portrait";
            }
            else if (building.BuildingName == BuildingNames.Burrowc)
            {
                imageName = "burrow01c_portrait";
            }
            else if (building.BuildingName == BuildingNames.Burrowd)
            {
                imageName = "burrow01d_portrait";
            }
            else if (building.BuildingName == BuildingNames.Spring)
            {
                imageName = "portraitSpring";
            }
            else
            {
                imageName = "";
            }
        }
        else if (targetable != null)
        {
            if (targetable.TargetableType == TargetableTypes.Mineral_Vein)
            {
                imageName = "portrait_Mineralvein2";
            }
            else if (targetable.TargetableType == TargetableTypes.Fishingspot)
            {
                imageName = "portrait_Fishpool2";
            }
            else if (targetable.TargetableType == TargetableTypes.Dead_turtle)
            {
                imageName = "portraitTurtle";
            }
            else if (targetable.TargetableType == TargetableTypes.Chest)
            {
                imageName = "chest04_portrait";
            }
            else
            {
                imageName = "";
            }
        }
        return imageName;
    }

    UnitGroup GetUnitGroup()
    {
        // Collects each distinct group of the selected units, skipping entries that are not units
        // or have no group.
        List<UnitGroup> groups = new List<UnitGroup>();

        foreach (var unit in UnitSelection.selectedUnits)
        {
            Unit myUnit = unit as Unit;
            if (myUnit != null && myUnit.Group != null && !groups.Contains(myUnit.Group))
            {
                groups.Add(myUnit.Group);
            }
        }
        if (groups.Count > 0)
        {
            // Indexes the list of groups built from selected units with the main selection index;
            // each group appears once, in the order its first unit was selected.
            return groups[UnitSelection.mainSelectionIndex];
        }

        return null;
    }

    /// <summary>
    /// Returns the first building in UnitSelection.Buildings that is marked selected, or null.
    /// </summary>
    Building GetBuilding()
    {
        foreach (HiveObject hiveObject in UnitSelection.Buildings)
        {
            Building building = hiveObject as Building;
            if (building != null && building.Selected)
                return building;
        }
        return null;

    }
    Targetable GetItem()
    {
        foreach (var hiveObject in UnitSelection.Targetables)
        {
            Targetable item = hiveObject as Targetable;
            if (item != null && item.Selected)
                return item;
        }
        return null;
    }

    /// <summary>
    /// Resource counters always show player 0's values.
    /// </summary>
    void UpdateResourceInfo()
    {
        FoodText.text = GameData.players[0].food.ToString();
		MineralsText.text = GameData.players[0].minerals.ToString ();
        PopulationText.text = GameData.players[0].population.ToString() + " / " + GameData.players[0].populationCap.ToString();
        DnaText.text = GameData.players[0].dna.ToString();
	}

    /// <summary>
    /// Fills the single-unit panel from the first selected group, using its first unit for name,
    /// stats and level data; an empty group hides the panel instead.
    /// </summary>
    void UpdateSingleInfo()
    {
        UnitGroup group = UnitSelection.selectedGroups[0];
        if (group.Units.Count > 0)
        {
			// The equipment container is shown only when the selection belongs to player 0.
			ItemImageContainer.SetActive(IsSelectionPlayer());
			Unit unit = group.Units[0];
            // A unit's own Name wins; an empty one falls back to the unitNames table indexed by
            // unit type.
            if (unit.Name != "")
            {
                UnitNameText.text = unit.Name;
            }
            else
            {
                UnitNameText.text = MiddleInformationGUI.Instance.unitNames[(int)unit.UnitType];
            }
            // Values are rounded and clamped at zero, so a group at -3.4 life shows 0 instead of
            // -3.
            UnitLifeText.text = Mathf.Clamp(Mathf.Round(group.Life), 0, float.MaxValue) + " / " + Mathf.Clamp(Mathf.Round(group.MaxLife), 0, float.MaxValue);
            float normalisedValue = group.Life / group.MaxLife;
            HealthFill.FillAmount = normalisedValue;

            UnitLevelText.text = "Level " + group.CurrentLevel;
            // At or above the maximum level the bar is shown full; otherwise it shows progress
            // towards xpRequirement.
            if(group.CurrentLevel >= LevelupManager.Instance.GetMaxLevel(group.Units[0]))
            {
                UnitExpText.text = "MAX LEVEL";
                normalisedValue = 1;
            }
            else
            {
                UnitExpText.text = group.ExpAmount + " / " + LevelupManager.Instance.xpRequirement;
                // The float casts make the division fractional: 30 of 120 gives 0.25.
                normalisedValue = (float)group.ExpAmount / (float)LevelupManager.Instance.xpRequirement;
            }

            ExpFill.FillAmount = normalisedValue;
            // The tooltip array supplies two lines, the first and second tooltip messages.
            string[] s = LevelupManager.Instance.GetTooltipString(group.Units[0]);
            ExpTooltip.tooltipMessage = s[0];
            ExpTooltip.tooltipMessage2 = s[1];
            // Stats are trimmed by SplitStat to at most one digit after the separator.
            UnitAttackText.text = SplitStat(unit.Damage.ToString(), 1);
            UnitDefenseText.text = SplitStat(unit.defense.ToString(), 1);
        }
        else
        {
            SingleInfo.SetActive(false);
        }
	}

    /// <summary>
    /// True for the characters 0 to 9, checked by comparing against the first character of each
    /// digit's string.
    /// </summary>
    bool IsNumber(char c)
    {
        for(int i = 0; i < 10; i ++)
        {
            if(c == i.ToString()[0])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Digits before the first non-digit form the prefix; the first non-digit and what follows go
    /// into the postfix until it grows past maxDecimals characters. Example: "12.345" gives prefix
    /// "12", postfix ".3", then stops at '4' because ".3" is longer than 1, returning "12.3".
    /// </summary>
    string SplitStat(string toSplit, int maxDecimals = 1)
    {
        string prefix = "";
        string postfix = "";
        bool parsedDecimal = false;
        for (int i = 0; i < toSplit.Length; i++)
        {
            if (IsNumber(toSplit[i]) && parsedDecimal == false)
            {
                prefix += toSplit[i];
            }
            else if (IsNumber(toSplit[i]) && parsedDecimal == true)
            {
                if (postfix.Length > maxDecimals)
                {
                    break;
                }
                postfix += toSplit[i];
            }
            else if (IsNumber(toSplit[i]) == false)
            {
                parsedDecimal = true;
                postfix += toSplit[i];
            }
        }
        return prefix + postfix;
    }

    /// <summary>
    /// Instantiates one grid icon under the given parent and returns its UnitImageReferences
    /// component.
    /// </summary>
    UnitImageReferences NewUnitIcon(Transform t)
    {
        GameObject newIcon = Instantiate(UnitImagePrefab, t);
        return newIcon.GetComponent<UnitImageReferences>();
    }

    /// <summary>
    /// Destroys grid icons in reverse order and leaves an empty array, so later length checks see
    /// no icons instead of destroyed ones.
    /// </summary>
    void DestroyUnitGridImages()
    {
        if (unitGridImages != null && unitGridImages.Length > 0)
        {
            for (int i = unitGridImages.Length - 1; i >= 0; i--)
            {
                Destroy(unitGridImages[i].gameObject);
            }
        }
        unitGridImages = new UnitImageReferences[0];
    }

    void UpdateMultiInfo()
    {
        // The grid is rebuilt only on a selection change, and only when the first selected object
        // is a unit.
        if (SelectionChanged && CheckIfFirstSelectedIsUnit())
        {
            DestroyUnitGridImages();
            
            // At most 26 icons; groups beyond that are not shown.
            unitGridImages = new UnitImageReferences[Mathf.Clamp(UnitSelection.selectedGroups.Count, 0, 26)];


            for (int i = 0; i < UnitSelection.selectedGroups.Count && i < 26; i++)
            {
                UnitImageReferences newIcon = NewUnitIcon(UnitGrid.transform);
                unitGridImages[i] = newIcon;
                // The icon at the main selection index gets the glow sprite.
                UpdateUnitIcon(newIcon.UnitImage, UnitSelection.selectedGroups[i].Units[0], UnitSelection.mainSelectionIndex == i);
            }
        }
        // Every frame, the glow and health colour of each grid icon follow the current main
        // selection and group life.
        if (CheckIfFirstSelectedIsUnit() && unitGridImages != null && unitGridImages.Length > 0)
        {
            for (int i = 0; i < unitGridImages.Length; i++)
            {
                UpdateUnitIcon(unitGridImages[i].UnitImage, UnitSelection.selectedGroups[i].Units[0], UnitSelection.mainSelectionIndex == i);
                var imgCol = GetLifeColorGroup(UnitSelection.selectedGroups[i]);
                // Keeps the alpha LateUpdate set from the background, so the life colour does not
                // cancel the HUD fade.
                imgCol.a = unitGridImages[i].UnitImage.color.a;
                unitGridImages[i].UnitImage.color = imgCol;


                // The count is shown only for groups of more than one unit: a group of 3 shows 3,
                // a single unit shows nothing.
                string count = UnitSelection.selectedGroups[i].Units.Count > 1 ? UnitSelection.selectedGroups[i].Units.Count.ToString() : "";
                unitGridImages[i].UnitCountText.text = count;
            }
        }
    }

    /// <summary>
    /// Does nothing when no InventoryUIManager exists.
    /// </summary>
    public void InventoryButtonClick()
    {
        if (InventoryUIManager.Instance != null)
            InventoryUIManager.Instance.ToggleInventory();
    }

    /// <summary>
    /// True when the first entry of selectedUnits is a Unit; that list can also hold other
    /// HiveObjects.
    /// </summary>
    bool CheckIfFirstSelectedIsUnit()
    {
        if (UnitSelection.selectedUnits.Count > 0 && UnitSelection.selectedUnits[0] as Unit != null)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region Equipment
    /// <summary>
    /// Public hook that only sets the flag; the icons are rebuilt in the next Update.
    /// </summary>
    public void UpdateItems()
	{
		updateItemIcons = true;
	}

	/// <summary>
	/// Rebuilds the six equipment images from the equips array of the first selected unit's group;
	/// each non-empty slot gets a sprite cut from the item atlas and a tooltip.
	/// </summary>
	void UpdateEquipmentUI() 
	{
		if (!IsSelectionPlayer())
			return;

		// The flag is cleared once the selection is known to be player-owned, even if the first
		// selected object then turns out not to be a unit.
		updateItemIcons = false;

        var hiveObj = UnitSelection.selectedUnits[0];
        
		if(hiveObj as Unit != null)
        {
            // Array index i is the equipment slot, mapped to an image by GetCorrectItemImage.
            ItemStats[] itemsToShow = (hiveObj as Unit).Group.equips;

            for (int i = 0; i < itemsToShow.Length; i ++)
			{
				ItemStats item = itemsToShow[i];
				// An empty slot hides its image.
				if(item == null)
				{
					GetCorrectItemImage(i).gameObject.SetActive(false);
					continue;
				}

				// Unity names instantiated copies with a "(Clone)" suffix, which is stripped so an
				// item named "Sword(Clone)" looks up "item_icon_Sword".
				string spriteName = "item_icon_" + item.name.Replace("(Clone)", "");
                AtlasSprite sprite = itemAtlas.atlas.sprites.Find(m => m.name == spriteName);
                Color[] pixels = itemAtlas.atlas.atlasTexture.GetPixels((int)sprite.pos.x, (int)sprite.pos.y, (int)sprite.w, (int)sprite.h);
				Texture2D fullTexture = new Texture2D((int)sprite.w, (int)sprite.h);
				fullTexture.SetPixels(pixels);
				fullTexture.Apply();
				if(fullTexture != null)
				{
					GetCorrectItemImage(i).gameObject.SetActive(true);
					Sprite set = Sprite.Create(fullTexture, new Rect(0,0,sprite.w,sprite.h), new Vector2(0.5f,0.5f));
					GetCorrectItemImage(i).sprite = set;
                    GetCorrectItemImage(i).color = Color.white;
				}
				else
                {
					GetCorrectItemImage(i).gameObject.SetActive(false);
				}
				// The tooltip shows the item's full name, a blank line, then its stats.
				GetCorrectItemImage(i).gameObject.GetComponent<ToolTipMessage> ().tooltipMessage = item.itemFullName + "\n\n" + item.stats;
			}
        }
	}

	/// <summary>
	/// Number (the slot of UnitGroup.equips):
	/// 0 = shield
	/// 1 = armour
	/// 2 = trin
	/// 3 = wep
	/// 4 = head
	/// 5 = trin 2
	/// </summary>
	/// <returns>The correct item image.</returns>
	/// <param name="Index">Index.</param>
	Image GetCorrectItemImage(int Index)
	{
		// Indexes outside 0 to 5 return null, which callers such as UnequipSlot treat as an
		// invalid slot.
		switch(Index)
		{
		case 0:
			return ShieldImage;
		case 1:
			return ArmourImage;
		case 2:
			return Trinket1Image;
		case 3:
			return WeaponImage;
		case 4:
			return HeadgearImage;
		case 5:
			return Trinket2Image;
		default:
			return null;
		}
	}

	/// <summary>
	/// Moves the item in the given slot of the first selected unit's group into the shared
	/// inventory, refreshes the inventory grid, then unequips it; an invalid slot or an empty slot
	/// returns early.
	/// </summary>
	public void UnequipSlot(int slot)
	{
		Debug.Log (slot);
		var img = GetCorrectItemImage (slot);
		if (img == null)
			return;

        var hiveObj = UnitSelection.selectedUnits[0];
        if (hiveObj as Unit != null)
        {
            Unit unit = hiveObj as Unit;
            if (unit.Group.equips[slot] == null)
                return;
            PermanentInfo.instance.inventory.Add(unit.Group.equips[slot]);
            InventoryUIManager.Instance.RepopulateGrid();
            unit.Group.UnequipItem(slot);
        }
        // The slot image is hidden at once and the flag requests a full icon refresh in the next
        // Update.
        img.gameObject.SetActive (false);
		updateItemIcons = true;
	}
	#endregion 

	#region Checks

	/// <summary>
	/// An ordered comparison by instance ID: the same units in a different order count as a change,
	/// for example [A, B] against [B, A].
	/// </summary>
	bool CheckListEquality()
    {
        if (previousSelectionList.Count != UnitSelection.selectedUnits.Count)
            return false;
        for(int i = 0; i < previousSelectionList.Count; i++)
        {
            if(UnitSelection.selectedUnits[i].gameObject.GetInstanceID() != previousSelectionList[i].gameObject.GetInstanceID())
            {
                return false;
            }
        }
        return true;
    }

	/// <summary>
	/// Ownership is judged by the first selected object alone; an empty selection is not
	/// player-owned.
	/// </summary>
	bool IsSelectionPlayer()
	{
		if (UnitSelection.selectedUnits.Count > 0 &&
		    UnitSelection.selectedUnits[0].Player == 0)
		{
			return true;
		}
		return false;
	}

	#endregion

    #region SkillButtons
    /// <summary>
    /// Each ButtonGrid child must hold its Button on its first child and its icon Image on its
    /// second child, with the tooltip on the button's own object; the three lists stay parallel by
    /// index.
    /// </summary>
    void CreateSkillButtonList()
    {
        ButtonGridButtons = new List<Button>();
        ButtonGridButtonsTooltips = new List<ToolTipMessage>();
        ButtonGridButtonsIcons = new List<Image>();
        for (int i = 0; i < ButtonGrid.transform.childCount; i++)
        {

            ButtonGridButtons.Add(ButtonGrid.transform.GetChild(i).GetChild(0).GetComponent<Button>());
            // Listeners set in the editor are removed so that only handlers added later respond to
            // clicks.
            ButtonGridButtons[i].onClick.RemoveAllListeners();
        }
        for (int i = 0; i < ButtonGridButtons.Count; i++)
        {
            ButtonGridButtonsIcons.Add(ButtonGridButtons[i].transform.parent.GetChild(1).GetComponent<Image>());
            ButtonGridButtonsTooltips.Add(ButtonGridButtons[i].gameObject.GetComponent<ToolTipMessage>());
        }
    }

    /// <summary>
    /// Deactivates each button's game object; the separate icon images are left as they are.
    /// </summary>
    public void HideAllSkillButtons()
    {
        foreach (Button button in ButtonGridButtons)
        {
            button.gameObject.SetActive(false);
        }
    }
    #endregion
}

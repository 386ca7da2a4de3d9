/*
 * Base for selectable units and buildings. Awake records the initial transform and creates a
 * target-circle projector child; Start re-adds the object to every control group flagged in
 * partOfControlGroup. Subclasses implement Select and Deselect, and the protected OnSelected and
 * OnDeselected helpers toggle the indicator, the target circle and the Selected flag together.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class for all controllable objects in the game (units, buildings).
/// This class implements a lot of common stuff that all types of controllable objects require,
/// such as health modifications, selection and common stats.
/// </summary>
public abstract class HiveObject : MonoBehaviour
{
    public GameObject indicator;
    /// <summary>
    /// One flag per control group, ten in all, read in Start to re-register the object;
    /// NonSerialized keeps Unity from serializing it.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public bool[] partOfControlGroup = new bool[10];

    /// <summary>
    /// false - Object cannot be selected generally
    /// E.G resource deposit, aggressive enemies
    /// </summary>

    public bool targetCircleWanted = true;
    public bool Selectable = true;

    /// <summary>
    /// false - Object is either spawned by map
    /// true - This object was spawned by player.
    /// </summary>
    public bool CreatedByPlayer = true;

    public float fogOfWarSize = 60;
    public List<GameObject> fogOfWarComponentsToDisable = new List<GameObject>();
    public GameObject targetCircle;

    public bool Selected { get; protected set; }

    public int Player;
    public Faction faction;

    public AITaskBase partOfAITask; 

    public bool createdByScript;

    /// <summary>
    /// Captured in Awake, before any movement, as the object's starting transform.
    /// </summary>
    public Vector3 initialPos;
    public Vector3 initialRot;
    public Vector3 initialScale;

    public bool loadedFromSave = false;

    [HideInInspector]
    public bool fogOfWardisabled;

    [HideInInspector]
    public bool fogOfWarVisibleForever;

    public bool debugging;

    public virtual void Awake()
    {
        initialPos = transform.position;
        initialRot = transform.rotation.eulerAngles;
        initialScale = transform.localScale;

        // A circle is created only when none is assigned and one is wanted.
        if (targetCircle == null && targetCircleWanted)
        {
            targetCircle = Instantiate(Resources.Load("Prefabs/targetCircle")) as GameObject;
            targetCircle.transform.parent = transform;
            targetCircle.name = "targetCircle";

            if (GetComponent<MeshRenderer>() != null)
            {
                Bounds r = GetComponent<MeshRenderer>().bounds;
                // The z offset is twice the mean mesh extent: extents 1, 2 and 3 give a mean of 2
                // and an offset of 4, and the far clip plane below then becomes 8.
                targetCircle.transform.localPosition = new Vector3(0, 0, 2 * ((r.extents.x + r.extents.y + r.extents.z) / 3));
                targetCircle.transform.eulerAngles = new Vector3(90, 0, 0);
                targetCircle.GetComponent<Projector>().orthographic = false;
                targetCircle.GetComponent<Projector>().farClipPlane = 2 * targetCircle.transform.localPosition.z;
            }
        }

        Selected = false;
    }

    public virtual void Start()
    {
    
        // Only Unit or Building objects join control groups, and the Contains check stops
        // duplicate entries.
        if ((this is Unit) || (this is Building))
        {
            for (int i = 0; i < partOfControlGroup.Length; i++)
            {
                if (partOfControlGroup[i] == true)
                {
                    if (!(UnitSelection.Instance.controlGroups[i].Contains(this)))
                         UnitSelection.Instance.controlGroups[i].Add(this);
                }
            }
        }
    }

    public virtual void Update()
    {

    }

    public abstract void Select();

    public abstract void Deselect();

    protected void OnSelected()
    {
        if (indicator != null)
            indicator.SetActive(true);

        HighlightUnit(true);

        Selected = true;
    }

    protected void OnDeselected()
    {
        if (indicator != null)
            indicator.SetActive(false);


        HighlightUnit(false);

        Selected = false;
    }

    protected void HighlightUnit(bool enabled)
    {
        if (targetCircle != null)
            targetCircle.SetActive(enabled);
    }
}

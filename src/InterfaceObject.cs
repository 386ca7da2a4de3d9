/*
 * Holds the layout, look and mouse settings of one element of a sprite-atlas interface, and lays
 * out its text as one sprite per glyph. Each property setter, on a real change, calls ReDraw
 * before storing the value; setters that affect layout pass true, so the dirty flag also reaches
 * child objects found by index in the owning group or in mInterface's object list. CalculateText
 * turns the text into InterfaceLetter entries from the atlas's glyph table and keeps them until
 * the text or the dirty state changes. Draw hands the object to its InterfaceRenderer and then
 * clears the flag. Group-type objects clone a template group into a list that SetGroups grows or
 * shrinks, while SetAndDestroy and Destroy take objects out of drawing and out of the shared
 * lists. A comparer orders objects by priority.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class InterfaceObject : MonoBehaviour
{

    /// <summary>
    /// Name of the object.
    /// </summary>
    [SerializeField]
    public string name = "";

    /// <summary>
    /// Number that other objects refer to through ResizeByObject; SetAndDestroy takes down every
    /// object of ResizeType.Object whose ResizeByObject equals it. It starts at -1.
    /// </summary>
    [SerializeField]
    public int nameIndex = -1;

    /// <summary>
    /// Just a number how important this object is.
    /// </summary>
    [SerializeField]
    public int priority = 1;

    /// <summary>
    /// Width of the object
    /// </summary>
    [SerializeField]
    public float width;

    /// <summary>
    /// Height of the object.
    /// </summary>
    [SerializeField]
    public float height;

    /// <summary>
    /// Text contained of the object.
    /// </summary>
    [SerializeField]
    private string text = "";

    /// <summary>
    /// Scale of the object ( same as size ).
    /// </summary>
    [SerializeField]
    private float scale = 1;

    /// <summary>
    /// Size of the object ( same as scale ).
    /// </summary>
    [SerializeField]
    private float size = 1;

    /// <summary>
    /// Size of the object ( the object is only rescaled towards up ).
    /// </summary>
    [SerializeField]
    private Vector3 scaledSize = Vector3.zero;

    /// <summary>
    /// Position of the object.
    /// </summary>
    [SerializeField]
    private Vector3 position = Vector3.zero;

    /// <summary>
    /// Offset of the object ( the object is "moved" by that offset ).
    /// </summary>
    [SerializeField]
    private Vector3 offset = Vector3.zero;

    /// <summary>
    /// Name of the atlas texture.
    /// </summary>
    [SerializeField]
    private string atlasName = "";

    /// <summary>
    /// Name of the sprite in the atlas texture.
    /// </summary>
    [SerializeField]
    private string spriteName = "";

    /// <summary>
    /// Name of the hovering sprite in the atlas texture ( hoverSprite is used also as the pressed down sprite for the button ).
    /// </summary>
    [SerializeField]
    private string hoverSpriteName = "";

    /// <summary>
    /// Name of the down sprite in the atlas texture ( downSprite is used also as the pressed down sprite for the button ).
    /// </summary>
    [SerializeField]
    private string downSpriteName = "";

    /// <summary>
    /// Color of the object.
    /// </summary>
    [SerializeField]
    private Color color = Color.white;

    /// <summary>
    /// Tooltip shown under the object cursor.
    /// </summary>
    [SerializeField]
    public string tooltip = "";

    /// <summary>
    /// Check if the object is center of the object, only for type object. If not, its top-left based.
    /// </summary>
    [SerializeField]
    private bool center;

    /// <summary>
    /// Position reset after maximize ( it is only as mark not used in calculations for now ).
    /// </summary>
    [SerializeField]
    private bool fixedPosition;

    [SerializeField]
    public float angle;

    /// <summary>
    /// Compared with other objects' nameIndex, not with their list position, when SetAndDestroy
    /// looks for dependents.
    /// </summary>
    [SerializeField]
    private int resizeByObject = -1;

    [SerializeField]
    private string resizeByObjectName = "";

    [SerializeField]
    public BoxCollider boxCollider;

    [SerializeField]
    public bool fakeButton = false;
    [SerializeField]
    public bool rightMouseClick = false;
    [SerializeField]
    public bool rightMouseHold = false;
    [SerializeField]
    public bool leftMouseHold = false;

    /// <summary>
    /// Pointer to the master interface class
    /// </summary>
    [SerializeField]
    public Interface mInterface;

    /// <summary>
    /// type of the object , could be button , object or text for now
    /// </summary>
    [SerializeField]
    private InterfaceType type;

    [SerializeField]
    private ResizeType resizeType;

    [SerializeField]
    private bool resizeByGroupObject;

    /// <summary>
    /// Chooses the list that childs indexes into: group.interfaceObjects when true,
    /// mInterface.interfaceObjects when false. FadeInOut and SetActive pass nothing on to children
    /// while it is set.
    /// </summary>
    [SerializeField]
    public bool partOfGroup;

    /// <summary>
    /// For an object inside a group, the group that holds it; for a Group-type object, the template
    /// that AddANewGroup clones and that SetAndDestroy, FadeInOut and SetActive reach into.
    /// </summary>
    [SerializeField]
    public InterfaceGroup group;

    [SerializeField]
    private bool active = true;

    /// <summary>
    /// If not default it can be changed for a specific gameobject( for custom resizing only from X or Y ),, can be used for other things to improve custom positioning
    /// </summary>
    [SerializeField]
    private int borderLeft;

    [SerializeField]
    private int borderRight;

    [SerializeField]
    private int borderUp;

    [SerializeField]
    private int borderDown;

    [SerializeField]
    private bool useAdditionalRenderer;

    [SerializeField]
    private int additionalRenderer;

    [SerializeField]
    public bool fakeButtonSolid;

    /// <summary>
    /// Indexes, not references, of child objects, walked by ReDraw, FadeInOut and SetActive.
    /// Removing or reordering entries in the list they index into changes which objects they reach.
    /// </summary>
    [SerializeField]
    public List<int> childs = new List<int>();

    /// <summary>
    /// Clones of the template group. Clone starts the copy with an empty list, and SetGroups sets
    /// its length.
    /// </summary>
    [SerializeField]
    public List<InterfaceGroup> groups = new List<InterfaceGroup>();

    [System.NonSerialized]
    public float generationSize;

    /// <summary>
    /// Text as of the last full layout; CalculateText compares it with text to decide whether to
    /// rebuild letters.
    /// </summary>
    [System.NonSerialized]
    public string oldText = "";

    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            if (text != value)
            {
                ReDraw();
                text = value;
            }
            // The layout runs whenever a renderer is attached, even if the value was unchanged; an
            // unchanged text is then rebuilt only if reDraw or forceTextCalculation is set.
            if (renderer != null)
                CalculateText(ref renderer.atlas);
        }
    }

    /// <summary>
    /// Like every setter here, this one acts only on a real change. Setters that affect layout pass
    /// true to ReDraw so children are marked too; setters that only affect looks pass nothing.
    /// </summary>
    public float Scale
    {
        get
        {
            return scale;
        }
        set
        {
            if (scale != value)
            {
                ReDraw(true);
                scale = value;
            }
        }
    }

    public float Size
    {
        get
        {
            return size;
        }
        set
        {
            if (size != value)
            {
                ReDraw(true);
                size = value;
            }
        }
    }

    public Vector3 ScaledSize
    {
        get
        {
            return scaledSize;
        }
        set
        {
            if (scaledSize != value)
            {
                ReDraw(true);
                scaledSize = value;
            }
        }
    }

    public Vector3 Position
    {
        get
        {
            return position;
        }
        set
        {
            if (position != value)
            {
                ReDraw(true);
                position = value;
            }
        }
    }

    /// <summary>
    /// Width of the widest line and the height spanned by the rows below the first, both in scaled
    /// units, set by CalculateText.
    /// </summary>
    [System.NonSerialized]
    public Vector2 textSize = Vector2.zero;

    public Vector3 Offset
    {
        get
        {
            return offset;
        }
        set
        {
            if (offset != value)
            {
                ReDraw(true);
                offset = value;
            }
        }
    }

    public bool Center
    {
        get
        {
            return center;
        }
        set
        {
            if (center != value)
            {
                ReDraw();
                center = value;
            }
        }
    }

    public bool FixedPosition
    {
        get
        {
            return fixedPosition;
        }
        set
        {
            if (fixedPosition != value)
            {
                ReDraw(true);
                fixedPosition = value;
            }
        }
    }

    [System.NonSerialized]
    public int index = -1;

    [System.NonSerialized]
    public List<int> indexes = new List<int>();

    [System.NonSerialized]
    private float resolution;

    public float Resolution
    {
        get
        {
            return resolution;
        }
        set
        {
            if (resolution != value)
            {
                ReDraw();
                resolution = value;
            }
        }
    }

    [System.NonSerialized]
    private Vector2 customScale = Vector2.zero;

    public Vector2 CustomScale
    {
        get
        {
            return customScale;
        }
        set
        {
            if (customScale != value)
            {
                ReDraw();
                customScale = value;
            }
        }
    }

    public string AtlasName
    {
        get
        {
            return atlasName;
        }
        set
        {
            if (atlasName != value)
            {
                ReDraw();
                atlasName = value;
            }
        }
    }

    public string SpriteName
    {
        get
        {
            return spriteName;
        }
        set
        {
            if (spriteName != value)
            {
                ReDraw();
                spriteName = value;
                // Dropping the cached sprite and the not-found mark lets the sprite be looked up
                // again under the new name.
                sprite = null;
                cantFindSprite = false;
            }
        }
    }

    public string HoverSpriteName
    {
        get
        {
            return hoverSpriteName;
        }
        set
        {
            if (hoverSpriteName != value)
            {
                ReDraw();
                hoverSpriteName = value;
                hoverSprite = null;
                cantFindHoverSprite = false;
            }
        }
    }

    public string DownSpriteName
    {
        get
        {
            return downSpriteName;
        }
        set
        {
            if (downSpriteName != value)
            {
                ReDraw();
                downSpriteName = value;
                downSprite = null;
                cantFindDownSprite = false;
            }
        }
    }

    public Color Color
    {
        get
        {
            return color;
        }
        set
        {
            if (color != value)
            {
                ReDraw();
                color = value;
            }
        }
    }

    [System.NonSerialized]
    public Color defaultColor = Color.white;

    [System.NonSerialized]
    private AtlasSprite sprite;

    [System.NonSerialized]
    private AtlasSprite hoverSprite;

    [System.NonSerialized]
    private AtlasSprite downSprite;

    [System.NonSerialized]
    private ButtonState buttonState;

    public AtlasSprite Sprite
    {
        get
        {
            return sprite;
        }
        set
        {
            if (sprite != value)
            {
                ReDraw();
                sprite = value;
            }

            // Assigning any non-null sprite, even the one already cached, clears the not-found
            // mark.
            if (cantFindSprite && sprite != null)
                cantFindSprite = false;
        }
    }

    public AtlasSprite HoverSprite
    {
        get
        {
            return hoverSprite;
        }
        set
        {
            if (hoverSprite != value)
            {
                ReDraw();
                hoverSprite = value;
            }

            if (cantFindHoverSprite && hoverSprite != null)
                cantFindHoverSprite = false;
        }
    }

    public AtlasSprite DownSprite
    {
        get
        {
            return downSprite;
        }
        set
        {
            if (downSprite != value)
            {
                ReDraw();
                downSprite = value;
            }
            if (cantFindDownSprite && downSprite != null)
                cantFindDownSprite = false;
        }
    }

    public ButtonState ButtonState
    {
        get
        {
            return buttonState;
        }
        set
        {
            if (buttonState != value)
            {
                ReDraw();
                buttonState = value;
            }
        }
    }

    public InterfaceType Type
    {
        get
        {
            return type;
        }
        set
        {
            if (type != value)
            {
                ReDraw();
                type = value;
            }
        }
    }

    public ResizeType ResizeType
    {
        get
        {
            return resizeType;
        }
        set
        {
            if (resizeType != value)
            {
                ReDraw(true);
                resizeType = value;
            }
        }
    }

    public int ResizeByObject
    {
        get
        {
            return resizeByObject;
        }
        set
        {
            if (resizeByObject != value)
            {
                ReDraw(true);
                resizeByObject = value;
            }
        }
    }

    public string ResizeByObjectName
    {
        get
        {
            return resizeByObjectName;
        }
        set
        {
            if (resizeByObjectName != value)
            {
                ReDraw(true);
                resizeByObjectName = value;
            }
        }
    }

    public bool ResizeByGroupObject
    {
        get
        {
            return resizeByGroupObject;
        }
        set
        {
            if (resizeByGroupObject != value)
            {
                ReDraw(true);
                resizeByGroupObject = value;
            }
        }
    }

    public bool Active
    {
        get
        {
            return active;
        }
        set
        {
            if (active != value)
            {
                ReDraw(true);
                active = value;
            }
        }
    }

    [System.NonSerialized]
    public bool mouseOver;

    public int BorderLeft
    {
        get
        {
            return borderLeft;
        }
        set
        {
            if (borderLeft != value)
            {
                ReDraw(true);
                borderLeft = value;
            }
        }
    }

    public int BorderRight
    {
        get
        {
            return borderRight;
        }
        set
        {
            if (borderRight != value)
            {
                ReDraw(true);
                borderRight = value;
            }
        }
    }

    public int BorderUp
    {
        get
        {
            return borderUp;
        }
        set
        {
            if (borderUp != value)
            {
                ReDraw(true);
                borderUp = value;
            }
        }
    }

    public int BorderDown
    {
        get
        {
            return borderDown;
        }
        set
        {
            if (borderDown != value)
            {
                ReDraw(true);
                borderDown = value;
            }
        }
    }

    /// <summary>
    /// One entry per visible glyph from the last layout; it stays null until CalculateText first
    /// runs.
    /// </summary>
    [System.NonSerialized]
    public System.Collections.Generic.List<InterfaceLetter> letters;

    public bool UseAdditionalRenderer
    {
        get
        {
            return useAdditionalRenderer;
        }
        set
        {
            if (useAdditionalRenderer != value)
            {
                ReDraw();
                useAdditionalRenderer = value;
            }
        }
    }

    public int AdditionalRenderer
    {
        get
        {
            return additionalRenderer;
        }
        set
        {
            if (additionalRenderer != value)
            {
                ReDraw();
                additionalRenderer = value;
            }
        }
    }

    /// <summary>
    /// Dirty flag set by ReDraw and thus by every setter, and cleared by Draw unless a forced text
    /// layout is pending. CalculateText with force rebuilds letters while it is set.
    /// </summary>
    [System.NonSerialized]
    public bool reDraw = true;

    [System.NonSerialized]
    public InterfaceRenderer renderer;

    [System.NonSerialized]
    public bool fixCenterForCustomScale;

    /// <summary>
    /// Atlas row height times ScaledSize.y, refreshed on each full text layout.
    /// </summary>
    [System.NonSerialized]
    public float rowHeight;

    public Pressed pressed;
    public PressedWithParameter pressedWithParameter;
    [System.NonSerialized]
    public object delegateParameter;
    /// <summary>
    /// Set by SetAndDestroy; its walk over mInterface's objects skips entries that already have it.
    /// </summary>
    [System.NonSerialized]
    public bool destroy = false;

    /// <summary>
    /// Not-found marks for the three sprite names. The name setters reset them, and so do the
    /// sprite setters when given a non-null value.
    /// </summary>
    [System.NonSerialized]
    public bool cantFindSprite;

    [System.NonSerialized]
    public bool cantFindHoverSprite;

    [System.NonSerialized]
    public bool cantFindDownSprite;

    [System.NonSerialized]
    public InterfaceObject parentObject;

    /// <summary>
    /// Only a Group-type object can add groups: it clones its template group and appends the copy.
    /// Any other type logs an error and returns null without touching groups, so SetGroups cannot
    /// grow the list for such an object.
    /// </summary>
    public InterfaceGroup AddANewGroup()
    {
        if (Type == InterfaceType.Group)
        {
            InterfaceGroup newGroup = group.Clone();
            groups.Add(newGroup);
            return newGroup;
        }

        Debug.LogError("This object type is not InterfaceType.Group!");
        return null;
    }

    /// <summary>
    /// Most values are copied through the property setters, so the copy starts marked for redraw.
    /// childs, group, index and the pressed handlers are not copied, and the copy is not added to
    /// mInterface's lists here.
    /// </summary>
    public InterfaceObject Clone()
    {
        // The new GameObject takes its name from this object's name field and its world position
        // from this transform; no parent is set.
        GameObject newObject = new GameObject()
        {
            name = this.name,
            transform =
            {
                position = this.transform.position,
            }
        };
        InterfaceObject newInterface = newObject.AddComponent<InterfaceObject>();
        newInterface.name = name;
        newInterface.nameIndex = nameIndex;
        newInterface.priority = priority;
        newInterface.Scale = Scale;
        newInterface.Size = Size;
        newInterface.ScaledSize = ScaledSize;
        newInterface.Position = Position;
        newInterface.Offset = Offset;
        newInterface.width = width;
        newInterface.height = height;
        newInterface.angle = angle;
        newInterface.BorderLeft = BorderLeft;
        newInterface.BorderRight = BorderRight;
        newInterface.BorderUp = BorderUp;
        newInterface.BorderDown = BorderDown;
        
        newInterface.AtlasName = AtlasName;
        newInterface.SpriteName = SpriteName;
        newInterface.DownSpriteName = DownSpriteName;
        newInterface.HoverSpriteName = HoverSpriteName;
        newInterface.Color = Color;
        newInterface.defaultColor = defaultColor;

        newInterface.mInterface = mInterface;
        newInterface.Center = Center;
        // Text is copied while the copy has no renderer yet, so no layout runs here. The copy's
        // oldText is empty, so its first CalculateText on non-empty text rebuilds letters.
        newInterface.Text = Text;
        newInterface.Type = Type;
        newInterface.Active = Active;
        newInterface.fakeButton = fakeButton;
        newInterface.rightMouseClick = rightMouseClick;
        newInterface.rightMouseHold = rightMouseHold;
        newInterface.leftMouseHold = leftMouseHold;
        newInterface.tooltip = tooltip;
        newInterface.ResizeType = this.ResizeType;
        newInterface.ResizeByObject = ResizeByObject;
        newInterface.ResizeByObjectName = ResizeByObjectName;
        newInterface.ResizeByGroupObject = ResizeByGroupObject;
        newInterface.partOfGroup = partOfGroup;

        // The copy shares this object's renderer and takes its layer.
        newInterface.renderer = renderer;
        newInterface.gameObject.layer = this.gameObject.layer;
        newInterface.UseAdditionalRenderer = UseAdditionalRenderer;
        newInterface.AdditionalRenderer = AdditionalRenderer;

        // A fresh list keeps the copy from sharing clone groups with this object.
        newInterface.groups = new List<InterfaceGroup>();

        // A copy of a button gets a collider like the original's, which the mouse finds it by (MouseRay).
        if (boxCollider != null)
        {
            newInterface.boxCollider = newObject.AddComponent<BoxCollider>();
            newInterface.boxCollider.size = boxCollider.size;
            newInterface.boxCollider.center = boxCollider.center;
        }

        return newInterface;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="children"></param>
    public void ReDraw(bool children = false)
    {
        // With children true, each child found through childs gets ReDraw(true) in turn, so the
        // flag spreads down the whole tree of childs.
        reDraw = true;
        if (children)
        {
            // if group and has group children
            if (partOfGroup)
            {
                for (int i = 0; i < childs.Count; i++)
                {
                    // Child indexes at or beyond the list size are skipped silently. Negative
                    // indexes are skipped as well.
                    if (childs[i] >= 0 && childs[i] < group.interfaceObjects.Count)
                    {
                        InterfaceObject child = group.interfaceObjects[childs[i]];
                        if (child != null)
                        {
                            child.ReDraw(true);
                        }
                    }
                }
                // Returning here means an object inside a group never reaches the Group-type step
                // below.
                return;
            }
            else if (childs.Count > 0)
            {
                for (int i = 0; i < childs.Count; i++)
                {
                    if (childs[i] >= 0 && childs[i] < mInterface.interfaceObjects.Count)
                    {
                        InterfaceObject child = mInterface.interfaceObjects[childs[i]];
                        if (child != null)
                        {
                            child.ReDraw(true);
                        }
                    }
                }
            }

            // Members of clone groups get only the flag itself, with no recursive ReDraw, so their
            // own children are not reached through this path.
            if (type == InterfaceType.Group)
            {
                // if master has local groups and thus children
                foreach (InterfaceGroup cloneGroup in groups)
                {
                    foreach (InterfaceObject obj in cloneGroup.interfaceObjects)
                    {
                        obj.reDraw = true;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Marks this object destroyed and removes it from the renderer, then does the same to
    /// dependents: objects in the same list whose ResizeType is Object and whose ResizeByObject
    /// equals this nameIndex, and, for a Group-type object, every member of its template group. It
    /// takes nothing out of any list; Destroy does that.
    /// </summary>
    public void SetAndDestroy()
    {
        if (renderer != null)
            renderer.RemoveObject(this);

        // The flag is set before the walk so that, in mInterface's list, this object is passed
        // over even if it matches its own nameIndex.
        destroy = true;
        if (partOfGroup)
        {
            for (int i = 0; i < group.interfaceObjects.Count; i++)
            {
                InterfaceObject obj = group.interfaceObjects[i];
                if (obj.ResizeType == ResizeType.Object && obj.ResizeByObject == nameIndex)
                    obj.SetAndDestroy();
            }
        }
        else
        {
            for (int i = 0; i < mInterface.interfaceObjects.Count; i++)
            {
                InterfaceObject obj = mInterface.interfaceObjects[i];
                if (obj.ResizeType == ResizeType.Object && obj.ResizeByObject == nameIndex && !obj.destroy)
                    obj.SetAndDestroy();
            }
        }

        if (Type == InterfaceType.Group)
        {
            for (int i = 0; i < group.interfaceObjects.Count; i++)
            {
                group.interfaceObjects[i].SetAndDestroy();
            }
        }
    }

    /// <summary>
    /// Takes this object out of the renderer, its group's list, and mInterface's button and object
    /// lists, leaving its GameObject in place. Later entries in mInterface.interfaceObjects shift
    /// down by one, which changes what stored childs indexes point to.
    /// </summary>
    public void Destroy()
    {
        if (renderer != null)
            renderer.RemoveObject(this);

        if (partOfGroup && group != null)
            group.interfaceObjects.Remove(this);
        mInterface.buttons.Remove(this);
        mInterface.interfaceObjects.Remove(this);
    }

    /// <summary>
    /// Resizes groups to amount, with negatives treated as 0. Example: 5 groups and amount 2 tear
    /// down groups 2, 3 and 4 and remove three entries; 2 groups and amount 5 call AddANewGroup
    /// three times.
    /// </summary>
    public void SetGroups(int amount, bool debug = false)
    {
        if (amount < 0)
            amount = 0;

        if (groups.Count == amount)
            return;

        if (groups.Count > amount)
        {
            int removeRange = groups.Count - amount;
            InterfaceGroup gr = null;
            List<UnityEngine.GameObject> objs = new List<UnityEngine.GameObject>();
            for (int p = amount; p < this.groups.Count; p++)
            {
                gr = this.groups[p];
                if (gr == null)
                    continue;
                if (gr.gameObject)
                    objs.Add(gr.gameObject);
                // The update step cancels out, so i stays 0 and each pass takes the first member.
                // The loop ends once Destroy has removed every member, which it does for members
                // with partOfGroup set and gr as their group.
                for (int i = 0; i < gr.interfaceObjects.Count; i--, i++)
                {
                    InterfaceObject o = gr.interfaceObjects[i];
                    if (o.gameObject)
                        objs.Add(o.gameObject);
                    o.Destroy();
                }
            }
            // GameObjects are destroyed only after every member is detached; Unity's implicit bool
            // checks above skip null or already destroyed objects.
            for (int i = 0; i < objs.Count; i++)
            {
                if (objs[i] != null)
                    GameObject.Destroy(objs[i]);
            }
            objs.Clear();
            // Entries are removed only after teardown, so the loop above can still read the groups
            // past amount.
            groups.RemoveRange(amount, removeRange);
        }
        else
        {
            int addRange = amount - groups.Count;
            for (int p = 0; p < addRange; p++)
                AddANewGroup();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="children"></param>
    public void FadeInOut(float percentage, bool children = false)
    {
        // Scales every channel of defaultColor, alpha included: 0.5 on white gives (0.5, 0.5, 0.5,
        // 0.5), 0 makes it fully transparent and 1 restores it. Children follow only for an object
        // not in a group; negative childs entries are skipped, and group members are faded without
        // reaching their own children.
        Color = defaultColor * percentage;
        if (children && !partOfGroup)
        {
            for (int i = 0; i < childs.Count; i++)
            {
                int child = childs[i];
                if (child >= 0)
                    mInterface.interfaceObjects[child].FadeInOut(percentage, children);
            }
            if (Type == InterfaceType.Group)
            {
                if (group != null)
                {
                    for (int i = 0; i < group.interfaceObjects.Count; i++)
                    {
                        group.interfaceObjects[i].FadeInOut(percentage, false);
                    }
                }

                for (int g = 0; g < groups.Count; g++)
                {
                    InterfaceGroup grp = groups[g];
                    for (int i = 0; i < grp.interfaceObjects.Count; i++)
                    {
                        grp.interfaceObjects[i].FadeInOut(percentage, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="children"></param>
    public void SetActive(bool value, bool children = false)
    {
        // Active goes through its setter, so a change marks this object and its children for
        // redraw even when children is false. Children are handled as in FadeInOut, except that
        // groups get InterfaceGroup.SetActive with the children flag.
        Active = value;
        if (children && !partOfGroup)
        {
            for (int i = 0; i < childs.Count; i++)
            {
                int child = childs[i];
                if (child >= 0)
                    mInterface.interfaceObjects[child].SetActive(value, children);
            }
            if (Type == InterfaceType.Group)
            {
                if (group != null)
                {
                    group.SetActive(value, children);
                }

                for (int g = 0; g < groups.Count; g++)
                {
                    groups[g].SetActive(value, children);
                }
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="atlas"></param>
    /// <returns></returns>
    public int CalculateText(ref Atlas atlas, bool force = true)
    {
        // An inactive object returns 0 and leaves letters and oldText as they were.
        if (!Active)
        {
            return 0;
        }

        // if we have text and still not calculated
        if (Text.Length > 0)
        {
            // Rebuilds when forced, when text differs from the last laid-out text, or when force
            // is set and the object is dirty; otherwise the cached letter count is returned. The
            // length test is a quick check before the full string comparison.
            if (forceTextCalculation || (oldText.Length != this.text.Length || (!oldText.Equals(this.text)) || (force && reDraw)))
            {
                if (letters == null)
                    letters = new System.Collections.Generic.List<InterfaceLetter>();
                else
                    ReturnTextToPoolAndClear();
            }
            else
                return letters.Count;
        }
        else if (Text.Length == 0)
        {
            // Empty text clears letters and returns 0 without updating oldText, textSize or
            // rowHeight.
            if (letters == null)
                letters = new System.Collections.Generic.List<InterfaceLetter>();
            else
                ReturnTextToPoolAndClear();
            return 0;
        }

        // Cleared before layout so that the next Draw can clear reDraw again.
        forceTextCalculation = false;

        // Only \r\n and \n split lines; a lone \r stays in its line and is later dropped as a byte
        // under 32. A trailing newline leaves an empty last line that still adds a row.
        List<string> lines = new List<string>(Text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None));
        rowHeight = atlas.rowHeight * ScaledSize.y;
        // Each line sits rowHeight below the previous one, starting at +rowHeight: with rowHeight
        // 20 and three lines the rows sit at 20, 0 and -20, the offset ends at -40, and textSize.y
        // becomes 40.
        float rowHeightOffset = rowHeight;
        int calcIndex = 0;

        // Latin-1 gives one byte per character, so btext[z] lines up with lines[i][z] and each
        // byte indexes atlas.letters directly.
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("iso-8859-1");
        textSize = new Vector2(0f, 0f);

        for (int i = 0; i < lines.Count; i++)
        {
            byte[] btext = enc.GetBytes(lines[(i)]);
            float textWidthOffset = 0;
            for (int z = 0; z < lines[i].Length; z++)
            {
                // Bytes under 32, such as tab, are dropped with no advance; a space moves the pen
                // by its glyph's xAdvance but adds no letter.
                if (btext[z] >= 32)
                {
                    int tsprite = atlas.letters[btext[z]];
                    if (btext[z] != 32)
                    {
                        letters.Add(new InterfaceLetter());
                        // calcIndex always equals the index of the entry just added, since letters
                        // was emptied before the layout began.
                        InterfaceLetter letter = letters[calcIndex];
                        SpriteInfo info = atlas.sprites[tsprite].spriteInfo;
                        // Letter positions are glyph centers: with ScaledSize.x 2, offSet.x 1,
                        // size.x 10 and the pen at 0, x is 2 + 10 = 12, and an xAdvance of 11 then
                        // moves the pen to 22.
                        float offsetx = (info.offSet.x * ScaledSize.x) + (info.size.x * ScaledSize.x) / 2f;
                        letter.position.x = textWidthOffset + offsetx;
                        // The glyph's vertical offset and half its height are subtracted from the
                        // row's offset, both scaled by ScaledSize.y.
                        letter.position.y = rowHeightOffset - (info.offSet.y * ScaledSize.y) - (info.size.y * ScaledSize.y) / 2f;
                        letter.color = Color.white;
                        letter.sprite = tsprite;
                        textWidthOffset += info.xAdvance * ScaledSize.x;
                        calcIndex++;
                    }
                    else
                        textWidthOffset += atlas.sprites[tsprite].spriteInfo.xAdvance * ScaledSize.x;
                }
            }
            // textSize.x keeps the pen advance of the widest line.
            if (textSize.x < textWidthOffset)
                textSize.x = textWidthOffset;

            rowHeightOffset -= rowHeight;
        }
        textSize.y = -rowHeightOffset;
        oldText = Text;

        return letters.Count;
    }

    /// <summary>
    /// Calls renderer.RemoveObject with no null check, so renderer must be set whenever existing
    /// letters are rebuilt or cleared.
    /// </summary>
    public void ReturnTextToPoolAndClear()
    {
        // remove from draw
        renderer.RemoveObject(this);
        letters.Clear();
    }

    /// <summary>
    /// reDraw stays set while forceTextCalculation is pending, so the object remains marked dirty
    /// for the next pass.
    /// </summary>
    public void Draw()
    {
        if (renderer != null)
            renderer.DrawObject(this, false);

        if (!forceTextCalculation)
            reDraw = false;
    }

    public void ClearDraw()
    {
        if (renderer != null)
            renderer.RemoveObject(this);
    }

    /// <summary>
    /// Makes the next CalculateText rebuild letters whatever the text or force; that layout resets
    /// it.
    /// </summary>
    [System.NonSerialized]
    public bool forceTextCalculation;

    /// <summary>
    /// Signatures of the pressed and pressedWithParameter handlers; this class neither calls nor
    /// clones them.
    /// </summary>
    public delegate void Pressed();
    public delegate void PressedWithParameter(object delegateObject);
};


/// <summary>
/// Objects are compared by priority on every call.
/// Equal priorities return 1, so an object is inserted before those of its priority.
/// </summary>
public class InterfaceObjectCompareClass : IComparer<InterfaceObject>
{
    /// <summary>
    /// Written on each Compare call and read only within it.
    /// </summary>
    private int x = -1;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="thisInterfaceObject"></param>
    /// <param name="thatInterfaceObject"></param>
    /// <returns></returns>
    public int Compare(InterfaceObject thisInterfaceObject, InterfaceObject thatInterfaceObject)
    {
        // The priority of the first object is read on every call.
        x = thisInterfaceObject.priority;
        // Lower priority sorts first. The result is never 0, even when an object is compared with
        // itself.
        int y = thatInterfaceObject.priority;

        if (x == y)
            return 1;
        if (x < y)
            return -1;
        return 1;
    }
}


/// <summary>
/// One laid-out glyph. CalculateText sets sprite to an index into the atlas's sprites, position to
/// the glyph's center relative to the object's text origin, and color to white.
/// </summary>
public class InterfaceLetter
{
    public int sprite;

    public UnityEngine.Vector3 worldPosition = UnityEngine.Vector3.zero;

    public UnityEngine.Vector2 position = UnityEngine.Vector2.zero;

    public UnityEngine.Vector2 size = UnityEngine.Vector2.one;

    public int index = -1;

    public Color color = UnityEngine.Color.white;


}

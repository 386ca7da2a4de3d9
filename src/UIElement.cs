using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Old UI created objects to draw, they are stored in a list the sprite manager draws.
/// </summary>
[Serializable]
public class UIElement
{
    /// <summary>
    /// Flag shown for the sprite manager's use; this class never reads it.
    /// </summary>
    public bool active = true;

    /// <summary>
    /// Quads for this element, read by the sprite manager for drawing.
    /// </summary>
    public List<HGUIElement> guiElements = new List<HGUIElement>();

    protected UIManager uiManager;

    public UIElement(){}

    public UIElement(UIManager uUIManager)
    {
        this.uiManager = uUIManager;
    }

    public virtual void Initialize(UIManager uUIManager)
    {
        uiManager = uUIManager;
    }

    /// <summary>
    /// Adds a new gui element to the list of elements to be draw.
    /// </summary>
    /// <param name="sprite">Sprite index in atlas.</param>
    /// <param name="position">World position.</param>
    /// <param name="depth">Depth of the object.</param>
    /// <param name="size">Size of the object.</param>
    /// <param name="color">Color of the sprite.</param>
    /// <returns></returns>
    public virtual HGUIElement AddGuiElement(string sprite, Vector2? position = null, float depth = 0f, Vector2? size = null, Color? color = null)
    {
        // Nullable parameters give the defaults: the origin, unit size and white.
        if (position == null)
            position = Vector2.zero;

        if (size == null)
            size = Vector2.one;

        if (color == null)
            color = Color.white;

        guiElements.Add(new HGUIElement());
        HGUIElement guiElement = guiElements[guiElements.Count - 1];
        guiElement.position = position.Value;
        guiElement.depth = depth;
        guiElement.size = size.Value;
        guiElement.color = color.Value;
        // This is -1 when no sprite has that name.
        guiElement.sprite = uiManager.sprites.FindIndex(m => m.name == sprite);

        return guiElement;
    }

    public virtual void Update()
    {
        
    }
}

public class HGUIElement
{
    public float depth;

    /// <summary>
    /// Index into the manager's sprite list, or -1 when not found.
    /// </summary>
    public int sprite;

    public Vector2 position = Vector2.zero;

    public Vector2 size = Vector2.one;

    public Color color = Color.white;
}

/*
 * Builds a top-bar display of three slots (food, coins and population cap), each made of a sprite
 * icon and a text label that starts at "0". The sprites go to the UI manager and the labels to the
 * font manager. Start finds both managers, then places each slot at the same screen corner, offset
 * sideways by whole slot widths. The texts list keeps the labels in slot order (food at 0, coins
 * at 1, popcap at 2), so code that updates them has to index them in that order.
 */
using System.Collections.Generic;

using UnityEngine;

//makes sure that needed components are always added
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(UIManager))]

public class GUIInterface : MonoBehaviour
{

    //The managers that takes care of rendering the textures and regular
    [SerializeField]
    public UIManager uiManager;
    public UIManager fontManager;

    public LevelObjectives levelObjectives;
    ObjectiveGUI objectiveGUI;

    public List<TextElement> texts = new List<TextElement>();
    public List<UIElement> GUIIElements = new List<UIElement>();
    public List<string> TextList = new List<string>();

    public float rowHeight;

    int objNmbr;

    void Start()
    {

        // The manager is looked up in turn from the serialized field, then from this object, then
        // from GameData. Logging an error does not end Start, so the lines after it still use the
        // manager.
        if (uiManager == null)
        {
            uiManager = GetComponent<UIManager>();
        }
        if (uiManager == null)
        {
            uiManager = GameData.uiManager;
        }
        if (uiManager == null)
        {
            Debug.LogError("No ui manager was found");
        }

        if (fontManager == null)
        {
            fontManager = GameData.fontManager;
        }
        if (fontManager == null)
        {
            Debug.LogError("No font manager was found");
        }

        // The anchor point takes x from screenStart and y from screenEnd.
        Vector2 screenStart = new Vector2(uiManager.screenStart.x, uiManager.screenEnd.y);
        // Labels are raised by half of the font manager's row height.
        rowHeight = fontManager.rowHeight / 2;

        GUIIElements.Add(new UIElement(uiManager));
        UIElement tempUI = GUIIElements[(GUIIElements.Count) - 1];
        HGUIElement tempHGUI = tempUI.AddGuiElement("food", screenStart);
        // The icon is moved right by half its sprite width and down by half its sprite height from
        // the anchor.
        tempHGUI.position.x += uiManager.sprites[tempHGUI.sprite].spriteInfo.size.x / 2;
        tempHGUI.position.y -= uiManager.sprites[tempHGUI.sprite].spriteInfo.size.y / 2;
        uiManager.AddUIElement(tempUI);

        Vector2 rowSize = uiManager.sprites[tempHGUI.sprite].spriteInfo.size;
        // Each slot is eight icon widths wide. For example, a 32-wide sprite gives 256, which puts
        // the coins icon 256 and the popcap icon 512 to the right of the food icon.
        float slotWidth = uiManager.sprites[tempHGUI.sprite].spriteInfo.size.x * 8;
        //Text
        texts.Add(new TextElement());
        TextElement tempText = texts[texts.Count - 1];
        tempText.text = "0";
        tempText.position = tempHGUI.position;
        // The label starts from the icon's position and moves right by about half the icon width
        // (width / 1.9) and up by rowHeight.
        tempText.position.x += uiManager.sprites[tempHGUI.sprite].spriteInfo.size.x / 1.9f;
        tempText.position.y += rowHeight;
        fontManager.AddUIElement(tempText);

        //Coins
        GUIIElements.Add(new UIElement(uiManager));
        tempUI = GUIIElements[(GUIIElements.Count) - 1];
        tempHGUI = tempUI.AddGuiElement("coins", screenStart);
        // This is the same layout as food, shifted one slot width to the right.
        tempHGUI.position.x += uiManager.sprites[tempHGUI.sprite].spriteInfo.size.x / 2 + slotWidth;
        tempHGUI.position.y -= uiManager.sprites[tempHGUI.sprite].spriteInfo.size.y / 2;
        uiManager.AddUIElement(tempUI);
        //Text
        texts.Add(new TextElement());
        tempText = texts[texts.Count - 1];
        tempText.text = "0";
        tempText.position = tempHGUI.position;
        tempText.position.x += uiManager.sprites[tempHGUI.sprite].spriteInfo.size.x / 1.9f;
        tempText.position.y += rowHeight;
        fontManager.AddUIElement(tempText);

        //PopCap
        GUIIElements.Add(new UIElement(uiManager));
        tempUI = GUIIElements[(GUIIElements.Count) - 1];
        tempHGUI = tempUI.AddGuiElement("popcap", screenStart);
        // Popcap sits two slot widths to the right.
        tempHGUI.position.x += uiManager.sprites[tempHGUI.sprite].spriteInfo.size.x / 2 + slotWidth * 2;
        tempHGUI.position.y -= uiManager.sprites[tempHGUI.sprite].spriteInfo.size.y / 2;
        uiManager.AddUIElement(tempUI);
        //Text
        texts.Add(new TextElement());
        tempText = texts[texts.Count - 1];
        tempText.text = "0";
        tempText.position = tempHGUI.position;
        tempText.position.x += uiManager.sprites[tempHGUI.sprite].spriteInfo.size.x / 1.9f;
        tempText.position.y += rowHeight;
        fontManager.AddUIElement(tempText);
    }
}

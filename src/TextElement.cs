/*
 * Keeps a list of per-glyph draw elements in step with a text string for the UIManager-based UI.
 * Initialize builds the glyphs once. Update then moves them when newPosition is set, and rebuilds
 * them whenever text differs from the last text it built. Glyph sprites come from the UIManager's
 * byte-to-sprite table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Draws text with updating. Only for old UI system.
/// </summary>
public class TextElement : UIElement
{
    public List<SpriteInfo> letters = new List<SpriteInfo>();

    /// <summary>
    /// The sum of advances, plus each glyph's centre correction, across all lines.
    /// </summary>
    public float width;

    public string text = "";

    public string oldText = "";

    public Vector2 position = Vector2.zero;

    public Vector2 newPosition = Vector2.zero;

    public override void Initialize(UIManager uUIManager)
    {
        base.Initialize(uUIManager);

        CreateText();
    }

    public override void Update()
    {
        // A zero newPosition means no move is pending. Glyphs are shifted by the difference, so
        // their layout is kept.
        if (position != newPosition && newPosition != Vector2.zero)
        {
            foreach (HGUIElement e in guiElements)
                e.position = e.position - position + newPosition;
            position = newPosition;
            newPosition = Vector2.zero;
        }

        if (oldText != text)
            CreateText();
    }

    public void CreateText()
    {
        // Recording oldText first stops Update from rebuilding again until text changes.
        oldText = text;
        List<String> tempLines = new List<string>(text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None));

        guiElements.Clear();
        letters.Clear();

        float columnIndex = 0;
        width = 0;
        // j counts glyphs added, keeping guiElements and letters index-aligned because spaces add
        // to neither.
        int j = 0;

        for (int line = 0; line < tempLines.Count; line++)
        {
            byte[] tempEncoded = Encoding.GetEncoding("iso-8859-1").GetBytes(tempLines[line]);
            float rowIndex = 0;
            for (int i = 0; i < tempLines[line].Length; i++)
            {
                if (tempEncoded[i] != 32)
                {
                    guiElements.Add(new HGUIElement());
                    HGUIElement glyph = guiElements[j];

                    letters.Add(uiManager.sprites[uiManager.letters[tempEncoded[i]]].spriteInfo);
                    SpriteInfo spriteInfo = letters[j];

                    float xCorrection = spriteInfo.offSet.x + spriteInfo.size.x / 2f;
                    width += spriteInfo.xAdvance + xCorrection;
                    // Positions are glyph centres offset from the current position, which keeps
                    // Update's shift by difference consistent.
                    glyph.position.x = position.x + rowIndex + xCorrection;
                    glyph.position.y = position.y + columnIndex - spriteInfo.offSet.y - spriteInfo.size.y / 2f;

                    glyph.color = Color.white;
                    glyph.sprite = uiManager.letters[tempEncoded[i]];
                    rowIndex += spriteInfo.xAdvance;
                    j++;
                }
                else
                {
                    rowIndex += uiManager.sprites[uiManager.letters[tempEncoded[i]]].spriteInfo.xAdvance;
                    width += uiManager.sprites[uiManager.letters[tempEncoded[i]]].spriteInfo.xAdvance;
                }
            }
            columnIndex -= uiManager.rowHeight;
        }
    }
}

/*
 * FontElement wraps a .fnt TextAsset together with its texture, lists of textures, offsets and x
 * advances.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class FontReader
{
}

public class FontElement
{
    public TextAsset fnt;
    public Texture2D texture;
    public List<Texture2D> textures = new List<Texture2D>();
    public List<Vector2> offSetsForTextures = new List<Vector2>();
    public List<int> xAdvanceForTextures = new List<int>();
    public FontElement(TextAsset fnt)
    {
        this.fnt = fnt;
    }
    /// <summary>
    /// Destroys each texture in the list immediately, then clears the list.
    /// </summary>
    public void DestroyTextures()
    {
        foreach (var item in textures)
        {
            GameObject.DestroyImmediate(item);
        }
        textures.Clear();
    }
}

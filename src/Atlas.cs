using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Atlas
{
    public string name;
    [NonSerialized]
    [XmlIgnoreAttribute]
    public int[] letters;
    [NonSerialized]
    [XmlIgnoreAttribute]
    public float rowHeight = 1;
    [NonSerialized]
    [XmlIgnoreAttribute]
    public float letterHeight;
    [XmlIgnoreAttribute]
    public Texture2D atlasTexture;
    public float width;
    public float height;
    public AtlasType type;
    public List<AtlasSprite> sprites;
    public string path = "";
    public string shortPath = "";
    public string defaultPath = "";
    public string shortDefaultPath = "";
    public List<string> GetEverySprite()
    {
        List<string> sprites = new List<string>();
        foreach (var item in this.sprites)
        {
            sprites.Add(item.name);
        }
        return sprites;
    }
    public void SetSpritesToAtlas(bool importTextures = true)
    {
        EditorDisplayProgressBar("Sorting sprites", "Sorting sprites.", 0);
        sprites.Sort((AtlasSprite x, AtlasSprite y) => x.name.CompareTo(y.name));
        EditorDisplayProgressBar("Sorting sprites", "Finished Sorting sprites.", 1);
        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].index = i;
        }
        List<AtlasSprite> spriteList = new List<AtlasSprite>(sprites);
        if (importTextures)
        {
            int j = sprites.Count;
            int a = 0;
            foreach (var item in sprites)
            {
                EditorDisplayProgressBar("Importing Sprite Textures " + a + " of " + j, "Importing Sprite Textures " + a + " of " + j, 0);
                item.spriteTexture = AtlasReader.ImportTexture(item.path, true, true, type == AtlasType.SingleAtlas);
                if (item.spriteTexture == null)
                    Debug.Log(item.name);
                item.w = item.spriteTexture.width;
                item.h = item.spriteTexture.height;
                a++;
            }
            EditorDisplayProgressBar("Importing Sprite Textures", "Finished Importing Sprite Textures.", 1);
        }
        if (type == AtlasType.SingleAtlas)
        {
            if (sprites.Count > 0)
            {
                atlasTexture = sprites[0].spriteTexture;
                width = atlasTexture.width;
                height = atlasTexture.height;
            }
            else
            {
                atlasTexture = null;
                width = 0;
                height = 0;
            }
            return;
        }

        float maxWidth = 0;
        foreach (var item in sprites)
        {
            maxWidth = Mathf.Max(maxWidth, Mathf.Max(item.w, item.h));
        }
        width = GetSize(maxWidth);
        height = width;
        spriteList.Sort((AtlasSprite x, AtlasSprite y) =>
        {
            float s = x.w * x.h;
            return (y.w * y.h).CompareTo(s);
        });

        List<SpriteLocation> tempSprites = new List<SpriteLocation>();

        while (true)
        {
            if (SetSpriteLocations(ref tempSprites, ref spriteList))
            {
                break;
            }
            else if (width < 4096)
            {
                width = GetSize(width);
                height = width;
                tempSprites = new List<SpriteLocation>();
            }
            else
            {
                Debug.LogError("Atlas is too small evet at 4096");
                return;
            }
        }
        EditorDisplayProgressBar("Setting Sprites Positions", "Finished Setting Sprites Positions.", 1);
        atlasTexture = new Texture2D((int)width, (int)height);
        for (int i = 0; i < tempSprites.Count; i++)
        {
            EditorDisplayProgressBar("Setting Sprites To Atlas " + i + " of " + tempSprites.Count, "Setting Sprites To Atlas " + i + " of " + tempSprites.Count, (float)i / tempSprites.Count);
            AtlasSprite sprite = sprites[spriteList[tempSprites[i].index].index];
            sprite.pos = new Vector2(tempSprites[i].x + 1, tempSprites[i].y + 1);
            Color[] pixels = sprite.spriteTexture.GetPixels();
            atlasTexture.SetPixels((int)tempSprites[i].x + 1, (int)tempSprites[i].y + 1, (int)tempSprites[i].width, (int)tempSprites[i].height, pixels);
        }
        atlasTexture.Apply();
    }
    private bool SetSpriteLocations(ref List<SpriteLocation> tempSprites, ref List<AtlasSprite> tempAtlasSprites)
    {
        tempSprites.Clear();
        for (int i = 0; i < sprites.Count; i++)
        {
            EditorDisplayProgressBar("Setting Sprites Positions " + i + " of " + sprites.Count, "Setting Sprites Positions " + i + " of " + sprites.Count, (float)i / sprites.Count);
            AtlasSprite sprite = tempAtlasSprites[i];
            SpriteLocation tempSprite = new SpriteLocation(i, sprite.w, sprite.h);
            if (GetSpriteLocation(ref tempSprite, ref tempSprites))
            {
                tempSprites.Add(tempSprite);
            }
            else
            {
                Debug.LogWarning("Something went wrong with sprite " + sprite.name);
                return false;
            }
        }
        return true;
    }
    private void EditorDisplayProgressBar(string title, string info, float progress)
    {
#if UNITY_EDITOR
        UnityEditor.EditorUtility.DisplayProgressBar(title, info, progress);
#endif
    }

    private bool GetSpriteLocation(ref SpriteLocation sprite, ref List<SpriteLocation> locations)
    {
        if (locations.Count == 0)
        {
            return true;
        }
        for (int i = 0; i < locations.Count; i++)
        {
            SpriteLocation locationSprite = locations[i];
            if (CheckSpriteCollision(ref sprite, ref locationSprite))
            {
                if (sprite.y + locationSprite.height + sprite.height + 1 < height - 2)
                {
                    sprite.y += locationSprite.height + 1;
                    if (CheckEveryCollision(ref sprite, ref locations) == false)
                    {
                        return true;
                    }
                    else
                    {
                        if (sprite.x + locationSprite.width + sprite.width + 1 < width - 2)
                        {
                            sprite.y -= locationSprite.height + 1;
                            sprite.x += locationSprite.width + 1;
                            if (CheckEveryCollision(ref sprite, ref locations) == false)
                            {
                                return true;
                            }
                            else
                            {
                                sprite.y += locationSprite.height + 1;
                                sprite.x -= locationSprite.width + 1;
                            }
                        }
                        if (GetSpriteLocation(ref sprite, ref locations) == true)
                        {
                            return true;
                        }
                        else
                        {
                            if (sprite.x + locationSprite.width + sprite.width + 1 < width - 2)
                            {
                                sprite.y -= locationSprite.height + 1;
                                sprite.x += locationSprite.width + 1;
                                if (GetSpriteLocation(ref sprite, ref locations) == true)
                                {
                                    return true;
                                }
                                else
                                {
                                    sprite.x -= locationSprite.width + 1;
                                    return false;
                                }
                            }
                            sprite.y -= locationSprite.height + 1;
                            return false;
                        }
                    }
                }
                else
                {
                    if (sprite.x + locationSprite.width + sprite.width + 1 < width - 2)
                    {
                        sprite.x += locationSprite.width + 1;
                        if (GetSpriteLocation(ref sprite, ref locations) == true)
                        {
                            return true;
                        }
                        else
                        {
                            sprite.x -= locationSprite.width + 1;
                            return false;
                        }
                    }
                    return false;
                }
            }
        }
        return true;
    }
    private bool CheckEveryCollision(ref SpriteLocation sprite, ref List<SpriteLocation> locations)
    {
        if (locations.Count == 0)
        {
            return false;
        }
        for (int i = 0; i < locations.Count; i++)
        {
            SpriteLocation locationSprite = locations[i];
            if (CheckSpriteCollision(ref sprite, ref locationSprite))
            {
                return true;
            }
        }
        return false;
    }

    private bool CheckSpriteCollision(ref SpriteLocation thisSprite, ref SpriteLocation thatSprite)
    {
        if ((thisSprite.x - 1 < thatSprite.x + thatSprite.width && thisSprite.x - 1 + thisSprite.width + 2 > thatSprite.x && thisSprite.y - 1 < thatSprite.y + thatSprite.height
                    && thisSprite.y - 1 + thisSprite.height + 2 > thatSprite.y))
        {
            return true;
        }
        return false;
    }
    private bool CheckIfTargetIsInsideCoordinates(float pointX, float pointY, Vector2 otherPoint, Vector2 otherPointMax)
    {
        if (pointX >= otherPoint.x && pointX <= otherPointMax.x && pointY >= otherPoint.y && pointY <= otherPointMax.y)
        {
            return true;
        }
        return false;
    }
    private int GetSize(float size)
    {
        if (32 > size)
            return 32;
        if (64 > size)
            return 64;
        if (128 > size)
            return 128;
        if (256 > size)
            return 256;
        if (512 > size)
            return 512;
        if (1024 > size)
            return 1024;
        if (2048 > size)
            return 2048;
        if (4096 > size)
            return 4096;
        Debug.LogError("Size too big " + size);
        return 4096;
    }
}

public class SpriteLocation
{
    public int index;
    public float width;
    public float height;
    public float x;
    public float y;
    public SpriteLocation(int index, float width, float height)
    {
        this.index = index;
        this.width = width;
        this.height = height;
    }
}

[Serializable]
public class AtlasSprite
{
    public string name;
    public byte id;
    public string path;
    [XmlIgnoreAttribute]
    public Texture2D spriteTexture;
    [XmlIgnoreAttribute]
    public int index; //used for sorting and atlas making
    public float w;
    public float h;
    [XmlIgnoreAttribute]
    public Color color;
    public Vector2 pos;
    public Vector2 off;
    public int xAdv;
    [XmlIgnoreAttribute]
    public SpriteInfo spriteInfo;
    public void CalculateUnityCoordinates(ref Camera camera, ref Vector3 screenStart, float atlasWidth, float atlasHeight, float sizeFont = 1)
    {
        spriteInfo = new SpriteInfo();

        Vector3 rightOfScreen = camera.ScreenToWorldPoint(new Vector3(w, h, 0));
        float xOfScreen = Vector2.Distance(new Vector2(screenStart.x, 0), new Vector2(rightOfScreen.x, 0));
        float yOfScreen = Vector2.Distance(new Vector2(0, screenStart.y), new Vector2(0, rightOfScreen.y));

        spriteInfo.size = new Vector3(xOfScreen, yOfScreen, 0);
        if (off != Vector2.zero)
        {
            rightOfScreen = camera.ScreenToWorldPoint(off);
            xOfScreen = Vector2.Distance(new Vector2(screenStart.x, 0), new Vector2(rightOfScreen.x, 0));
            yOfScreen = Vector2.Distance(new Vector2(0, screenStart.y), new Vector2(0, rightOfScreen.y));
            spriteInfo.offSet = new Vector3(off.x < 0 ? -xOfScreen : xOfScreen, off.y < 0 ? -yOfScreen : yOfScreen, 0);
        }
        else
        {
            spriteInfo.offSet = Vector3.zero;
        }
        rightOfScreen = camera.ScreenToWorldPoint(new Vector3(xAdv, 0, 0));
        xOfScreen = Vector2.Distance(new Vector2(screenStart.x, 0), new Vector2(rightOfScreen.x, 0));
        spriteInfo.xAdvance = xOfScreen;
        float uvWidth = w / atlasWidth;
        float uvHeight = h / atlasHeight;
        float x = pos.x / atlasWidth;
        float y = pos.y / atlasHeight;
        spriteInfo.UV1 = new Vector2(x, uvHeight + y);
        spriteInfo.UV2 = new Vector2(uvWidth + x, uvHeight + y);
        spriteInfo.UV3 = new Vector2(uvWidth + x, y);
        spriteInfo.UV4 = new Vector2(x, y);
    }
}

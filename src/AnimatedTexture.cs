/*
 * Cuts a sprite sheet into one texture per frame and returns them in time-based order. Init must
 * run first. It derives the frame count and tile size from rows and columns, starts each frame
 * texture from transparent pixels, passes that frame's sheet rectangle to
 * Texture2DHelper.DrawTexture, stores the result in individualFrames and sets initialized.
 * GetEventTexture then returns the current frame and advances a fractional counter by elapsed time
 * times fps, wrapping back to the first frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class must be initilized!
/// </summary>
[System.Serializable]
public class AnimatedTexture
{
	[SerializeField]
    private Texture2D animationTexture;
    private List<Texture2D> individualFrames = new List<Texture2D>();
	[SerializeField]
    private float fps = 15;
	[SerializeField]
    private int rows = 1;
	[SerializeField]
    private int columns = 2;
    private int frames;
    private float length;
    private int tileWidth;
    private int tileHeight;
    private int index;
    private Texture2D fullAlpha;
    private float timeSum;
    private bool initialized;
    private int totalFrames;

    private float floatIndex;

    public void Init()
    {
        frames = rows * columns;
        length = frames / fps;
        // Integer division: a 100-pixel-wide sheet with 3 columns gives 33-pixel tiles, and the
        // leftover pixel column is outside every frame's rect.
        tileWidth = animationTexture.width / columns;
        tileHeight = animationTexture.height / rows;

        //Reset everything to transparent
        fullAlpha = new Texture2D(tileWidth, tileHeight);
        fullAlpha.wrapMode = TextureWrapMode.Repeat;
        for (int c = 0; c < fullAlpha.width; c++)
        {
            for (int r = 0; r < fullAlpha.height; r++)
            {
                fullAlpha.SetPixel(c, r, new Color(0f, 0f, 0f, 0f));
            }
        }
        fullAlpha.Apply();

        for (int frame = 0; frame < frames; frame++)
        {
            Texture2D tex = new Texture2D(tileWidth, tileHeight);
            tex.SetPixels(fullAlpha.GetPixels());
            int row = frame / columns;
            int column = frame % columns;

            // Texture y runs up from the bottom, so row 0 is taken from the top strip. With rows
            // 2, columns 3 and 64-pixel tiles, frame 4 is row 1, column 1, giving x = tileWidth
            // and y = 0.
            Rect rect = new Rect(column * tileWidth, (rows - 1) * tileHeight - row * tileHeight, tileWidth, tileHeight);
            Vector2 zeroPivot = new Vector2(tileWidth / 2f, tileHeight / 2f);
            Texture2DHelper.DrawTexture(tex, animationTexture, zeroPivot, true, rect);
            tex.Apply();

            individualFrames.Add(tex);
        }

        initialized = true;
    }

    /// <summary>
    /// Must be initilized.
    /// </summary>
    public Texture2D GetEventTexture()
    {
        if (!initialized)
        {
            Debug.LogError("Animated texture must be initialized");
        }

        Texture2D returnTexture = individualFrames[index];

        // The frame returned is the one picked on the previous call. At fps 15 and 0.02 seconds
        // per frame the counter gains 0.3 per call, so each sheet frame is returned for about
        // three calls.
        floatIndex += Time.smoothDeltaTime * fps;
        index = Mathf.RoundToInt(floatIndex);

        if (index >= frames)
        {
            index = 0;
            floatIndex = 0;
        }

        return returnTexture;
    }

    public bool IsActive()
    {
        return true;
    }
}

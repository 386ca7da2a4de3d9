/*
 * Pixel-level texture helpers. DrawTexture alpha-blends a region of one texture onto another,
 * centred on a point, and RotateSquareTexture returns a new texture rotated about its centre with
 * bilinear sampling. Both read pixels directly, so the textures must be readable. DrawTexture
 * never calls Apply, so the caller must apply the changes.
 */
using UnityEngine;

public static class Texture2DHelper
{
    public static void DrawTexture(Texture2D target, Texture2D source, Vector2 targetPosition, bool allowAlpha = false, Rect sourceRect = new Rect())
	{
		// A zero-width rectangle, which is the default, means the whole source.
		if (sourceRect.width == 0.0f)
		{
			sourceRect = new Rect(0.0f, 0.0f, source.width, source.height);
		}

        // Rounds to the top-left target pixel so the region is centred on targetPosition: a
        // 32-wide region at x 100 starts at 84.
        int tx = (int)(targetPosition.x - (sourceRect.width / 2.0f) + 0.5f);
        int ty = (int)(targetPosition.y - (sourceRect.height / 2.0f) + 0.5f);

        int targetWidth = target.width;
        int targetHeight = target.height;

		int maxWidth = (int)(sourceRect.width + sourceRect.x + 0.5f);
		int maxHeight = (int)(sourceRect.height + sourceRect.y + 0.5f);

        int bx = 0;
		for (int w = (int)(sourceRect.x + 0.5f); w < maxWidth; w++)
		{
			int by = 0;
			for (int h = (int)(sourceRect.y + 0.5f); h < maxHeight; h++)
			{
				Color s = source.GetPixel(w, h);
				// Near-transparent source pixels are skipped. The others are mixed over the target
				// by source alpha, and with allowAlpha off the result is forced opaque.
				if (s.a > 0.001f)
				{
                    int x = tx + bx;
                    int y = ty + by;

					float alpha = s.a;
                    Color t = target.GetPixel(x, y);
                    Color blend = (1.0f - alpha) * t + alpha * s;
                    if (!allowAlpha)
                    {
                        blend.a = 1.0f;
                    }
                    // Pixels landing outside the target are dropped, so a region may hang off any
                    // edge.
                    if (targetWidth > x && targetHeight > y && x >= 0 && y >= 0)
                    {
                        target.SetPixel(x, y, blend);
                    }
				}
				by++;	
			}
			bx++;
		}
	}	

    /// <summary>
    /// Works backwards from each destination pixel: its offset from the centre is rotated by the
    /// angle and the source is sampled there. Pixels that land outside stay transparent black. The
    /// input texture is left unchanged, and the result uses clamp wrapping.
    /// </summary>
    public static Texture2D RotateSquareTexture(Texture2D texture, float angleInRad)
    {
        float x, y;
        int i, j;
     
        float sin = Mathf.Sin(angleInRad);
        float cos = Mathf.Cos(angleInRad);
     
        texture.GetPixels32();
        Color32[] color = texture.GetPixels32();
     
        int w = texture.width;
        int h = texture.height;
     
        // w / 2 is integer division, so an odd size such as 5 puts the centre at 2.
        float cx = w / 2;
        float cy = h / 2;
     
        for (j = 0; j < h; j++) 
        {
            for (i = 0; i < w; i++)
            {
                color[j * w + i] = new Color32(0, 0, 0, 0);
     
                x = (cos * (i - cx) + sin * (j - cy) + cx);
                y = (-sin * (i - cx) + cos * (j - cy) + cy);
                     
                if (x > -1 && x < w && y > -1 && y < h)
                {
                    // Divides by the size to get the 0..1 coordinates that GetPixelBilinear
                    // expects.
                    color[j * w + i] = texture.GetPixelBilinear(x / texture.width, y / texture.height);
                }
            }
        }
     
        Texture2D rotatedTexture = new Texture2D(texture.width, texture.height, texture.format, false);
		rotatedTexture.wrapMode = TextureWrapMode.Clamp;


        rotatedTexture.SetPixels32(color);
        rotatedTexture.Apply();
        return rotatedTexture;
    }
}

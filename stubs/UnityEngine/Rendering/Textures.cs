// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite and the texture enums: a Texture2D holds a real
// 8-bit RGBA pixel array (row 0 at the bottom, as in the engine) that GetPixel/SetPixel/GetPixels/SetPixels/
// GetPixelBilinear read and write with the texture's wrap mode, ReadPixels copies from RenderTexture.active (or a
// blank black screen), and EncodeToPNG writes a real PNG file image. A RenderTexture is a pixel buffer that
// nothing draws into.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        internal int widthValue, heightValue;

        public virtual int width { get { return widthValue; } }
        public virtual int height { get { return heightValue; } }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        TextureFormat formatValue;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture2D needs a positive width and height");
            widthValue = width;
            heightValue = height;
            formatValue = format;
            pixels = new Color32[width * height];
            if (format == TextureFormat.RGB24) for (int i = 0; i < pixels.Length; i++) pixels[i].a = 255;
        }

        public TextureFormat format { get { return formatValue; } }

        /// <summary>Stores the colour as the format holds it: 8 bits a channel, RGB24 keeping alpha at 1.</summary>
        Color32 Stored(Color c)
        {
            Color32 c32 = c;
            if (formatValue == TextureFormat.RGB24) c32.a = 255;
            return c32;
        }

        int Wrap(int i, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp) return i < 0 ? 0 : i >= size ? size - 1 : i;
            return ((i % size) + size) % size;
        }

        public Color GetPixel(int x, int y) { return pixels[Wrap(y, heightValue) * widthValue + Wrap(x, widthValue)]; }

        public void SetPixel(int x, int y, Color color) { pixels[Wrap(y, heightValue) * widthValue + Wrap(x, widthValue)] = Stored(color); }

        /// <summary>Bilinear sample at normalised coordinates (pixel centres at (i + 0.5) / size).</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * widthValue - 0.5f, y = v * heightValue - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }

        public Color[] GetPixels() { return GetPixels(0, 0, widthValue, heightValue); }

        /// <summary>The block's pixels row by row from the bottom; a block reaching outside the texture is an error
        /// and its outside pixels read as clear.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight, "GetPixels");
            var result = new Color[Math.Max(0, blockWidth) * Math.Max(0, blockHeight)];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (Inside(x + i, y + j)) result[j * blockWidth + i] = pixels[(y + j) * widthValue + x + i];
            return result;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, widthValue, heightValue, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length < blockWidth * blockHeight) { Debug.LogError("SetPixels called with invalid number of pixels in the array"); return; }
            CheckBlock(x, y, blockWidth, blockHeight, "SetPixels");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (Inside(x + i, y + j)) pixels[(y + j) * widthValue + x + i] = Stored(colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length < pixels.Length) { Debug.LogError("SetPixels32 called with invalid number of pixels in the array"); return; }
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        /// <summary>Pixels are kept on this side only, so there is nothing to upload.</summary>
        public void Apply() { }

        /// <summary>Copies a block of the active render texture (or of the screen, which is blank black) to
        /// (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int tx = destX + i, ty = destY + j;
                    if (!Inside(tx, ty)) continue;
                    Color32 c = new Color32(0, 0, 0, 255);
                    if (from != null) c = from.Pixel(sx + i, sy + j);
                    pixels[ty * widthValue + tx] = Stored(c);
                }
        }

        bool Inside(int x, int y) { return x >= 0 && y >= 0 && x < widthValue && y < heightValue; }

        void CheckBlock(int x, int y, int w, int h, string what)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > widthValue || y + h > heightValue)
                Debug.LogError(what + ": texture rectangle is out of bounds (" + x + ", " + y + ", " + w + ", " + h + ") for " + widthValue + "x" + heightValue);
        }

        /// <summary>A PNG image of the texture: 8-bit RGB for RGB24, 8-bit RGBA otherwise, top row first.</summary>
        public byte[] EncodeToPNG()
        {
            bool alpha = formatValue != TextureFormat.RGB24;
            var raw = new MemoryStream();
            for (int row = heightValue - 1; row >= 0; row--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < widthValue; x++)
                {
                    Color32 c = pixels[row * widthValue + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b);
                    if (alpha) raw.WriteByte(c.a);
                }
            }
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)widthValue);
            WriteBigEndian(header, 4, (uint)heightValue);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", zipped.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBigEndian(byte[] to, int at, uint value)
        {
            to[at] = (byte)(value >> 24); to[at + 1] = (byte)(value >> 16); to[at + 2] = (byte)(value >> 8); to[at + 3] = (byte)value;
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            png.Write(head, 0, 8);
            png.Write(data, 0, data.Length);
            uint crc = Crc32(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            WriteBigEndian(tail, 0, crc);
            png.Write(tail, 0, 4);
        }

        static uint[] crcTable;

        static uint Crc32(byte[] data, int start, int count, uint crc)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            for (int i = start; i < start + count; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public int depth;
        Color32[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            widthValue = width;
            heightValue = height;
            this.depth = depth;
            pixels = new Color32[Math.Max(0, width * height)];
        }

        /// <summary>A pixel of the buffer; outside it reads as clear.</summary>
        internal Color32 Pixel(int x, int y)
        {
            if (x < 0 || y < 0 || x >= widthValue || y >= heightValue) return new Color32(0, 0, 0, 0);
            return pixels[y * widthValue + x];
        }

        /// <summary>Fills the whole buffer with one colour (what a camera's clear would leave).</summary>
        internal void Fill(Color color)
        {
            Color32 c = color;
            for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D textureValue;
        Rect rectValue;
        Vector2 pivotValue;
        float pixelsPerUnitValue = 100f;

        internal Sprite() { }

        public Texture2D texture { get { return textureValue; } }
        public Rect rect { get { return rectValue; } }
        /// <summary>In pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get { return pivotValue; } }
        public float pixelsPerUnit { get { return pixelsPerUnitValue; } }

        /// <summary>A sprite showing part of a texture; pivot is given normalised (0..1) within the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) { Debug.LogError("Sprite.Create: texture is null"); return null; }
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect,
                pivotValue = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnitValue = pixelsPerUnit,
            };
        }
    }
}

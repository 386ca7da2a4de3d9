/*
 * Builds a fixed text mesh once in Start. It finds the UI camera, converts every atlas glyph into
 * world units, lays out each line as glyph quads and uploads them with a new material. The atlas
 * and the byte-to-sprite table are static, so all instances share them and only the first one
 * loads the atlas. DestroyMesh frees the mesh and material at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// This script is responsible for rendering text with atlas created with AtlasReader script from the Editor folder.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class TextArea : MonoBehaviour
{

    /// <summary>
    /// An empty name makes Start return before anything is built.
    /// </summary>
    public string atlasName = "";

    public Color meshColor = Color.white;

    public List<LetterElement> letterList = new List<LetterElement>();

    /// <summary>
    /// Static, so it is loaded once through AtlasReader and reused by every instance.
    /// </summary>
    public static Atlas atlas;

    public Texture2D atlasTexture;

    public string text;

    public float atlasWidth;

    public float atlasHeight;

    public Vector2 position;

    public Vector3 screenStart, imageEnd;

    /// <summary>
    /// Start first sets this to the tallest glyph height in pixels, then replaces it with that
    /// height in world units.
    /// </summary>
    public float rowHeight;

    private Material material;

    private Mesh mesh;

    /// <summary>
    /// Creates mesh.
    /// </summary>
    public void Start()
    {
        if (atlasName == "")
            return;
        Camera camera;
        if (Controls.UICamera != null)
            camera = Controls.UICamera;
        else
            camera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();

        mesh = gameObject.GetComponent<MeshFilter>().sharedMesh;

        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.MarkDynamic();
        }

        Vector3 screenLower = camera.ScreenToWorldPoint(new Vector3(0, 0, 10));

        if (atlas == null)
            atlas = AtlasReader.GetAtlas(atlasName);

        // Fills the byte-to-sprite table. For example, a sprite with id 65 at list position 3
        // gives letters[65] = 3.
        for (int i = 0; i < atlas.sprites.Count; i++)
        {
            int tempId = atlas.sprites[i].id;
            letters[tempId] = i;
            if (atlas.sprites[i].h > rowHeight)
                rowHeight = atlas.sprites[i].h;
            atlas.sprites[i].CalculateUnityCoordinates(ref camera, ref screenLower, atlasTexture.width, atlasTexture.height, 1f);
        }

        // Row height in world units is the distance between screen y 0 and the tallest glyph
        // height plus 2 pixels.
        Vector3 screenUpper = camera.ScreenToWorldPoint(new Vector3(0, rowHeight + 2, 0));

        rowHeight = Vector2.Distance(new Vector2(0, screenLower.y), new Vector2(0, screenUpper.y));

        List<String> tempLines = new List<string>(text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None));
        letterList.Clear();
        float columnIndex = 0;
        for (int line = 0; line < tempLines.Count; line++)
        {
            // Latin-1 gives one byte per character, so byte i matches character i and every code
            // falls within the 256-entry table.
            byte[] tempEncoded = Encoding.GetEncoding("iso-8859-1").GetBytes(tempLines[line]);
            float rowIndex = 0;
            for (int i = 0; i < tempLines[line].Length; i++)
            {
                // Byte 32 is a space, which only advances the pen and adds no quad.
                if (tempEncoded[i] != 32)
                {
                    letterList.Add(new LetterElement());
                    LetterElement last = letterList[letterList.Count - 1];
                    last.spriteInfo = atlas.sprites[letters[tempEncoded[i]]].spriteInfo;
                    // Positions here are quad centres: pen x plus offset plus half width, and line
                    // y minus offset minus half height.
                    last.worldPosition.x = rowIndex + last.spriteInfo.offSet.x + last.spriteInfo.size.x / 2f;
                    last.worldPosition.y = columnIndex - last.spriteInfo.offSet.y - last.spriteInfo.size.y / 2f;
                    rowIndex += last.spriteInfo.xAdvance;
                }
                else
                {
                    rowIndex += atlas.sprites[letters[tempEncoded[i]]].spriteInfo.xAdvance;
                }
            }
            // Each new line moves down by one row height.
            columnIndex -= rowHeight;
        }

        NewCreateMesh();
        material = new Material(Shader.Find("Mobile/Particles/Alpha Blended Cutout"));
        material.mainTexture = atlasTexture;
        gameObject.GetComponent<Renderer>().sharedMaterial = material;

        gameObject.GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    /// <summary>
    /// Creates the objects to draw.
    /// </summary>
    private void NewCreateMesh()
    {
        // Buffers are sized exactly to the letter count, so spaces take no quads.
        int letterCount = letterList.Count;

        Vector3[] vertices = new Vector3[4 * letterCount];
        Vector2[] uv = new Vector2[4 * letterCount];
        int[] triangles = new int[6 * letterCount];
        Color[] meshColors = new Color[4 * letterCount];

        for (int i = 0; i < letterCount; i++)
        {
            var letter = letterList[i];
            int vc0 = 4 * i;
            int tc = 6 * i;

            MeshCalculation.CalculateMesh(letter.worldPosition, letter.spriteInfo.size, ref vertices, ref uv, ref triangles, ref meshColors, vc0, tc, ref letter.spriteInfo, ref meshColor, 0);
        }

        // Clearing before assignment keeps the mesh from briefly holding triangles that index past
        // a shorter vertex array.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.colors = meshColors;
        mesh.triangles = triangles;
    }

    /// <summary>
    /// DestroyImmediate frees the mesh, the filter's shared mesh and the shared material straight
    /// away, not at the end of the frame.
    /// </summary>
    public void DestroyMesh()
    {
        if (mesh != null)
        {
            DestroyImmediate(mesh);
        }

        if (gameObject.GetComponent<MeshFilter>().sharedMesh != null)
        {
            DestroyImmediate(gameObject.GetComponent<MeshFilter>().sharedMesh);
        }

        if (gameObject.GetComponent<Renderer>().sharedMaterial != null)
        {
            DestroyImmediate(gameObject.GetComponent<Renderer>().sharedMaterial);
        }

    }

    /// <summary>
    /// Maps a Latin-1 byte to a sprite list position; codes Start never fills stay 0 and resolve to
    /// the first sprite.
    /// </summary>
    public static int[] letters = new int[256];
}

/// <summary>
/// One laid-out glyph: its atlas sprite data and its centre position in the mesh's space.
/// </summary>
public class LetterElement
{
    public SpriteInfo spriteInfo;

    public Vector3 worldPosition;
}

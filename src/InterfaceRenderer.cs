/*
 * Packs many UI quads into one shared mesh. Initialize sizes fixed vertex, UV, triangle, colour
 * and normal arrays for a set number of slots and fills a pool with every slot number. DrawObject
 * and its text and nine-slice variants take slots from the end of the pool and store them on the
 * object, its letters or its patches. They write quad data through MeshCalculation at offsets of 4
 * and 6 times the slot. RemoveObject and the split path blank a slot's vertices and push its
 * number back, so Initialize must run before any draw or remove call. Awake chooses 800 slots for
 * a font atlas and 300 otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script is responsible for drawing the menu. It takes care of creating the mesh, changing the content of the mesh and rendering the mesh.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class InterfaceRenderer : MonoBehaviour
{

    /// <summary>
    /// When true, Initialize builds a new material from a shader looked up by name. When false, the
    /// renderer's existing shared material is kept and only its texture is replaced.
    /// </summary>
    public bool defaultShader = true;

    /// <summary>
    /// Supplies the texture and sprite data. Its type decides whether DrawObject lays out text or
    /// sprites and which extra slots RemoveObject frees.
    /// </summary>
    public Atlas atlas;

    /// <summary>
    /// Used as the material's render queue when it is zero or more; -1 or any lower value makes
    /// Initialize use queue 1.
    /// </summary>
    public int renderingOrder = -1;

    /// <summary>
    /// Replaced by a new Mesh on every Initialize call, which is also assigned to the MeshFilter.
    /// </summary>
    public Mesh mesh;

    /// <summary>
    /// Awake only touches this when no atlas is set, resetting its rerender and initialized fields.
    /// </summary>
    public Interface mInterface;

    /// <summary>
    /// Initializes the mesh.
    /// </summary>
    /// <param name="vertices">Vertices per object.</param>
    /// <param name="objectCount">The maximum number of objects (sprites) that can be drawn with this mesh. This cannot be changed later.</param>
    public void Initialize(int vertices = 4, int objectCount = 16000)
    {
        // vertices is read only by the triangle setup loop below. The buffers themselves are sized
        // and addressed with a stride of 4.
        this.vertices = vertices;
        // verticesLimit holds the slot count, not a vertex count: with the 300-slot default the
        // buffers below get 1200 vertices and 1800 triangle indices.
        this.verticesLimit = objectCount;

        if (defaultShader)
        {
            // The new material takes the atlas texture, so every quad in this mesh samples the
            // same atlas.
            GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended Cutout"));
            GetComponent<Renderer>().sharedMaterial.mainTexture = atlas.atlasTexture;
        }
        else
            GetComponent<Renderer>().sharedMaterial.mainTexture = atlas.atlasTexture;
        // For example, renderingOrder 3000 gives queue 3000, while the default -1 gives queue 1.
        if (renderingOrder > -1)
            GetComponent<Renderer>().sharedMaterial.renderQueue = renderingOrder;
        else
            GetComponent<Renderer>().sharedMaterial.renderQueue = 1;

        mesh = gameObject.GetComponent<MeshFilter>().sharedMesh;

        // A fresh Mesh is created on every call and set as the filter's shared mesh.
        mesh = new Mesh();
        gameObject.GetComponent<MeshFilter>().sharedMesh = mesh;

        // Each slot owns four consecutive vertices and six triangle entries. For example, slot 5
        // uses vertices 20-23 and triangle entries 30-35.
        _verts = new Vector3[verticesLimit * 4];
        _uv = new Vector2[verticesLimit * 4];
        _tris = new int[verticesLimit * 6];
        _meshColors = new Color[verticesLimit * 4];
        _normals = new Vector3[verticesLimit * 4];

        // Triangles and normals are written once here for every slot, so a slot's topology is in
        // place before any drawing happens.
        for (int i = 0; i < objectCount; i++)
        {
            int index = i * vertices;
            // First two vertices have same coords but different UV, therefore we can't use the same vertices.
            TriangleCalculation(index, index + 1, index + 2, index + 3, i * 6);
            NormalCalculation(index, index + 1, index + 2, index + 3);
        }

        // The pool starts as 0..N-1 in order. Slots are taken from the end, so the first object
        // drawn in a 300-slot renderer gets slot 299.
        pool = new List<int>();
        for (int i = 0; i < verticesLimit; i++)
            pool.Add(i);
    }

    /// <summary>
    /// Draws the object and takes care of the object's index number. Replaces the old object data in the mesh, if the object already has an index. Does nothing if no changes have been made. If no index is available, does nothing.
    /// </summary>
    /// <param name="interfaceObject">Object to be drawn.</param>
    /// <param name="debug">Log error</param>
    public bool DrawObject(InterfaceObject interfaceObject, bool debug = false)
    {
        // Inactive or destroy-flagged objects give back all the slots they hold before returning
        // false, so hiding an object frees its space in the mesh.
        if (!interfaceObject.Active || interfaceObject.destroy)
        {
            RemoveObject(interfaceObject);
            if (debug == true)
            {
                Debug.Log("Failed 0");
            }
            return false;
        }

        // Objects not flagged for redraw keep whatever data is already in the buffers.
        if (!interfaceObject.reDraw)
        {
            if (debug == true)
            {
                Debug.Log("Failed 1");
            }
            return false;
        }

        // On a font atlas every object is treated as text. Letter layout is recalculated, and each
        // letter gets its own slot. The method returns true even when the pool runs out partway
        // through.
        if (atlas.type == AtlasType.FontAtlas)
        {
            interfaceObject.CalculateText(ref atlas, false);
            DrawObjectText(interfaceObject);
            return true;
        }

        // Nine-slice drawing is used only when the custom scale actually stretches the sprite. A
        // zero or (1,1) scale falls through to a plain single quad.
        if (interfaceObject.Type == InterfaceType.Split && interfaceObject.CustomScale != Vector2.zero && interfaceObject.CustomScale != Vector2.one)
        {
            return DrawSplitObject(interfaceObject, debug);
        }

        // A new object needs a free slot, but an object that already holds one can still be
        // redrawn when the pool is empty.
        if (interfaceObject.Sprite == null || !interfaceObject.Active || (interfaceObject.index == -1 && pool.Count == 0))
        {
            if (debug == true)
            {
                Debug.Log("Failed 2");
            }
            return false;
        }

        if (interfaceObject.index == -1)
        {
            // Popping from the end of the pool keeps taking a slot cheap, and RemoveObject pushes
            // slots back onto the same end.
            interfaceObject.index = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }

        SpriteInfo spriteInfo = null;
        
        // Non-buttons and buttons in the Normal state use the base sprite. Hover and Pressed use
        // their own sprite only when one is set, and otherwise fall back to the base sprite.
        if (interfaceObject.Type != InterfaceType.Button || interfaceObject.ButtonState == ButtonState.Normal)
        {
            spriteInfo = interfaceObject.Sprite.spriteInfo;
        }
        else if (interfaceObject.Type == InterfaceType.Button && interfaceObject.ButtonState == ButtonState.Hover && interfaceObject.HoverSprite != null)
        {
            spriteInfo = interfaceObject.HoverSprite.spriteInfo;
        }
        else if (interfaceObject.Type == InterfaceType.Button && interfaceObject.ButtonState == ButtonState.Pressed && interfaceObject.DownSprite != null)
        {
            spriteInfo = interfaceObject.DownSprite.spriteInfo;
        }
        else
            spriteInfo = interfaceObject.Sprite.spriteInfo;

        // Example: ScaledSize (100,40) with CustomScale (2,0.5) gives a (200,20) quad. A zero
        // custom scale leaves the size unchanged.
        Vector3 calcObjectSize = interfaceObject.ScaledSize;
        Vector3 calcPosition = Vector3.zero;
        if (interfaceObject.CustomScale != Vector2.zero)
        {
            calcObjectSize.x *= interfaceObject.CustomScale.x;
            calcObjectSize.y *= interfaceObject.CustomScale.y;
        }

        calcPosition = interfaceObject.transform.position + interfaceObject.Offset;

        // With Center false, the position is the lower-left corner, so half the size is added to
        // get the quad centre. With fixCenterForCustomScale, the centre moves by half the size
        // change, so the lower-left corner of the unscaled quad stays where it was.
        if (!interfaceObject.Center)
            calcPosition += calcObjectSize / 2f;
        else if (interfaceObject.fixCenterForCustomScale)
            calcPosition -= (interfaceObject.ScaledSize - calcObjectSize) / 2f;

        // Offsets come from the slot: slot 3 writes vertices 12-15 and triangle entries 18-23.
        int vc = (4 * interfaceObject.index);
        int tc = 6 * interfaceObject.index;
        Color color = interfaceObject.Color;

        // The renderer's own world position is subtracted so the vertices end up in this object's
        // local space.
        MeshCalculation.CalculateMesh(calcPosition - transform.position, calcObjectSize, ref _verts, ref _uv,
            ref _tris, ref _meshColors, vc, tc, ref spriteInfo, ref color, interfaceObject.angle);

        return true;
    }

    /// <summary>
    /// Lays out each letter of a text object as its own quad. A letter without a slot takes one
    /// from the pool. When the pool is empty, such letters are skipped without a message while the
    /// remaining letters are still tried.
    /// </summary>
    public void DrawObjectText(InterfaceObject interfaceObject)
    {
        int letterNumber = interfaceObject.letters.Count;
        int vc = 0;
        int tc = 0;

        for (int i = 0; i < letterNumber; i++)
        {
            InterfaceLetter letter = interfaceObject.letters[i];
            int poolCount = pool.Count;

            if (letter.index != -1 || poolCount != 0)
            {
                if (letter.index == -1)
                {
                    letter.index = pool[poolCount - 1];
                    pool.RemoveAt(poolCount - 1);
                }

                vc = 4 * letter.index;
                tc = 6 * letter.index;

                SpriteInfo spriteInfo = atlas.sprites[letter.sprite].spriteInfo;
                // Glyph size is the atlas glyph size times ScaledSize.x, so that one value scales
                // the text uniformly; a 10x12 glyph at 2 becomes 20x24.
                Vector3 calcObjectSize = spriteInfo.size * interfaceObject.ScaledSize.x;

                Vector3 calcPosition = Vector3.zero;
                if (interfaceObject.CustomScale != Vector2.zero)
                {
                    calcObjectSize.x *= interfaceObject.CustomScale.x;
                    calcObjectSize.y *= interfaceObject.CustomScale.y;
                }

                calcPosition = interfaceObject.transform.position + (Vector3)letter.position + interfaceObject.Offset;

                // The block moves left by half the text width. The net vertical shift is
                // (textSize.y - rowHeight) / 2, so text 60 tall with 20-unit rows rises by 20.
                if (interfaceObject.Center)
                {
                    calcPosition.x -= interfaceObject.textSize.x / 2f;
                    calcPosition.y -= interfaceObject.rowHeight;
                    calcPosition.y += (interfaceObject.textSize.y + interfaceObject.rowHeight) / 2f;
                }

                Color color = interfaceObject.Color;

                // Letters are never rotated, so the angle passed is 0.
                MeshCalculation.CalculateMesh(calcPosition - transform.position, calcObjectSize, ref _verts, ref _uv, ref _tris, ref _meshColors, vc, tc, ref spriteInfo, ref color, 0);
            }
        }
    }

    #region Split Methods

    /// <summary>
    /// Draws the sprite as nine quads: a centre, four corners and four edges. Corners keep their
    /// unscaled size, while the centre and edges stretch with CustomScale.
    /// </summary>
    public bool DrawSplitObject(InterfaceObject interfaceObject, bool debug = false)
    {
        // Any single-quad slot left from an earlier plain draw is released first, because this
        // path draws only with the nine slots in indexes.
        if (interfaceObject.index != -1)
        {
            var vc0 = 4 * interfaceObject.index;
            ClearObjectFromMesh(vc0, vc0 + 1, vc0 + 2, vc0 + 3, interfaceObject.index * 6);
            pool.Add(interfaceObject.index);
            interfaceObject.index = -1;
        }

        if (interfaceObject.Sprite == null || !interfaceObject.Active)
        {
            RemoveObject(interfaceObject);
            if (debug == true)
            {
                Debug.Log("Failed Split 1");
            }
            return false;
        }

        // All four borders must be positive; otherwise every slot is released and nothing is
        // drawn.
        if (interfaceObject.BorderDown > 0 && interfaceObject.BorderUp > 0 && interfaceObject.BorderLeft > 0 &&
            interfaceObject.BorderRight > 0)
        {
            // indexes is normalised to exactly nine entries. New entries start at -1, and entries
            // past the ninth have their slots blanked and returned.
            if (interfaceObject.indexes == null)
            {
                interfaceObject.indexes = new List<int>();
                for (int i = 0; i < 9; i++)
                    interfaceObject.indexes.Add(-1);
            }
            else if (interfaceObject.indexes.Count != 9)
            {
                if (interfaceObject.indexes.Count < 9)
                    for (int i = interfaceObject.indexes.Count; i < 9; i++)
                        interfaceObject.indexes.Add(-1);
                else
                {
                    for (int i = 9; i < interfaceObject.indexes.Count; i++)
                        if (interfaceObject.indexes[i] != -1)
                        {
                            var vc0 = 4 * interfaceObject.indexes[i];
                            ClearObjectFromMesh(vc0, vc0 + 1, vc0 + 2, vc0 + 3, interfaceObject.indexes[i] * 6);
                            pool.Add(interfaceObject.indexes[i]);
                        }

                    interfaceObject.indexes.RemoveRange(9, interfaceObject.indexes.Count - 9);
                }
            }

            // If the pool runs dry midway, RemoveObject returns every slot already held, including
            // those taken in this loop. A split object is therefore drawn whole or not at all.
            for (int i = 0; i < interfaceObject.indexes.Count; i++)
            {
                if (interfaceObject.indexes[i] == -1)
                {
                    if (pool.Count == 0)
                    {
                        RemoveObject(interfaceObject);
                        if (debug == true)
                        {
                            Debug.Log("Failed Split 2");
                        }
                        return false;
                    }
                    interfaceObject.indexes[i] = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                }
            }

            // These four parallel lists collect each patch's size, centre, UV origin and UV
            // extent. Their order must match the order of indexes used in the write loop at the
            // end.
            List<Vector3> sizes = new List<Vector3>();
            List<Vector3> vertPositions = new List<Vector3>();
            List<Vector2> spriteTexture = new List<Vector2>();
            List<Vector2> spriteWidthHeight = new List<Vector2>();
            SpriteInfo sprite = interfaceObject.Sprite.spriteInfo;
            var objectSize = interfaceObject.ScaledSize;
            Vector3 pos = interfaceObject.transform.position + interfaceObject.Offset;
            var customScale = (Vector3)interfaceObject.CustomScale;
            Vector3 size = objectSize;
            Vector3 posit = Vector3.zero;
            size.x *= customScale.x;
            size.y *= customScale.y;
            if (!interfaceObject.Center)
                pos += size / 2f;

            var c = interfaceObject.Color;

            // borderRight and borderUp become the inner edge coordinates measured from the
            // sprite's left and bottom, so the middle column spans borderLeft..borderRight in
            // pixels.
            var borderLeft = interfaceObject.BorderLeft;
            var borderDown = interfaceObject.BorderDown;
            var borderRight = interfaceObject.Sprite.w - interfaceObject.BorderRight;
            var borderUp = interfaceObject.Sprite.h - interfaceObject.BorderUp;

            // Factors are border widths as fractions of the sprite. factorWidth equals (left +
            // right factor) * (scale.x - 1), the width the fixed borders do not take up, which is
            // handed to the middle. Example: a 100 px sprite with borders 10 and 10 at scale.x 3
            // gives 0.2 * 2 = 0.4.
            var borderLeftFactor = borderLeft / interfaceObject.Sprite.w;
            var borderRightFactor = (interfaceObject.Sprite.w - borderRight) / interfaceObject.Sprite.w;
            var factorWidth = borderLeftFactor * customScale.x - borderLeftFactor + borderRightFactor * customScale.x - borderRightFactor;

            var borderDownFactor = borderDown / interfaceObject.Sprite.h;
            var borderUpFactor = (interfaceObject.Sprite.h - borderUp) / interfaceObject.Sprite.h;
            var factorHeight = borderDownFactor * customScale.y - borderDownFactor + borderUpFactor * customScale.y - borderUpFactor;

            // When the left and right borders (or bottom and top) differ, the centre patch shifts
            // so the whole frame stays around pos.
            pos.x += objectSize.x * ((interfaceObject.BorderLeft - interfaceObject.BorderRight) / interfaceObject.Sprite.w) / 2f;
            pos.y += objectSize.y * ((interfaceObject.BorderDown - interfaceObject.BorderUp) / interfaceObject.Sprite.h) / 2f;

            // Middle width is the scaled middle fraction plus the border share. With a 100-unit
            // object, 100 px sprite, borders 10/10 and scale 3, this gives 300*0.8 + 100*0.4 =
            // 280. The two 10-unit corners then make up the total of 300.
            var siz = size;
            siz.x *= (borderRight - borderLeft) / interfaceObject.Sprite.w;
            siz.y *= (borderUp - borderDown) / interfaceObject.Sprite.h;
            siz.x += objectSize.x * factorWidth;
            siz.y += objectSize.y * factorHeight;
            // The Vector2 cast drops z. halfSize is the offset from pos to the centre patch's
            // edges and places every outer patch.
            Vector3 halfSize = (Vector2)(siz / 2f);

            #region MiddleCenter

            sizes.Add(siz);
            vertPositions.Add(pos);
            // UV origin and extent are normalised to the atlas: the sprite's pixel position plus
            // the border offset, divided by the atlas size.
            spriteTexture.Add(new Vector2((interfaceObject.Sprite.pos.x + borderLeft) / atlas.width,
                (interfaceObject.Sprite.pos.y + borderDown) / atlas.height));
            spriteWidthHeight.Add(new Vector2(
                (borderRight - borderLeft) / atlas.width,
                (borderUp - borderDown) / atlas.height));

            #endregion

            #region BottomLeft

            // Corners use the unscaled object size times their border fractions, so they never
            // stretch.
            siz = objectSize;
            siz.x *= borderLeftFactor;
            siz.y *= borderDownFactor;
            sizes.Add(siz);
            // Placed diagonally below-left, so its upper-right corner touches the centre patch's
            // lower-left corner.
            vertPositions.Add(pos - halfSize - siz / 2f);
            spriteTexture.Add(new Vector2(interfaceObject.Sprite.pos.x / atlas.width,
                interfaceObject.Sprite.pos.y / atlas.height));
            spriteWidthHeight.Add(new Vector2(
                borderLeft / atlas.width,
                borderDown / atlas.height));

            #endregion

            #region BottomRight

            siz = objectSize;
            siz.x *= borderRightFactor;
            siz.y *= borderDownFactor;
            sizes.Add(siz);
            posit = pos;
            posit.y -= halfSize.y + siz.y / 2f;
            posit.x += halfSize.x + siz.x / 2f;
            vertPositions.Add(posit);
            spriteTexture.Add(new Vector2((interfaceObject.Sprite.pos.x + borderRight) / atlas.width,
                interfaceObject.Sprite.pos.y / atlas.height));
            spriteWidthHeight.Add(new Vector2(
                (interfaceObject.Sprite.w - borderRight) / atlas.width,
                borderDown / atlas.height));

            #endregion

            #region TopLeft

            siz = objectSize;
            siz.x *= borderLeftFactor;
            siz.y *= borderUpFactor;
            sizes.Add(siz);
            posit = pos;
            posit.y += halfSize.y + siz.y / 2f;
            posit.x -= halfSize.x + siz.x / 2f;
            vertPositions.Add(posit);
            spriteTexture.Add(new Vector2(interfaceObject.Sprite.pos.x / atlas.width,
                (interfaceObject.Sprite.pos.y + borderUp) / atlas.height));
            spriteWidthHeight.Add(new Vector2(
                borderLeft / atlas.width,
                (interfaceObject.Sprite.h - borderUp) / atlas.height));

            #endregion

            #region TopRight

            siz = objectSize;
            siz.x *= borderRightFactor;
            siz.y *= borderUpFactor;
            sizes.Add(siz);
            vertPositions.Add(pos + halfSize + siz / 2f);
            spriteTexture.Add(new Vector2((interfaceObject.Sprite.pos.x + borderRight) / atlas.width,
                (interfaceObject.Sprite.pos.y + borderUp) / atlas.height));
            spriteWidthHeight.Add(new Vector2((interfaceObject.Sprite.w - borderRight) / atlas.width,
                (interfaceObject.Sprite.h - borderUp) / atlas.height));

            #endregion

            #region BottomMiddle

            // Top and bottom edges stretch horizontally exactly as the centre does but keep their
            // unscaled border height.
            siz = objectSize;
            siz.x = size.x;
            siz.x *= (borderRight - borderLeft) / interfaceObject.Sprite.w;
            siz.y *= borderDownFactor;
            siz.x += objectSize.x * factorWidth;
            sizes.Add(siz);
            posit = pos;
            posit.y -= halfSize.y + siz.y / 2f;
            vertPositions.Add(posit);
            spriteTexture.Add(new Vector2((interfaceObject.Sprite.pos.x + borderLeft) / atlas.width,
                interfaceObject.Sprite.pos.y / atlas.height));
            spriteWidthHeight.Add(new Vector2(
                (borderRight - borderLeft) / atlas.width,
                borderDown / atlas.height));

            #endregion

            #region TopMiddle

            siz = objectSize;
            siz.x = size.x;
            siz.x *= (borderRight - borderLeft) / interfaceObject.Sprite.w;
            siz.y *= borderUpFactor;
            siz.x += objectSize.x * factorWidth;
            sizes.Add(siz);
            posit = pos;
            posit.y += halfSize.y + siz.y / 2f;
            vertPositions.Add(posit);
            spriteTexture.Add(new Vector2((interfaceObject.Sprite.pos.x + borderLeft) / atlas.width,
                (interfaceObject.Sprite.pos.y + borderUp) / atlas.height));
            spriteWidthHeight.Add(new Vector2(
                (borderRight - borderLeft) / atlas.width,
                (interfaceObject.Sprite.h - borderUp) / atlas.height));

            #endregion

            #region MiddleLeft

            // Left and right edges stretch vertically like the centre but keep their unscaled
            // border width.
            siz = objectSize;
            siz.y = size.y;
            siz.x *= borderLeftFactor;
            siz.y *= (borderUp - borderDown) / interfaceObject.Sprite.h;
            siz.y += objectSize.y * factorHeight;
            sizes.Add(siz);
            posit = pos;
            posit.x -= halfSize.x + siz.x / 2f;
            vertPositions.Add(posit);
            spriteTexture.Add(new Vector2(interfaceObject.Sprite.pos.x / atlas.width,
                (interfaceObject.Sprite.pos.y + borderDown) / atlas.height));
            spriteWidthHeight.Add(new Vector2(borderLeft / atlas.width,
                (borderUp - borderDown) / atlas.height));

            #endregion

            #region MiddleRight

            siz = objectSize;
            siz.y = size.y;
            siz.x *= borderRightFactor;
            siz.y *= (borderUp - borderDown) / interfaceObject.Sprite.h;
            siz.y += objectSize.y * factorHeight;
            sizes.Add(siz);
            posit = pos;
            posit.x += halfSize.x + siz.x / 2f;
            vertPositions.Add(posit);

            spriteTexture.Add(new Vector2((interfaceObject.Sprite.pos.x + borderRight) / atlas.width,
                (interfaceObject.Sprite.pos.y + borderDown) / atlas.height));
            spriteWidthHeight.Add(new Vector2(
                (interfaceObject.Sprite.w - borderRight) / atlas.width,
                (borderUp - borderDown) / atlas.height));

            #endregion

            // UVs are written in the order top-left, top-right, bottom-right, bottom-left. The
            // vertex and colour overloads of CalculateMesh fill the rest, and no rotation angle is
            // applied to split patches.
            for (int i = 0; i < vertPositions.Count; i++)
            {
                var index = interfaceObject.indexes[i];
                int vc0 = 4 * index;
                var pos1 = spriteTexture[i];
                var pos2 = spriteWidthHeight[i];

                _uv[vc0] = new Vector2(pos1.x, pos2.y + pos1.y);
                _uv[vc0 + 1] = new Vector2(pos2.x + pos1.x, pos2.y + pos1.y);
                _uv[vc0 + 2] = new Vector2(pos2.x + pos1.x, pos1.y);
                _uv[vc0 + 3] = new Vector2(pos1.x, pos1.y);

                MeshCalculation.CalculateMesh(vertPositions[i] - transform.position, sizes[i], ref _verts, vc0);
                MeshCalculation.CalculateMesh(ref _meshColors, vc0, ref c);
            }
        }
        else
        {
            RemoveObject(interfaceObject);
            if (debug == true)
            {
                Debug.Log("Failed Split 3");
            }
            return false;
        }

        return true;
    }

    #endregion

    /// <summary>
    /// The stride passed to Initialize, read only by its triangle setup loop.
    /// </summary>
    private int vertices;
    /// <summary>
    /// Number of slots the buffers were sized for.
    /// </summary>
    private int verticesLimit;

    /// <summary>
    /// Free slot numbers used as a stack: draws pop from the end and removals push back.
    /// </summary>
    private List<int> pool;

    /// <summary>
    /// Releases the object's single-quad slot, and then either its letter slots for a font atlas or
    /// its nine-slice slots otherwise. Calling it on an object that holds no slots changes nothing.
    /// </summary>
    public void RemoveObject(InterfaceObject interfaceObject)
    {
        if (interfaceObject.index != -1)
        {
            var vc0 = 4 * interfaceObject.index;
            ClearObjectFromMesh(vc0, vc0 + 1, vc0 + 2, vc0 + 3, interfaceObject.index * 6);
            pool.Add(interfaceObject.index);
            interfaceObject.index = -1;
        }

        if (atlas.type == AtlasType.FontAtlas)
        {
            if (interfaceObject.letters == null)
            {
                return;
            }
            int letters = interfaceObject.letters.Count;
            if (letters == 0)
            {
                return;
            }

            for (int i = 0; i < letters; i++)
            {
                var letter = interfaceObject.letters[i];
                if (letter.index != -1)
                {
                    int vc0 = 4 * letter.index;
                    ClearObjectFromMesh(vc0, vc0 + 1, vc0 + 2, vc0 + 3, letter.index * 6);
                    pool.Add(letter.index);
                    letter.index = -1;
                }
            }
        }
        else if (interfaceObject.Type == InterfaceType.Split)
        {
            if (interfaceObject.indexes == null || interfaceObject.indexes.Count == 0)
                return;

            for (int i = 0; i < interfaceObject.indexes.Count; i++)
                if (interfaceObject.indexes[i] != -1)
                {
                    var vc0 = 4 * interfaceObject.indexes[i];
                    ClearObjectFromMesh(vc0, vc0 + 1, vc0 + 2, vc0 + 3, interfaceObject.indexes[i] * 6);
                    pool.Add(interfaceObject.indexes[i]);
                }

            // The list is cleared rather than reset to -1, so the next split draw rebuilds nine
            // fresh entries.
            interfaceObject.indexes.Clear();
        }
    }

    /// <summary>
    /// CPU-side mesh buffers sized by Initialize. Slot i owns entries 4i..4i+3 of the per-vertex
    /// arrays and 6i..6i+5 of _tris.
    /// </summary>
    private Vector3[] _verts;
    private Vector2[] _uv;
    private int[] _tris;
    private Vector3[] _normals;
    private Color[] _meshColors;

    /// <summary>
    /// Without an atlas no buffers or pool are created, and the owning Interface is marked
    /// uninitialised with rerender reset.
    /// </summary>
    [ExecuteInEditMode()]
    public void Awake()
    {
        if (atlas == null)
        {
            mInterface.rerender = 0f;
            mInterface.initialized = false;
            return;
        }

        // Font atlases get 800 slots, one per letter, while other atlases get 300.
        if (atlas.type == AtlasType.FontAtlas)
            Initialize(4, 800);
        else
            Initialize(4, 300);
    }

    /// <summary>
    /// Returns false only in the editor while no mesh exists; it draws nothing itself.
    /// </summary>
    public bool DrawInterface()
    {
        if (Application.isEditor && mesh == null)
            return false;
        return true;
    }

    /// <summary>
    /// Blanks a slot by collapsing its four vertices to the origin, zeroing its UVs and whitening
    /// its colours. Triangle indices stay in place so the slot can be reused.
    /// </summary>
    private void ClearObjectFromMesh(int vc0, int vc1, int vc2, int vc3, int tc)
    {
        Color color = Color.white;
        Vector2 uv = Vector2.zero;
        Vector3 verts = Vector3.zero;

        _verts[vc0] = verts;
        _verts[vc1] = verts;
        _verts[vc2] = verts;
        _verts[vc3] = verts;

        _uv[vc0] = uv;
        _uv[vc1] = uv;
        _uv[vc2] = uv;
        _uv[vc3] = uv;

        _meshColors[vc0] = color;
        _meshColors[vc1] = color;
        _meshColors[vc2] = color;
        _meshColors[vc3] = color;
    }

    /// <summary>
    /// Two triangles per quad, (0,1,2) and (0,2,3), which share the first and third vertices.
    /// </summary>
    private void TriangleCalculation(int vc0, int vc1, int vc2, int vc3, int tc)
    {
        _tris[tc] = vc0;
        _tris[tc + 1] = vc1;
        _tris[tc + 2] = vc2;

        _tris[tc + 3] = vc0;
        _tris[tc + 4] = vc2;
        _tris[tc + 5] = vc3;
    }

    /// <summary>
    /// All four normals face Vector3.back, toward a camera looking along +Z.
    /// </summary>
    private void NormalCalculation(int vc0, int vc1, int vc2, int vc3)
    {
        _normals[vc0] = Vector3.back;
        _normals[vc1] = Vector3.back;
        _normals[vc2] = Vector3.back;
        _normals[vc3] = Vector3.back;
    }
}

/*
 * Fills the slots of caller-owned mesh arrays for one textured, tinted quad at a time. Each
 * CalculateMesh overload turns a base vertex index vc into the four consecutive slots vc to vc+3.
 * It then forwards them to the helpers it needs: corner positions, per-corner UVs from a
 * SpriteInfo, a single color, and two triangles written from index tc. Quads must not share slots;
 * stepping vc by 4 and tc by 6 packs them back to back.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeshCalculation
{

    // Method for vertex calculation
    public static void CalculateMesh(Vector3 orig, Vector3 size, ref Vector3[] verts, int vc){

        // The four corner slots; verts must hold at least vc+4 entries or the helper throws
        // IndexOutOfRangeException.
        int vc0 = (vc); int vc1 = (vc + 1);    int vc2 = (vc + 2);    int vc3 = (vc + 3);
        VertexCalculation(vc0, vc1, vc2, vc3, ref verts, ref orig, ref size);
    }

    // Method for mesh color calculation
    public static void CalculateMesh(ref Color[] meshColors, int vc, ref Color meshColor){

        int vc0 = (vc); int vc1 = (vc + 1);    int vc2 = (vc + 2);    int vc3 = (vc + 3);
        MeshColors(vc0, vc1, vc2, vc3, ref meshColors, ref meshColor);
    }

    // Method for UV calculation
    public static void CalculateMesh(ref Vector2[] uv, int vc, ref SpriteInfo spriteInfo, Vector2 position){

        int vc0 = (vc); int vc1 = (vc + 1);    int vc2 = (vc + 2);    int vc3 = (vc + 3);
        UVCalculation(vc0, vc1, vc2, vc3, ref uv, ref spriteInfo);
    }

    // Method for vertex and UV calculation
    public static void CalculateMesh(Vector3 orig, Vector3 size, ref Vector3[] verts, ref Vector2[] uv, int vc, int tc, ref SpriteInfo spriteInfo)
    {

        int vc0 = (vc);         int vc1 = (vc + 1);    int vc2 = (vc + 2);     int vc3 = (vc + 3);
        VertexCalculation(vc0, vc1, vc2, vc3, ref verts, ref orig, ref size);
        UVCalculation(vc0, vc1, vc2, vc3, ref uv, ref spriteInfo);
    }

    // Method for UV and Color calculation
    public static void CalculateMesh(ref Vector2[] uv, ref Color[] meshColors, int vc, ref SpriteInfo spriteInfo, ref Color meshColor){

        int vc0 = (vc); int vc1 = (vc + 1);    int vc2 = (vc + 2);    int vc3 = (vc + 3);
        UVCalculation(vc0, vc1, vc2, vc3, ref uv, ref spriteInfo);
        MeshColors(vc0, vc1, vc2, vc3, ref meshColors, ref meshColor);
    }

    // Method for vertex, UV and mesh color calculation
    public static void CalculateMesh(Vector3 orig, Vector3 size, ref Vector3[] verts, 
                                     ref Vector2[] uv, 
                                     ref int[] tris, 
                                     ref Color[] meshColors, int vc, ref SpriteInfo spriteInfo, ref Color meshColor
                                    )
    {

        int vc0 = (vc); int vc1 = (vc + 1);    int vc2 = (vc + 2);    int vc3 = (vc + 3);
        VertexCalculation(vc0, vc1, vc2, vc3, ref verts, ref orig, ref size);
        UVCalculation(vc0, vc1, vc2, vc3, ref uv, ref spriteInfo);
        MeshColors(vc0, vc1, vc2, vc3, ref meshColors, ref meshColor);
    }

    // Method for vertex, UV, mesh color and tris array calculation
    public static void CalculateMesh(Vector3 orig, Vector3 size, ref Vector3[] verts, 
                                     ref Vector2[] uv, 
                                     ref int[] tris, 
                                     ref Color[] meshColors, int vc, int tc, ref SpriteInfo spriteInfo, ref Color meshColor,
                                     float angle = 0f
                                    )
    {

        // Only this overload writes triangles and passes a rotation, so it alone yields a
        // complete, drawable quad.
        int vc0 = (vc); int vc1 = (vc + 1);    int vc2 = (vc + 2);    int vc3 = (vc + 3);

            // angle is in radians, since Mathf.Cos and Mathf.Sin are used; the default 0 keeps the
            // quad axis-aligned.
            VertexCalculation(vc0, vc1, vc2, vc3, ref verts, ref orig, ref size, angle);

        UVCalculation(vc0, vc1, vc2, vc3, ref uv, ref spriteInfo);
        MeshColors(vc0, vc1, vc2, vc3, ref meshColors, ref meshColor);
        TriangleCalculation(vc0, vc1, vc2, vc3, tc, ref tris);
    }

    // Vertex calculation method
    public static void VertexCalculation(int vc0, int vc1, int vc2, int vc3, ref Vector3[] verts, ref Vector3 orig, ref Vector3 size, float angle = 0f)
    {
        //if not rotated use default calculation
        if(angle == 0f){
            // Corners go top-left, top-right, bottom-right, bottom-left around orig, all at
            // orig.z; e.g. orig (0,0,0), size (2,4) gives (-1,2), (1,2), (1,-2), (-1,-2).
            verts[vc0] = (orig - new Vector3(size.x, -size.y, 0f) / 2);
            verts[vc1] = (orig - new Vector3(-size.x, -size.y, 0f) / 2);
            verts[vc2] = (orig - new Vector3(-size.x, size.y, 0f) / 2);
            verts[vc3] = (orig - new Vector3(size.x, size.y, 0f) / 2);
        }

        //angle calculations
        else
        {
            // Half extents are the corner offsets from the centre before rotation; orig is the
            // pivot.
            float posX = size.x / 2, posY = size.y / 2;
            float pivotX = orig.x;
            float pivotY = orig.y;
            float cosAngle = Mathf.Cos(angle);
            float sinAngle = Mathf.Sin(angle);
            float cosAngleX = cosAngle * posX;
            float sinAngleX = sinAngle * posX;
            float cosAngleY = cosAngle * posY;
            float sinAngleY = sinAngle * posY;

            // Each corner is its unrotated offset turned counter-clockwise by angle about orig, in
            // the same order as the unrotated case; e.g. half extents (1,2) at angle π/2 move
            // corner (-1,2) to (-2,-1).
            verts[vc0] = new Vector3(pivotX - cosAngleX - sinAngleY, pivotY - sinAngleX + cosAngleY, orig.z);
            verts[vc1] = new Vector3(pivotX + cosAngleX - sinAngleY, pivotY + sinAngleX + cosAngleY, orig.z);
            verts[vc2] = new Vector3(pivotX + cosAngleX + sinAngleY, pivotY + sinAngleX - cosAngleY, orig.z);
            verts[vc3] = new Vector3(pivotX - cosAngleX + sinAngleY, pivotY - sinAngleX - cosAngleY, orig.z);
            
        }
    }

    // UV calculation method
    public static void UVCalculation(int vc0, int vc1, int vc2, int vc3, ref Vector2[] uv, ref SpriteInfo spriteInfo)
    {
        // UV1 to UV4 must match the corner order top-left, top-right, bottom-right, bottom-left,
        // or the texture appears flipped or rotated.
        uv[vc0] = spriteInfo.UV1; uv[vc1] = spriteInfo.UV2; 
        uv[vc2] = spriteInfo.UV3; uv[vc3] = spriteInfo.UV4;
    }

    // Mesh color calculation
    public static void MeshColors(int vc0, int vc1, int vc2, int vc3, ref Color[] meshColors, ref Color meshColor)
    {

        // One color on all four corners gives a flat tint with no gradient.
        meshColors[vc0] = meshColor; meshColors[vc1] = meshColor; 
        meshColors[vc2] = meshColor; meshColors[vc3] = meshColor;
    }

    // Triangle calculation
    public static void TriangleCalculation(int vc0, int vc1, int vc2, int vc3, int tc, ref int[] tris)
    {
        // Two triangles share the diagonal vc0–vc2, each wound top-left, top-right, bottom-right
        // in the same direction; tris needs tc+6 entries.
        tris[tc + 0] = vc0; tris[tc + 1] = vc1; tris[tc + 2] = vc2;
        tris[tc + 3] = vc0; tris[tc + 4] = vc2; tris[tc + 5] = vc3;
    }
}

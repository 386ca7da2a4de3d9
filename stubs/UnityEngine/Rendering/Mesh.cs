// Stand-in for UnityEngine.Mesh: keeps vertices, triangles, uv, colours and normals with the engine's checks
// (triangles must index existing vertices; per-vertex arrays must match the vertex count), and computes real bounds
// and normals from the vertices. Nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verticesValue = new Vector3[0];
        int[] trianglesValue = new int[0];
        Vector2[] uvValue = new Vector2[0];
        Color[] colorsValue = new Color[0];
        Vector3[] normalsValue = new Vector3[0];
        Bounds boundsValue;
        bool dynamic;

        public Mesh() { }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name,
                verticesValue = (Vector3[])verticesValue.Clone(),
                trianglesValue = (int[])trianglesValue.Clone(),
                uvValue = (Vector2[])uvValue.Clone(),
                colorsValue = (Color[])colorsValue.Clone(),
                normalsValue = (Vector3[])normalsValue.Clone(),
                boundsValue = boundsValue,
                dynamic = dynamic,
            };
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])verticesValue.Clone(); }
            set
            {
                Vector3[] v = value ?? new Vector3[0];
                foreach (int i in trianglesValue)
                    if (i >= v.Length)
                    {
                        Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                        return;
                    }
                if (uvValue.Length != v.Length) uvValue = new Vector2[0];
                if (colorsValue.Length != v.Length) colorsValue = new Color[0];
                if (normalsValue.Length != v.Length) normalsValue = new Vector3[0];
                verticesValue = (Vector3[])v.Clone();
            }
        }

        /// <summary>Setting the triangles checks their indices and recalculates the bounds.</summary>
        public int[] triangles
        {
            get { return (int[])trianglesValue.Clone(); }
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                foreach (int i in t)
                    if (i < 0 || i >= verticesValue.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + verticesValue.Length);
                        return;
                    }
                trianglesValue = (int[])t.Clone();
                RecalculateBounds();
            }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvValue.Clone(); }
            set { if (PerVertex(value, "uv")) uvValue = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])colorsValue.Clone(); }
            set { if (PerVertex(value, "colors")) colorsValue = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])normalsValue.Clone(); }
            set { if (PerVertex(value, "normals")) normalsValue = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Bounds bounds { get { return boundsValue; } set { boundsValue = value; } }

        bool PerVertex(Array value, string what)
        {
            if (value == null || value.Length == 0 || value.Length == verticesValue.Length) return true;
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }

        /// <summary>Empties the mesh (the dynamic hint stays).</summary>
        public void Clear()
        {
            verticesValue = new Vector3[0];
            trianglesValue = new int[0];
            uvValue = new Vector2[0];
            colorsValue = new Color[0];
            normalsValue = new Vector3[0];
            boundsValue = new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>A hint that the mesh changes often; kept, changes nothing else.</summary>
        public void MarkDynamic() { dynamic = true; }

        /// <summary>The smallest box holding every vertex.</summary>
        public void RecalculateBounds()
        {
            if (verticesValue.Length == 0) { boundsValue = new Bounds(Vector3.zero, Vector3.zero); return; }
            var b = new Bounds(verticesValue[0], Vector3.zero);
            for (int i = 1; i < verticesValue.Length; i++) b.Encapsulate(verticesValue[i]);
            boundsValue = b;
        }

        /// <summary>Each vertex's normal is the normalised sum of the (area-weighted) normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[verticesValue.Length];
            for (int t = 0; t + 2 < trianglesValue.Length; t += 3)
            {
                int a = trianglesValue[t], b = trianglesValue[t + 1], c = trianglesValue[t + 2];
                Vector3 face = Vector3.Cross(verticesValue[b] - verticesValue[a], verticesValue[c] - verticesValue[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normalsValue = n;
        }
    }
}

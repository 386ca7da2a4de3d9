// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer, LineRenderer and MeshFilter:
// they draw nothing but keep their materials (reading .material gives the renderer its own copy, as the engine
// does), enabled, sorting order, positions and mesh, and report world bounds computed from the mesh and transform.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool enabledValue = true;
        Material[] sharedMaterialsValue = new Material[0];
        public int sortingOrder;
        [NonSerialized] bool[] ownCopy = new bool[0];

        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }

        public Material sharedMaterial
        {
            get { return sharedMaterialsValue.Length > 0 ? sharedMaterialsValue[0] : null; }
            set { SetSlot(0, value, false); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])sharedMaterialsValue.Clone(); }
            set { sharedMaterialsValue = value == null ? new Material[0] : (Material[])value.Clone(); ownCopy = new bool[sharedMaterialsValue.Length]; }
        }

        /// <summary>This renderer's own material: the shared one is copied the first time it is read.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterialsValue.Length == 0) SetSlot(0, new Material(Shader.Find("Standard")) { name = "Default-Material" }, false);
                return OwnCopy(0);
            }
            set { SetSlot(0, value, false); }
        }

        /// <summary>Every slot's own copy (copied on first read, as for material).</summary>
        public Material[] materials
        {
            get
            {
                var result = new Material[sharedMaterialsValue.Length];
                for (int i = 0; i < result.Length; i++) result[i] = OwnCopy(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        /// <summary>World-space box of the mesh this renderer shows (a point at the position when it has none).</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = LocalMesh();
                Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                return WorldBounds(transform, local);
            }
        }

        internal virtual Mesh LocalMesh()
        {
            MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
            return filter != null ? filter.sharedMesh : null;
        }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            if (t == null) return local;
            Vector3 min = local.min, max = local.max;
            Bounds result = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                result.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return result;
        }

        Material OwnCopy(int slot)
        {
            if (ownCopy.Length != sharedMaterialsValue.Length) Array.Resize(ref ownCopy, sharedMaterialsValue.Length);
            Material shared = sharedMaterialsValue[slot];
            if (shared == null || ownCopy[slot]) return shared;
            var copy = new Material(shared) { name = shared.name + " (Instance)" };
            SetSlot(slot, copy, true);
            return copy;
        }

        void SetSlot(int slot, Material value, bool own)
        {
            if (sharedMaterialsValue.Length <= slot) Array.Resize(ref sharedMaterialsValue, slot + 1);
            if (ownCopy.Length != sharedMaterialsValue.Length) Array.Resize(ref ownCopy, sharedMaterialsValue.Length);
            sharedMaterialsValue[slot] = value;
            ownCopy[slot] = own;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        internal override Mesh LocalMesh() { return sharedMesh; }
    }

    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        /// <summary>A new line has two points, as in the engine.</summary>
        Vector3[] positions = { Vector3.zero, Vector3.forward };

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        /// <summary>Takes as many points as fit in positionCount.</summary>
        public void SetPositions(Vector3[] points)
        {
            if (points == null) return;
            Array.Copy(points, positions, Math.Min(points.Length, positions.Length));
        }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class MeshFilter : Component
    {
        Mesh meshValue;
        [NonSerialized] bool ownCopy;

        public Mesh sharedMesh { get { return meshValue; } set { meshValue = value; ownCopy = false; } }

        /// <summary>This filter's own mesh: the shared one is copied the first time it is read.</summary>
        public Mesh mesh
        {
            get
            {
                if (meshValue == null) { meshValue = new Mesh(); ownCopy = true; }
                else if (!ownCopy) { meshValue = meshValue.Copy(); ownCopy = true; }
                return meshValue;
            }
            set { meshValue = value; ownCopy = value != null; }
        }
    }
}

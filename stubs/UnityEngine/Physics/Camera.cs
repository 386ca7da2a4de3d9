// Stand-in for UnityEngine.Camera: perspective/orthographic projection between world, screen (pixels, origin
// bottom-left) and viewport (0..1) space, from the camera's transform (it looks along its +z). Draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        float aspectSet;

        public Camera() { all.Add(this); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c == null);
                foreach (Camera c in all)
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>Width over height: the screen's unless set.</summary>
        public float aspect { get => aspectSet > 0 ? aspectSet : (float)pixelWidth / pixelHeight; set => aspectSet = value; }

        public void Render() { }

        // Half extents of the view at distance z along the view axis.
        float HalfH(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Pose3 pose = Pose3.Of(transform);
            Vector3 l = pose.InvRot(position - pose.p);
            float z = orthographic || Math.Abs(l.z) > 1e-7f ? l.z : 1e-7f;
            float hh = HalfH(z), hw = hh * aspect;
            return new Vector3((l.x / hw + 1) / 2, (l.y / hh + 1) / 2, l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// <summary>position.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Pose3 pose = Pose3.Of(transform);
            float hh = HalfH(position.z), hw = hh * aspect;
            float nx = position.x / pixelWidth * 2 - 1, ny = position.y / pixelHeight * 2 - 1;
            return pose.p + pose.Rot(new Vector3(nx * hw, ny * hh, position.z));
        }

        /// <summary>The ray from the near plane through the screen point (parallel to the view axis when orthographic).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Pose3 pose = Pose3.Of(transform);
            Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? pose.Rot(new Vector3(0, 0, 1)) : start - pose.p;
            return new Ray(start, dir);
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): Camera (its projection computed from its transform and the Screen size) and GeometryUtility.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// No image is rendered; the camera only keeps its settings and maps points between world,
    /// viewport and screen, whereas Unity's draws the scene.
    /// </summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> sCameras = new List<Camera>();
        public Camera() { sCameras.Add(this); }

        static IEnumerable<Camera> Live()
        {
            sCameras.RemoveAll(c => c == null);
            return sCameras.Where(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy);
        }
        // The first enabled camera tagged "MainCamera".
        public static Camera main => Live().FirstOrDefault(c => c.gameObject.CompareTag("MainCamera"));
        public static Camera mainCamera => main;
        public static Camera[] allCameras => Live().ToArray();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>
        /// The getter is internal here, while Unity exposes it publicly.
        /// </summary>
        public bool orthographic { internal get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        // Normalized viewport rectangle on the screen.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        /// <summary>
        /// Private here, though Unity offers pixelRect publicly.
        /// </summary>
        Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

        Vector3 Pos => transform != null ? transform.position : Vector3.zero;
        Quaternion Rot => transform != null ? transform.rotation : Quaternion.identity;
        // Half the view's height and width at distance z along the view direction.
        Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(Rot) * (p - Pos);
            Vector2 s = HalfSize(l.z);
            return new Vector3(s.x != 0f ? 0.5f + 0.5f * l.x / s.x : 0.5f, s.y != 0f ? 0.5f + 0.5f * l.y / s.y : 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 s = HalfSize(v.z);
            return Pos + Rot * new Vector3((v.x * 2f - 1f) * s.x, (v.y * 2f - 1f) * s.y, v.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        /// <summary>
        /// Private here, though Unity offers ScreenToViewportPoint publicly.
        /// </summary>
        Vector3 ScreenToViewportPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (p.x - r.x) / r.width : 0f, r.height != 0f ? (p.y - r.y) / r.height : 0f, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));

        // Left, right, bottom, top, near and far, their normals pointing inside.
        internal Plane[] FrustumPlanes()
        {
            Quaternion q = Rot;
            Vector3 p = Pos, f = q * Vector3.forward, r = q * Vector3.right, u = q * Vector3.up;
            Plane[] planes = new Plane[6];
            if (orthographic)
            {
                Vector2 s = HalfSize(0f);
                planes[0] = new Plane(r, p - r * s.x); planes[1] = new Plane(-r, p + r * s.x);
                planes[2] = new Plane(u, p - u * s.y); planes[3] = new Plane(-u, p + u * s.y);
            }
            else
            {
                float hv = fieldOfView * 0.5f * Mathf.Deg2Rad, hh = (float)System.Math.Atan(System.Math.Tan(hv) * aspect);
                planes[0] = new Plane(r * Mathf.Cos(hh) + f * Mathf.Sin(hh), p); planes[1] = new Plane(-r * Mathf.Cos(hh) + f * Mathf.Sin(hh), p);
                planes[2] = new Plane(u * Mathf.Cos(hv) + f * Mathf.Sin(hv), p); planes[3] = new Plane(-u * Mathf.Cos(hv) + f * Mathf.Sin(hv), p);
            }
            planes[4] = new Plane(f, p + f * nearClipPlane);
            planes[5] = new Plane(-f, p + f * farClipPlane);
            return planes;
        }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) => camera.FrustumPlanes();
    }
}

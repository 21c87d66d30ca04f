// Stand-in for the Unity engine (UnityEngine): Rect, Bounds, Ray and Plane.
namespace UnityEngine
{
    public struct Rect
    {
        float mX, mY, mW, mH;
        public Rect(float x, float y, float width, float height) { mX = x; mY = y; mW = width; mH = height; }
        public Rect(Rect r) : this(r.x, r.y, r.width, r.height) { }
        public float x { get => mX; set => mX = value; }
        public float y { get => mY; set => mY = value; }
        public float width { get => mW; set => mW = value; }
        public float height { get => mH; set => mH = value; }
        public bool Contains(Vector2 p) => p.x >= mX && p.x < mX + mW && p.y >= mY && p.y < mY + mH;
    }

    public struct Bounds
    {
        Vector3 mCenter, mExtents;
        /// <summary>
        /// Internal here, while Unity's Bounds constructor is public.
        /// </summary>
        internal Bounds(Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }
        public Vector3 center { get => mCenter; set => mCenter = value; }
        public Vector3 extents { get => mExtents; set => mExtents = value; }
        public Vector3 size => mExtents * 2f;
        Vector3 min => mCenter - mExtents;
        Vector3 max => mCenter + mExtents;
        internal void Encapsulate(Vector3 p) { Vector3 lo = Vector3.Min(min, p), hi = Vector3.Max(max, p); mExtents = (hi - lo) * 0.5f; mCenter = lo + mExtents; }
    }

    public struct Ray
    {
        Vector3 mOrigin, mDirection;
        public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction.normalized; }
        /// <summary>
        /// The getter is internal here, whereas Unity's origin is public to read.
        /// </summary>
        public Vector3 origin { internal get => mOrigin; set => mOrigin = value; }
        public Vector3 direction { get => mDirection; set => mDirection = value.normalized; }
        public Vector3 GetPoint(float distance) => mOrigin + mDirection * distance;
    }

    public struct Plane
    {
        Vector3 mNormal;
        float mDistance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { mNormal = inNormal.normalized; mDistance = -Vector3.Dot(mNormal, inPoint); }
        public Vector3 normal => mNormal;
        public float distance => mDistance;
        public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(mNormal, p) + mDistance;
        public bool GetSide(Vector3 p) => GetDistanceToPoint(p) > 0f;
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, mNormal), ndot = -Vector3.Dot(ray.origin, mNormal) - mDistance;
            if (vdot == 0f) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}

// Stand-in for UnityEngine.Bounds (Unity engine).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            _extents = size * 0.5f;
        }

        public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
        /// <summary>
        /// Extents is read-only in this stub, unlike Unity, where it can also be set.
        /// </summary>
        public Vector3 extents { get { return _extents; } }
        public Vector3 min { get { return center - _extents; } }
        public Vector3 max { get { return center + _extents; } }

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            lo = new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z));
            hi = new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z));
            center = (lo + hi) * 0.5f;
            _extents = (hi - lo) * 0.5f;
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }
    }
}

using UnityEngine;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// A Catmull-Rom curve through all the points: t = 0 gives the first point, t = 1 the last.
    /// </summary>
    public static class CatmullRomSpline
    {
        public static Vector3 Calculate(float t, Vector3[] points)
        {
            if (points.Length == 1) return points[0];

            int sections = points.Length - 1;
            float position = Mathf.Clamp01(t) * sections;
            int i = Mathf.Min((int) position, sections - 1);
            float u = position - i;

            // The ends are extended by mirroring, so the curve starts and stops on the end points.
            Vector3 p1 = points[i];
            Vector3 p2 = points[i + 1];
            Vector3 p0 = i > 0 ? points[i - 1] : p1 + (p1 - p2);
            Vector3 p3 = i + 2 < points.Length ? points[i + 2] : p2 + (p2 - p1);

            float u2 = u * u;
            float u3 = u2 * u;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}

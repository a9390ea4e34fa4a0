/*
 * Linear interpolation for floats, and per component for 2D and 3D vectors. t is not clamped, so
 * Lerp(2, 4, 1.5) gives 5.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils.MonsterTween
{
    public class TweenUtils
    {
        public static Vector2 Lerp(Vector2 start, Vector2 end, float t)
        {
            return new Vector2(Lerp(start.x, end.x, t), Lerp(start.y, end.y, t));
        }

        public static Vector3 Lerp(Vector3 start, Vector3 end, float t)
        {
            return new Vector3(Lerp(start.x, end.x, t), Lerp(start.y, end.y, t), Lerp(start.z, end.z, t));
        }

        public static float Lerp(float start, float end, float t)
        {
            return start + (end - start) * t;
        }
    }
}

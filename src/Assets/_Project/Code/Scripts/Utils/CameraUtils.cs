/*
 * Extension that returns the world-space rectangle between a camera's bottom-left and top-right
 * viewport corners.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    public static class CameraUtils {
        public static Rect WorldSpaceRect(this Camera camera) {
            // A Vector2 converts with z 0, so the corners lie zero distance from the camera, which
            // suits orthographic cameras.
            var bottomLeft = camera.ViewportToWorldPoint(new Vector2(0, 0));
            var topRight = camera.ViewportToWorldPoint(new Vector2(1, 1));
            return new Rect {
                xMin = bottomLeft.x,
                xMax = topRight.x,
                yMin = bottomLeft.y,
                yMax = topRight.y
            };
        }
    }
}

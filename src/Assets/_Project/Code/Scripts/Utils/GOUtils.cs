/*
 * Static helpers that switch GameObjects on or off, find the first one by active state, and
 * destroy every descendant of given objects. Each delete then unloads unused assets and can force
 * a garbage collection.
 */
using System;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    public class GOUtils {
        public GOUtils() {
        }

        public static void set(GameObject[] gos, bool active) {
            foreach (var c in gos) {
                c.SetActive(active);
            }
        }

        public static void set(GameObject go, bool active) {
            go.SetActive(active);
        }

        /// <summary>
        /// An index outside the array matches nothing, so no object changes.
        /// </summary>
        public static void setIndex(GameObject[] gos, int index, bool active) {
            var i = 0;
            foreach (var c in gos) {
                if (i == index) {
                    c.SetActive(active);
                    break;
                }
                i += 1;
            }
        }

        /// <summary>
        /// activeSelf ignores the parents' state; the method returns -1 when no element matches.
        /// </summary>
        public static int getFirstIndex(GameObject[] gos, bool active) {
            var i = 0;
            foreach (var c in gos) {
                if (c.activeSelf == active) return i;
                i += 1;
            }
            return -1;
        }

        public static void delete(GameObject[] gos, bool forceGC=true) {
            foreach (var parent in gos)
                foreach (var element in parent.GetComponentsInChildren<Transform>(true)) {
                    // GetComponentsInChildren also returns the parent's own Transform, so this
                    // check keeps the parent; the true argument includes inactive children.
                    if (parent != element.gameObject)
                        UnityEngine.Object.Destroy(element.gameObject);
                }
            Resources.UnloadUnusedAssets();
            if (forceGC) GC.Collect();
        }

        public static void delete(GameObject go, bool forceGC=true) {
            foreach (var element in go.GetComponentsInChildren<Transform>(true)) {
                if (go != element.gameObject)
                    UnityEngine.Object.Destroy(element.gameObject);
            }
            Resources.UnloadUnusedAssets();
            if (forceGC) GC.Collect();
        }
    }
}

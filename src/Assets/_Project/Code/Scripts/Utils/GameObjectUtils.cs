/*
 * Builds factory delegates that clone a prototype with Instantiate on each call. The generic form
 * clones the component's GameObject and returns the matching component from the clone.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    public static class GameObjectUtils {
        [Pure, NotNull]
        public static Func<GameObject> CreateFactory([NotNull]this GameObject prototype) {
            // The null check runs when the factory is built, not when it is called.
            if (prototype == null) throw new ArgumentNullException("prototype");
            return () => UnityEngine.Object.Instantiate(prototype);
        }

        [NotNull, Pure]
        public static Func<T> CreateFactory<T>([NotNull]this T prototype) where T : Component {
            var fact = prototype.gameObject.CreateFactory();
            return () => fact().GetComponent<T>();
        }
    }
}

using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    public static class GameObjectUtils {
        [Pure, NotNull]
        public static Func<GameObject> CreateFactory([NotNull]this GameObject prototype) {
            if (prototype == null) throw new ArgumentNullException("prototype");
            return () => {
                var c = prototype.gameObject;
                var clone = UnityEngine.Object.Instantiate(c);
                return clone;
            };
        }

        [NotNull, Pure]
        public static Func<T> CreateFactory<T>([NotNull]this T prototype) where T : Component {
            var fact = prototype.gameObject.CreateFactory();
            return () => {
                var p = fact();
                return p.GetComponent<T>();
            };
        }
    }
}

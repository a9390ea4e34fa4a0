/*
 * Generic helpers that turn enum values into names and back and list an enum's values or names; T
 * has to be an enum type, or the System.Enum calls throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.QuareLio.Utils {
    public static class EnumUtils {
        public static string GetName<T>(this T enumm) {
            return Enum.GetName(typeof (T), enumm);
        }

        public static T Parse<T>(string enumName) {
            // Matching is case-sensitive, and a name that is not in the enum throws.
            return (T) Enum.Parse(typeof (T), enumName);
        }

        public static IEnumerable<T> GetValues<T>() {
            return Enum.GetValues(typeof (T)).Cast<T>();
        }

        /// <summary>
        /// Names come out in the order that Enum.GetValues gives, which is sorted by underlying
        /// value.
        /// </summary>
        public static IEnumerable<string> GetStringValues<T>() {
            var enumNames = new List<string>();
            var elements = GetValues<T>();
            foreach (var element in elements) {
                enumNames.Add(GetName(element));
            }
            return enumNames;
        }
    }
}

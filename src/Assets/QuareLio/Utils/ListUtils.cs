/*
 * Extension methods for lists and arrays: in-place shuffles, random picks, and conversion to a
 * linked list or a sorted dictionary. Randomness for IList comes from one System.Random shared by
 * all callers, while the array pick uses Unity's random generator.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Random = System.Random;

namespace Assets.QuareLio.Utils {
    public static class ListUtils {
        private static readonly Random rng = new Random();

        /// <summary>
        /// Fisher–Yates shuffle: n walks down from Count-1 and each slot is swapped with a random
        /// index in 0..n, e.g. for 3 items it picks from 0..2 and then from 0..1. Empty and
        /// one-item lists are left as they are.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list) {
            var n = list.Count;
            while (n > 1) {
                n--;
                var k = rng.Next(0, n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Shuffles only indices startIndex up to endIndex-1, with endIndex exclusive; e.g. start 2
        /// and end 5 shuffles positions 2, 3 and 4.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, int startIndex, int endIndex) {
            var n = endIndex;
            while (n > startIndex + 1) {
                n--;
                var k = rng.Next(startIndex, n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// An empty list throws, because the index drawn is 0 and position 0 does not exist.
        /// </summary>
        public static T RandomItem<T>(this IList<T> list) {
            return list[rng.Next(0, list.Count)];
        }

        public static T RandomItem<T>(this T[] list) {
            // Unity's integer Range excludes its max, so any index from 0 to Length-1 can be
            // chosen.
            return list[UnityEngine.Random.Range(0, list.Length)];
        }

        public static LinkedList<T> ToLinkedList<T>([NotNull] this IEnumerable<T> enumerable) {
            return new LinkedList<T>(enumerable);
        }

        [Pure]
        [NotNull]
        public static SortedDictionary<TKey, TValue> ToSortedDictionary<TKey, TValue>(
            [NotNull] this IEnumerable<KeyValuePair<TKey, TValue>> enumerable)
            where TKey : IComparable<TKey> {
            var dictionary = new SortedDictionary<TKey, TValue>();
            foreach (var keyValuePair in enumerable) {
                // Add throws on a duplicate key.
                dictionary.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return dictionary;
        }

        public static T LastItem<T>([NotNull] this T[] array) {
            // An empty array throws.
            return array[array.Length - 1];
        }
    }
}

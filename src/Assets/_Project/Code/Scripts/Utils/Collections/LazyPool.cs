/*
 * Hands out reusable objects. LazyPool builds items on demand through a generator and recycles the
 * ones that are released, tracking them by index. LazyMultiPool keeps one such pool per non-null
 * prototype and lets a selector choose which pool serves each request. An Item stays in its pool's
 * list for good; releasing it only queues its index, so a later GetOrCreate returns that same Item
 * instead of creating a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.QuareLio.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils.Collections {
    public sealed class LazyMultiPool<T> where T : class {
        readonly LazyPool<T>[] _pools;
        readonly Func<ReadOnlyArray<T>, int> _selector;
        readonly ReadOnlyArray<T> _prototypes;

        internal LazyMultiPool([NotNull]IEnumerable<T> prototypes, [NotNull]Func<T, Func<T>> createFactory, [NotNull]Func<ReadOnlyArray<T>, int> selector) {
            // Null prototypes are dropped first, so pool indices match positions in _prototypes
            // rather than in the input sequence.
            _prototypes = new ReadOnlyArray<T>(prototypes.Where(p => p!=null).ToArray());
            // createFactory runs once per prototype here; the generator it returns runs later,
            // only when that pool has no free item.
            _pools = _prototypes.Select(p => new LazyPool<T>(createFactory(p))).ToArray();
            _selector = selector;
        }

        [NotNull]
        public LazyPool<T>.Item GetOrCreate() {
            var poolIndex = _selector(_prototypes);
            // Example: with three prototypes the selector must return 0, 1 or 2; 3 or -1 throws
            // before any pool is touched.
            if (poolIndex < 0 || poolIndex >= _pools.Length)
                throw new InvalidOperationException("selector function returned an index out of range!");
            return _pools[poolIndex].GetOrCreate();
        }
    }

    public static class LazyMultiPool {
        private static int UniformSelector<T>([NotNull]ReadOnlyArray<T> l) {
            // Integer Range excludes the upper bound, so three prototypes give 0, 1 or 2; with
            // none it yields 0, and GetOrCreate then throws.
            return UnityEngine.Random.Range(0, l.Length);
        }

        [Pure, NotNull]
        public static LazyMultiPool<T> FromPrototypes<T>([NotNull]IEnumerable<T> prototypes, [NotNull]Func<T, Func<T>> createFactory) where T : class {
            return new LazyMultiPool<T>(prototypes, createFactory, UniformSelector);
        }
    }

    public sealed class LazyPool<T> where T : class {
        public LazyPool(Func<T> generator) {
            _generator = generator;
            _items = new List<Item>();
            _freeIndices = new LinkedList<int>();
        }

        private Item Create() {
            var value = _generator();
            // The new item's index equals its position in _items, which is the value Release later
            // queues for reuse.
            var index = _items.Count;
            var item = new Item(this, index, value);
            _items.Add(item);
            return item;
        }

        public Item GetOrCreate() {
            // With no released index waiting, a fresh item comes from the generator; otherwise the
            // oldest released index is reused first.
            if (_freeIndices.First == null) return Create();
            var firstIndex = _freeIndices.First.Value;
            _freeIndices.RemoveFirst();
            return _items[firstIndex];
        }

        private readonly Func<T> _generator;
        private readonly List<Item> _items;
        private readonly LinkedList<int> _freeIndices;

        public sealed class Item : IDisposable {
            internal Item(LazyPool<T> pool, int index, T value) {
                _pool = pool;
                _index = index;
                _value = value;
            }

            void IDisposable.Dispose() {
                Release();
            }

            public T Value {
                get { return _value; }
            }

            public void Release() {
                // Appending to the back keeps reuse in release order.
                _pool._freeIndices.AddLast(_index);
            }

            private readonly LazyPool<T> _pool;
            private readonly int _index;
            private readonly T _value;
        }
    }

    /// <summary>
    /// Wraps an array with an read-only enumerator (and allows some basic query).
    /// </summary>
    public sealed class ReadOnlyArray<T> : IEnumerable<T> {
        public ReadOnlyArray([NotNull]T[] array) {
            _array = array;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return _array.GetEnumerator();
        }

        public T this[int index] {
            get {
                if (_array.Length < index) throw new IndexOutOfRangeException();
                return _array[index];
            }
        }

        public int Length {
            get { return _array.Length; }
        }

        [Pure]
        public int FindIndexOf([NotNull]Predicate<T> predicate) {
            // Returns the first matching position, or -1 when nothing matches or the array is
            // empty.
            for (var i = 0; i < _array.Length; i++)
                if (predicate(_array[i]))
                    return i;
            return -1;
        }

        public IEnumerator<T> GetEnumerator() {
            return ((IEnumerable<T>)_array).GetEnumerator();
        }

        private readonly T[] _array;
    }
}

/*
 * Defers creating a value until Value is first read and then caches it. Because null marks a value
 * not yet created, a factory that returns null runs again on every read.
 */
using System;

namespace Assets._Project.Code.Scripts.Utils
{
    /// <summary>
    /// Simple Lazy initialization wrapper class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class Lazy<T> where T : class
    {
        #region Fields

        private T value;
        private readonly Func<T> _factory;

        #endregion

        #region Properties

        public T Value => value ?? (value = _factory());

        #endregion

        #region Constructors

        public Lazy(Func<T> factory)
        {
            _factory = factory;
        }

        #endregion
    }
}

using UnityEngine;

namespace TouchScript.InputSources
{
    /// <summary>
    /// Interface for converting input coordinates.
    /// </summary>
    public interface ICoordinatesRemapper
    {
        /// <summary>
        /// Remaps the supplied point from one coordinate system to some other system.
        /// </summary>
        /// <param name="input">The input coordinates.</param>
        /// <returns>Remapped coordinates.</returns>
        Vector2 Remap(Vector2 input);
    }
}

namespace TouchScript.Layers
{
    /// <summary>
    /// Serves as an api for TouchLayer to adjust it's behaviour
    /// </summary>
    public interface ILayerDelegate
    {
        /// <summary>
        /// Called by a layer before it tries to assign a touch to an object from this layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="touch">The touch.</param>
        /// <returns><c>true</c> - allow touch assignment to this layer; <c>false</c> - don't assign a touch to this layer.</returns>
        bool ShouldReceiveTouch(TouchLayer layer, TouchPoint touch);
    }
}

namespace TouchScript.InputSources
{
    /// <summary>
    /// Must be implemented by any input source for TouchManager.
    /// </summary>
    public interface IInputSource
    {
        /// <summary>
        /// Gets or sets the coordinates remapper used to convert coordinates.
        /// </summary>
        /// <value>The coordinates remapper.</value>
        ICoordinatesRemapper CoordinatesRemapper { get; set; }

        /// <summary>
        /// Forces an update of input. Called by <see cref="TouchManager"/>.
        /// </summary>
        void UpdateInput();

        /// <summary>
        /// Requests cancelling of a touch point.
        /// </summary>
        /// <param name="touch">The touch.</param>
        /// <param name="return">If set to <c>true</c> touch ID is returned to the pool.</param>
        void CancelTouch(TouchPoint touch, bool @return);
    }
}

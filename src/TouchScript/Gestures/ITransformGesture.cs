/*
 * Transform gestures raise started, ongoing and completed events, and ApplyTransform applies the
 * gesture's change to the given Transform.
 */
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public interface ITransformGesture
    {
        event EventHandler<EventArgs> TransformStarted;
        event EventHandler<EventArgs> Transformed;
        event EventHandler<EventArgs> TransformCompleted;

        void ApplyTransform(Transform target);
    }
}

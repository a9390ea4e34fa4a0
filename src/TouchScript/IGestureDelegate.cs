/*
 * Lets a delegate veto gesture steps: whether a gesture receives a touch, whether it begins, and
 * whether it recognizes alongside another.
 */
using TouchScript.Gestures;

namespace TouchScript
{
	public interface IGestureDelegate
    {
		bool ShouldReceiveTouch(Gesture gesture, TouchPoint touch);

		bool ShouldBegin(Gesture gesture);

		bool ShouldRecognizeSimultaneously(Gesture first, Gesture second);
	}
}

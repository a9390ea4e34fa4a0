/*
 * Requires a gesture manager to expose a settable, global IGestureDelegate instance.
 */
namespace TouchScript
{
	public interface IGestureManager
	{
		IGestureDelegate GlobalGestureDelegate { get; set; }
	}
}

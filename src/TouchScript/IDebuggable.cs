/*
 * Lets TouchScript components expose a readable and writable DebugMode switch.
 */
namespace TouchScript
{
	public interface IDebuggable
	{
		bool DebugMode { get; set; }
	}
}

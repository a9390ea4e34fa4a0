/*
 * Describes a display device by a settable name and DPI value.
 */
using UnityEngine;

namespace TouchScript.Devices.Display
{
	public interface IDisplayDevice
    {
        string Name { get; set; }

		float DPI { get; set; }
    }
}

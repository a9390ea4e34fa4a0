/*
 * Declares Callback, a parameterless void delegate in the Uween namespace.
 */
using UnityEngine;

namespace Uween
{
	public delegate void Callback();
}

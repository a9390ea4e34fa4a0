/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace PrileMex {
	public class CustomGizmo : MonoBehaviour {
		
	}
}

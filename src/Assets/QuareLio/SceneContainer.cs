/*
 * Empty component with no fields or behaviour, usable only as a marker.
 */
using UnityEngine;

namespace Assets.QuareLio {
	public class SceneContainer : MonoBehaviour {
	
	}
}

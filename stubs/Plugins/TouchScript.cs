// Stand-in for the TouchScript plugin's TouchPoint, Gestures.Gesture and Layers.TouchLayer types,
// which the game's own TouchScript interfaces (src/TouchScript) name in their signatures.
// Plain types with no behaviour.
using UnityEngine;

namespace TouchScript
{
    public class TouchPoint
    {
    }
}

namespace TouchScript.Gestures
{
    public class Gesture : MonoBehaviour
    {
    }
}

namespace TouchScript.Layers
{
    public class TouchLayer : MonoBehaviour
    {
    }
}

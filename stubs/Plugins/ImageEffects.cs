// Stand-in for Unity Standard Assets' image effects (UnityStandardAssets.ImageEffects):
// MotionBlur and BlurOptimized as plain components that the scripts enable and disable.
// Nothing renders.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : MonoBehaviour
    {
    }

    public class BlurOptimized : MonoBehaviour
    {
    }
}

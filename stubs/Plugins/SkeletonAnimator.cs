// Stand-in for the Spine runtime's SkeletonAnimator component (Assets.Plugins.Spine):
// a component holding a skeleton whose setup-pose resets the state behaviours call. Nothing renders.
using UnityEngine;

namespace Assets.Plugins.Spine
{
    public class SkeletonAnimator : MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();
    }

    /// <summary>The skeleton of a SkeletonAnimator; there are no bones or slots, so it only counts the setup-pose resets it is asked for.</summary>
    public class Skeleton
    {
        public int bonesResets, slotsResets;

        public void SetBonesToSetupPose()
        {
            bonesResets++;
        }

        public void SetSlotsToSetupPose()
        {
            slotsResets++;
        }
    }
}

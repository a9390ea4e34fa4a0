/*
 * Two animator state behaviours that return a Spine skeleton's bones and/or slots to their setup
 * pose, one when its state is entered and one when it is exited. Each looks up the
 * SkeletonAnimator on the animator's GameObject. It does nothing if there is none or it has no
 * skeleton yet. By default only slots are reset.
 */
using Assets.Plugins.Spine;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils.Mecanim
{
    public sealed class ResetToBindPoseOnStateEnter : StateMachineBehaviour
    {
        public bool SetupBones;
        public bool SetupSlots = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {            
            var skeletonAnimator = animator.GetComponent<SkeletonAnimator>();
            if (skeletonAnimator == null)
            {
                return;
            }
            // Bones and slots are reset independently, so either flag can be set alone.
            if (SetupBones && skeletonAnimator.skeleton != null)
            {
                skeletonAnimator.skeleton.SetBonesToSetupPose();
            }
            if (SetupSlots && skeletonAnimator.skeleton != null)
            {
                skeletonAnimator.skeleton.SetSlotsToSetupPose();
            }
        }
    }

    public sealed class ResetToBindPoseOnStateExit : StateMachineBehaviour
    {
        public bool SetupBones;
        public bool SetupSlots = true;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Same lookup and checks as the entry variant; only the callback timing differs.
            var skeletonAnimator = animator.GetComponent<SkeletonAnimator>();
            if (skeletonAnimator == null)
            {
                return;
            }
            if (SetupBones && skeletonAnimator.skeleton != null)
            {
                skeletonAnimator.skeleton.SetBonesToSetupPose();
            }
            if (SetupSlots && skeletonAnimator.skeleton != null)
            {
                skeletonAnimator.skeleton.SetSlotsToSetupPose();
            }
        }
    }
}

/*
 * Animator state behaviour that, on every entry into its state, logs and then sets the animator
 * bool parameter named BoolName to false.
 */
using Assets.Plugins.Spine;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils.Mecanim
{
    public sealed class DisableBoolOnStateEnter : StateMachineBehaviour
    {
        public string BoolName;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Debug.Log("Setting bool " + BoolName + " to false!");
            animator.SetBool(BoolName, false);
        }
    }
}

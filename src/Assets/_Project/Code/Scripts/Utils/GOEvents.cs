/*
 * On each enable, when onEnableEvent is set, sends message by name to OnCompleteTarget, ignoring a
 * missing receiver, so the target must be assigned.
 */
using Assets.QuareLio.Utils;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    public class GOEvents : MonoBehaviour {
        [Header("On Enable")]
        public bool onEnableEvent;

        public GameObject OnCompleteTarget;
        public string message = string.Empty;

        private void OnEnable() {
            if (onEnableEvent) OnCompleteTarget.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/*
 * Forwards an OnTouchTap message, such as the touch dispatcher sends, to target as the method
 * named messageOnTap, ignoring the position.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils.Profile
{
    public class OnButtonDown : MonoBehaviour
    {
        public GameObject target;
        public string messageOnTap;

        private void Awake()
        {
        }

        public void OnTouchTap(Vector2 pos)
        {
            target.SendMessage(messageOnTap, SendMessageOptions.DontRequireReceiver);
        }
    }
}

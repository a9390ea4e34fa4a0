/*
 * Base for button components where T is the deriving class itself. A click on the Button on the
 * same GameObject raises Triggered with that derived instance.
 */
using Assets._Project.Code.Scripts.App.Managers;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Project.Code.Scripts.Utils.Profile
{
    public class ButtonTrigger<T> : MonoBehaviour where T : ButtonTrigger<T>
    {
        private Button button;

        public event Action<T> Triggered;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(Trigger);
        }

        private void Trigger()
        {
            Triggered.Dispatch(this as T);
        }
    }
}

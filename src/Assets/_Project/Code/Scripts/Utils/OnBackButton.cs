/*
 * Turns an Escape key press, which is also the Android back button, into a SendMessage call on
 * target for the method named in sendMessage, but only while target is active. Global elements are
 * despawned first. With enableDelayFeature, further presses are ignored for a quarter second.
 */
using System.Collections;
using Assets._Project.Code.Scripts.App.Managers.GlobalElement;
using Assets.QuareLio;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils
{
    public class OnBackButton : MonoBehaviour
    {
        public GameObject target;
        public string sendMessage;

        public bool _enabled;

        public bool enableDelayFeature = true;

        private void Start()
        {
            _enabled = true;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) &&
                    _enabled &&
                    target.activeSelf &&
                    target.activeInHierarchy)
            {
                // Despawn the global element click before sending the hardware button message
                if (Singleton<GlobalElementManager>.Instance != null) {
                    Singleton<GlobalElementManager>.Instance.despawnAll();
                }
                if (enableDelayFeature) {
                    _enabled = false;
                    StartCoroutine (delayEnabled ());
                }
                target.SendMessage (sendMessage, SendMessageOptions.DontRequireReceiver);
            }
        }

        IEnumerator delayEnabled()
        {
            // A realtime wait, so the lockout lasts 0.25 seconds even while Time.timeScale is
            // lowered.
            yield return new WaitForSecondsRealtime (0.25f);
            _enabled = true;
        }

    }
}

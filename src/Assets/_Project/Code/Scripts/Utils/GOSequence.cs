/*
 * Shows an array of GameObjects one after another with fixed delays, optionally hiding each after
 * its turn, then sends a message to a target. Awake hides all of them except possibly the first.
 * Each enable restarts the sequence when onEnable is set.
 */
using System.Collections;
using Assets.QuareLio.Utils;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    public class GOSequence : MonoBehaviour {
        public GameObject[] elements;
        public bool disablePreviousItem;
        public bool disableLastItemOnComplete;

        [Header("On Complete")]
        public bool enableOnCompleteMessage;

        public GameObject OnCompleteTarget;

        [Range(0, 5)] public float startDelay = 0.35f;

        [Range(0, 5)] public float gapDelay = 0.25f;

        public bool onEnable = true;
        public bool enableFirstItemAtStart = true;
        public string message = string.Empty;

        private void Awake() {
            foreach (var c in elements) {
                // Compares by reference against elements[0] to decide which element stays active.
                if (enableFirstItemAtStart && elements[0] == c)
                    c.SetActive(true);
                else
                    c.SetActive(false);
            }
        }

        private void OnEnable() {
            if (onEnable) Run();
        }

        public void Run() {
            StartCoroutine(runCo());
        }

        IEnumerator runCo() {
            yield return new WaitForSeconds(startDelay);

            foreach (var g in elements) {
                g.SetActive(true);
                yield return new WaitForSeconds(gapDelay);
                if (elements[elements.Length - 1] != g) {
                    // Each item is hidden just before the next one appears. With startDelay 0.35
                    // and gapDelay 0.25, the first item shows at 0.35 s and gives way to the
                    // second at 0.60 s.
                    if (disablePreviousItem)
                        g.SetActive(false);
                }
                else if (disableLastItemOnComplete) g.SetActive(false);
            }

            yield return new WaitForFixedUpdate();

            if (enableOnCompleteMessage) OnCompleteTarget.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }
}

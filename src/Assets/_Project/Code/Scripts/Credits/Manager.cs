/*
 * Fades a splash RectTransform in with LeanTween, then hands progress to Timeout.Set, which fades
 * the splash out and loads targetScene when that fade completes.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets.QuareLio.Utils;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Credits {
    public class Manager : MonoBehaviour {
        public float delay;
        public SceneManager.Scene targetScene;
        public bool showLoader;
        public RectTransform splash;
        public float fadeDuration;

        private void Awake() {}

        void Start () {
            LeanTween.alpha(splash, 1, fadeDuration).setFrom(0);
            // The wait given to Timeout.Set is delay minus fadeDuration, so delay 5 and
            // fadeDuration 1 pass 4.
            Timeout.Set(progress, delay-fadeDuration);
        }

        private void progress() {
            LeanTween.alpha(splash, 0, fadeDuration).setOnComplete(() => {
                SceneManager.Load(targetScene, showLoader);
            });
        }
    }
}

/*
 * Shows or hides target when a UI pointer click reaches this object through the EventSystem, once
 * a pulse tween and an optional random voice clip have both finished. Unlike the touch-driven
 * buttons, the pulse starts inside clicked, together with OnClick and the voice clip, and
 * checkToApply runs as each finishes. Clicks are ignored while _inProgress is set or LeanTween is
 * still animating this object. delayReset clears the flags three seconds after apply.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.Utilz;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;

namespace Assets._Project.Code.Scripts.Utils {

    public class SimpleButtonCanvas : MonoBehaviour, IPointerClickHandler  {

        public GameObject target;

        public AudioMetaData[] VoOnTap;

        public bool targetEnableOnClick = true;
        public bool enableTween = true;
		public bool onTap = true;

        private bool _inProgress;
        private bool _tweenDone;
        private bool _voDone;

        void Awake(){

        }

        /// <summary>
        /// Called by the EventSystem, which needs a raycaster that can hit this object.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) {
            clicked();
        }

        void clicked() {
            // The LeanTween check also drops clicks while any other tween runs on this GameObject.
            if (_inProgress == false && LeanTween.isTweening(this.gameObject) == false) {

                _inProgress = true;

                OnClick();

                if(enableTween == true){
                    UITween.pulse(gameObject,setTweenDone);
                }else{
                    setTweenDone();
                }

                if(VoOnTap != null && VoOnTap.Length > 0){
                    PlayRandom(VoOnTap,setVoDone);
                }else{
                    setVoDone();
                }

            }
        }

        void setVoDone(){
            _voDone = true;
            checkToApply();
            onVoDone();
        }

        protected virtual void onVoDone() {

        }

        void setTweenDone(){
            _tweenDone = true;
            checkToApply();
        }

        protected virtual bool isVideoDone(){
            return true;
        }

        protected void checkToApply(bool force = false) {
            // Video counts as done unless a subclass overrides isVideoDone; force skips all three
            // checks.
            if ((_tweenDone && _voDone && isVideoDone()) || force) {
                apply();
            }
        }

        void apply() {

            target.SetActive(targetEnableOnClick);

            StartCoroutine(delayReset());
        }

        IEnumerator delayReset() {
            // target is switched once, then clicks stay blocked for three seconds.
            yield return new WaitForSeconds(3);
            _inProgress = false;

            _tweenDone = false;
            _voDone = false;
        }

        private Coroutine PlayRandom(AudioMetaData[] metaArray, Action callback = null) {
            return StartCoroutine(CoPlay(metaArray[UnityEngine.Random.Range(0, metaArray.Length)], callback));
        }

        IEnumerator CoPlay( AudioMetaData meta, Action callback, float callbackDelay = 0) {
            AudioSource snd = SoundManager.Play(meta, false);
            while (snd.isPlaying) {
                yield return null;
            }
            yield return new WaitForSeconds(callbackDelay);
            if (callback != null) {
                callback();
            }
        }

        protected virtual void OnClick() {
            //stub
        }

    }
}

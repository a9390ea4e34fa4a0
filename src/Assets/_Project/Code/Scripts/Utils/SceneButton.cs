/*
 * Turns a tap on this object into a scene change that waits for a pulse animation and an optional
 * random voice clip to finish. OnTouchDown starts the pulse, and OnTouchTap starts the click (or
 * OnTouchDown does, when onTap is off). Each path sets its own done flag and calls
 * checkToGoToScene, so the scene loads only when the second one finishes. A shared
 * SceneButtonManager flag and the local _inProgress flag block further clicks until delayReset
 * clears them three seconds after loading starts.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.Utilz;
using UnityEngine;
using System;
using System.Collections;

namespace Assets._Project.Code.Scripts.Utils {

    public class SceneButton : MonoBehaviour {

        public SceneManager.Scene goTo;

        public AudioMetaData[] VoOnTap;

        public bool tryPreviousScene;
        public bool enableTween = true;
        public bool showLoader = true;
        public bool onTap = true;
        public bool useSceneButtonManager = true;

        public Animator anim;

        private bool _inProgress;
        private bool _tweenDone;
        private bool _voDone;
        SceneButtonManager _buttonManager;

        /// <summary>
        /// Reuses the shared manager or creates one on a new GameObject; adding the component runs
        /// its Awake, which registers it as the instance.
        /// </summary>
        void Awake(){
            if(useSceneButtonManager == true){
                if(SceneButtonManager.instance == null){
                    GameObject g = new GameObject("SceneButtonManager");
                    _buttonManager = g.AddComponent<SceneButtonManager>();
                }else{
                    _buttonManager = SceneButtonManager.instance;
                }
            }
        }

        public void OnTouchDown(Vector2 p){
            if(anim != null){
                anim.SetTrigger("pulse");
                // An Animator pulse is not waited on, so the tween counts as done at once.
                setTweenDone();
            }else if(enableTween == true){
                UITween.pulse(gameObject,setTweenDone);
            }else{
                setTweenDone();
            }

            // With onTap off the click fires on touch down, right after the pulse has started.
            if(!onTap){
                clicked();
            }
        }

        public void OnTouchTap(Vector2 p){
            if(onTap){
                clicked();
            }
        }

        void clicked(){

            if(useSceneButtonManager == true){
                // Another button's transition is running, so this click is dropped.
                if(_buttonManager != null && _buttonManager.IN_PROGRESS == true){
                    return;
                }
            }
            

            if(_inProgress == false){

                // WaitForSeconds runs on scaled time, so a timeScale of 0 would keep delayReset
                // from ever clearing the flags.
                Time.timeScale = 1;

                _inProgress = true;

                if(useSceneButtonManager == true){
                    if(_buttonManager != null){
                        _buttonManager.IN_PROGRESS = true;
                    }
                }

                OnClick();

                if(VoOnTap != null && VoOnTap.Length > 0){
                    PlayRandom(VoOnTap,setVoDone);
                }else{
                    setVoDone();
                }

            }
        }

        void setVoDone(){
            _voDone = true;
            checkToGoToScene();
            onVoDone();
        }
         
        protected virtual void onVoDone(){

        }

        void setTweenDone(){
            _tweenDone = true;
            checkToGoToScene();
        }

        protected virtual bool isVideoDone(){
            return true;
        }

        protected void checkToGoToScene(bool forceGoToScene = false){
            if((_tweenDone && _voDone && isVideoDone()) || forceGoToScene){
                goToScene();
            }
        }

        void goToScene(){
            // Clearing _voDone means a later setTweenDone call, such as from another touch down
            // while loading, cannot pass the check and load a second time.
            _voDone = false;
            OnSceneTransition();
            // Goes back only when the previous scene differs from the current one; otherwise goTo
            // is loaded.
            if(tryPreviousScene && SceneManager.PreviousScene != SceneManager.CurrentScene){
                SceneManager.Load(SceneManager.PreviousScene, showLoader);
            }else{
                SceneManager.Load(goTo, showLoader);

            }

            StartCoroutine(delayReset());
        }

        IEnumerator delayReset()
        {
            // Flags stay set for three seconds after the load starts, so taps during that window
            // are ignored.
            yield return new WaitForSeconds(3);

            _inProgress = false;

            _tweenDone = false;
            _voDone = false;

            //reset shared buttonmanager flags
            if(useSceneButtonManager == true){
                if(_buttonManager != null){
                    _buttonManager.reset();
                }
            }
        }

        private Coroutine PlayRandom(AudioMetaData[] metaArray, Action callback = null) {
            // Random.Range with ints excludes the upper bound, so an array of 3 picks index 0, 1
            // or 2.
            return StartCoroutine(CoPlay(metaArray[UnityEngine.Random.Range(0, metaArray.Length)], callback));
        }

        IEnumerator CoPlay( AudioMetaData meta, Action callback, float callbackDelay = 0) {
            AudioSource snd = SoundManager.Play(meta, false);
            // Polls once per frame until the clip stops; the callback then fires after
            // callbackDelay, which is 0 here.
            while (snd.isPlaying) {
                yield return null;
            }
            yield return new WaitForSeconds(callbackDelay);
            if (callback != null) {
                callback();
            }
        }

        protected virtual void OnClick(){
            //stub
        }

        protected virtual void OnSceneTransition(){
            //stub
        }

    }
}

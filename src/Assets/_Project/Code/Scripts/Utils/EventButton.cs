/*
 * Turns a click on a 2D collider into a Clicked event. The event fires only after an optional
 * pulse tween and an optional random voice clip have both finished. Each branch sets its own done
 * flag, and whichever finishes last resets all flags and raises Clicked. Clicks while a round is
 * in progress are ignored. EventExtensions adds Dispatch helpers that null-check an Action before
 * invoking it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets._Project.Code.Scripts.App.Managers;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    /// <summary>
    /// OnMouseUpAsButton is only sent to objects with a collider, so one is required.
    /// </summary>
    [RequireComponent(typeof(Collider2D))]
    public sealed class EventButton : MonoBehaviour {
        private bool _inProgress, _tweenDone, _voDone;

        /// <summary>
        /// Both events start with an empty handler, so they can be invoked without a null check
        /// even when nothing subscribed.
        /// </summary>
        public event Action<GameObject> StartTween = (GameObject a) => { };

        public event Action<GameObject> Clicked = (GameObject a) => { };
        public AudioMetaDataSO[] VoOnTap;

        public bool enableTween=true;

        void OnMouseUpAsButton() {
            if(!_inProgress) {
                _inProgress = true;
                if (enableTween) {
                    StartTween(this.gameObject);
                    this.gameObject.pulse(this.SetTweenDone);
                } else {
                    // Without a tween the tween side is marked done at once. If no clip is set
                    // either, Clicked fires before this method returns.
                    SetTweenDone();
                }

                if (VoOnTap != null && VoOnTap.Length > 0) {
                    PlayRandom(VoOnTap, this.SetVoDone);
                } else {
                    SetVoDone();
                }
            }
        }

        void PlayRandom(AudioMetaDataSO[] metaArray, Action callback = null) {
            StartCoroutine(CoPlay(metaArray[UnityEngine.Random.Range(0, metaArray.Length)].data, callback));
        }

        IEnumerator CoPlay(AudioMetaData meta, Action callback, float callbackDelay = 0) {
            var snd = SoundManager.Play(meta);
            // Waits the clip's full length instead of polling the source; callbackDelay is only
            // waited when a callback is given.
            yield return new WaitForSeconds(snd.clip.length);
            if (callback != null) {
                yield return new WaitForSeconds(callbackDelay);
                callback();
            }
        }

        void SetTweenDone() {
            _tweenDone = true;
            ClickIfAllDone();
        }

        void SetVoDone() {
            _voDone = true;
            ClickIfAllDone();
        }

        void ClickIfAllDone() {
            if (_tweenDone && _voDone) {
                    _tweenDone = false;
                    _voDone = false;
                    _inProgress = false;
                    Clicked(this.gameObject);
            }
        }
    }

    public static class EventExtensions {
        public static void Dispatch(this Action eventHandler) {
            if (eventHandler != null) eventHandler();
        }

        public static void Dispatch<T>(this Action<T> eventHandler, T payload) {
            if (eventHandler != null) eventHandler(payload);
        }

        public static void Dispatch<T, U>(this Action<T, U> eventHandler, T payloadA, U payloadB) {
            if (eventHandler != null) eventHandler(payloadA, payloadB);
        }
    }
}

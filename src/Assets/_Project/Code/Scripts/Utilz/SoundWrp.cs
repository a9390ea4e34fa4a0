/*
 * Plays an AudioMetaData clip through SoundManager on a coroutine and calls back after it stops,
 * waiting callbackDelay first (0.3 seconds by default). The first instance to wake becomes the
 * static instance; later ones leave it unchanged.
 */
using Assets._Project.Code.Scripts.App.Managers;
using UnityEngine;
using System.Collections;
using System;
using Assets._Project.Code.Scripts.Utils;

namespace Assets._Project.Code.Scripts.Utilz {
    public class SoundWrp : MonoBehaviour {

        public static SoundWrp instance;

        void Awake() {
            if(instance == null) {
                instance = this;
            }
        }

        #region PUBLIC METHODS

        public Coroutine Play(AudioMetaData meta, Action callback = null, float callbackDelay = .3f) {
            StopAll();
            return StartCoroutine(CoPlay(meta, callback, callbackDelay));
        }

        public Coroutine PlayRandom(AudioMetaData[] metaArray, Action callback = null, float callbackDelay = .3f) {
            StopAll();
            // Random.Range with ints excludes the upper bound, so every element can be picked; an
            // empty array gives an index out of range.
            return StartCoroutine(CoPlay(metaArray[UnityEngine.Random.Range(0, metaArray.Length)], callback, callbackDelay));
        }

        public void StopAll() {
        }

        public void Stop(AudioMetaData meta) {
            SoundManager.Stop(meta, true);            
        }

        #endregion

        #region PRIVATE METHODS

        IEnumerator CoPlay( AudioMetaData meta, Action callback, float callbackDelay = 0) {
            AudioSource snd = SoundManager.Play(meta, false);
            // Polls once per frame; WaitForSeconds then uses scaled time, so the delay stretches
            // or stalls with Time.timeScale.
            while (snd.isPlaying) {
                yield return null;
            }
            yield return new WaitForSeconds(callbackDelay);
            if (callback != null) {
                callback();
            }
        }
        #endregion

    }
}

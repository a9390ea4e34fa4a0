/*
 * Plays AudioMetaData clips through SoundManager inside coroutines, then runs an optional callback
 * once the clip stops and a delay passes. A static field exposes the first instance to wake, and
 * PlayButton sends a tracking event before playing the button sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.Utils;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Profile {
    public class SoundWrp : MonoBehaviour {
        public static SoundWrp instance;

        public AudioMetaData buttonPress;

        private void Awake() {
            // Only the first instance to wake is stored; later ones leave the field unchanged.
            if (instance == null) instance = this;
        }

        public void PlayButton() {
            TrackingEvents.Track(Track.TITLE_SCREEN_PLAY);
            Play(buttonPress);
        }

        public Coroutine Play(AudioMetaData meta, Action callback = null, float callbackDelay = 0.3f) {
            StopAll();
            return StartCoroutine(CoPlay(meta, callback, callbackDelay));
        }

        public Coroutine PlayRandom(AudioMetaData[] metaArray, Action callback = null, float callbackDelay = 0.3f) {
            StopAll();
            // Random.Range with ints excludes the upper bound, so the index runs from 0 to
            // Length-1, and an empty array throws.
            return StartCoroutine(CoPlay(metaArray[UnityEngine.Random.Range(0,metaArray.Length)], callback, callbackDelay));
        }

        public void StopAll() {
        }

        private IEnumerator CoPlay(AudioMetaData meta, Action callback, float callbackDelay = 0) {
            // Polls the returned source each frame until it stops, then waits callbackDelay, which
            // Play and PlayRandom default to 0.3 seconds.
            var snd = SoundManager.Play(meta);
            while (snd.isPlaying) yield return null;
            yield return new WaitForSeconds(callbackDelay);
            if (callback != null) callback();
        }
    }
}

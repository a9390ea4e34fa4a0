/*
 * Central gameplay sound player: a scene instance exposes the configured clips and fires them
 * through SoundManager. Each Play call starts a CoPlay coroutine. CoPlay gets an AudioSource from
 * SoundManager.Play and scales its pitch and volume. It then waits until the source stops, waits a
 * further delay, and runs an optional callback. Start begins the gameplay music, and PlayLose
 * stops that music before the two lose clips. The powerup-collected clip keeps a rising pitch that
 * a timed coroutine resets.
 */
using Assets._Project.Code.Scripts.App.Managers;
using System.Collections;
using UnityEngine;

namespace Assets._Project.Code.Scripts.GamePlaySound
{
    public class SoundWrp : MonoBehaviour
    {
        /// <summary>
        /// Set only by the first Awake; a later SoundWrp leaves this pointing at the first one.
        /// </summary>
        public static SoundWrp instance;

        [Header("Music")]
        public AudioMetaData gameplayMusic;

        [Header("General")]
        public AudioMetaData clickSound;
        public AudioMetaData softBlipSound;

        [Header("Missing Items")]
        public AudioMetaData collectMissingItemOld;
        public AudioMetaData collectMissingItemNew;

        [Header("Powerups")]
        public AudioMetaData powerupCollected;
        public AudioMetaData powerupActivate;
        public AudioMetaData powerupTheme;

        [Header("Villains")]
        public AudioMetaData[] villainAppears;

        [Header("Team Work")]
        public AudioMetaData twScreenAppear;
        public AudioMetaData twCharacterSwitch;

        [Header("Lose")]
        public AudioMetaData lose;
        public AudioMetaData loseSFX;

        void Awake()
        {
            if (instance == null) instance = this;
        }

        void Start()
        {
            Play(gameplayMusic);
        }

        public void PlayClick()
        {
            Play(clickSound);
        }

        public void PlaySoftBlip()
        {
            Play(softBlipSound);
        }

        public void PlayMissingItemCollectedOld()
        {
            Play(collectMissingItemOld);
        }

        public void PlayMissingItemCollectedNew()
        {
            Play(collectMissingItemNew);
        }

        public void PlayVillainAppear()
        {
            PlayRandom(villainAppears);
        }

        /// <summary>
        /// The pitch is written onto the shared powerupActivate data, so it stays there until the
        /// next call sets it again.
        /// </summary>
        public void PlayPowerupActivate(float pitch = 1)
        {
            powerupActivate.pitch = pitch;
            Play(powerupActivate);
        }

        public void PlayPowerupTheme()
        {
            Play(powerupTheme);
        }

        public void PlayTWScreenAppear()
        {
            Play(twScreenAppear);
        }

        public void PlayTWCharacterSwitch()
        {
            Play(twCharacterSwitch);
        }

        public void PlayLose()
        {
            Stop(gameplayMusic);

            Play(lose);
            Play(loseSFX);
        }

        /// <summary>
        /// Plays at the current stored pitch, then raises it for the next collection and restarts
        /// the 3-second reset timer. Starting from 1, three collections within 3 seconds leave the
        /// stored pitch at 1, 1.125 and 1.25 when each plays. A 3-second gap puts it back to 1.
        /// </summary>
        public void PlayPowerupCollected()
        {
            Play(powerupCollected);

            // Stopping by name matches the named start below, so each collection pushes the reset
            // further out.
            StopCoroutine("CoinCollectionPitchCo");
            powerupCollected.pitch += 0.125f;
            StartCoroutine("CoinCollectionPitchCo");
        }

        IEnumerator CoinCollectionPitchCo()
        {
            yield return new WaitForSeconds(3);
            powerupCollected.pitch = 1;
        }

        public Coroutine Play(AudioMetaData meta, System.Action callback = null, float callbackDelay = 0.3f, float pitch = 1, float volMul = 1)
        {
            StopAll();
            return StartCoroutine(CoPlay(meta, callback, callbackDelay, pitch, volMul));
        }

        public Coroutine PlayRandom(AudioMetaData[] metaArray, System.Action callback = null, float callbackDelay = 0.3f)
        {
            StopAll();
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to Length-1. An empty array has no valid index, and the lookup throws.
            return StartCoroutine(CoPlay(metaArray[Random.Range(0, metaArray.Length)], callback, callbackDelay));
        }

        public void StopAll()
        {
        }

        public void Stop(AudioMetaData meta)
        {
            SoundManager.Stop(meta, true);
        }

        /// <summary>
        /// pitch and volMul multiply the source's existing values rather than replace them; for
        /// example, pitch 0.5 on a source at 1.2 gives 0.6.
        /// </summary>
        IEnumerator CoPlay(AudioMetaData meta, System.Action callback, float callbackDelay = 0f, float pitch = 1, float volMul = 1)
        {
            AudioSource snd = SoundManager.Play(meta, false);
            snd.pitch *= pitch;
            snd.volume *= volMul;

            // Polls once per frame until the source stops, so the callback fires callbackDelay
            // scaled seconds after the clip ends (0.3 by default through Play).
            while (snd.isPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(callbackDelay);

            if (callback != null) callback();
        }
    }
}

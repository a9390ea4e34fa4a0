/*
 * Reacts to a tap by optionally playing one randomly chosen voice clip, then pulsing the button
 * and asking the shared GlobalElementManager to spawn the chosen element or close all. The path is
 * OnTouchTap, then PlayRandom and CoPlay, which call setVoDone once the clip ends, or straight
 * away when there is no clip.
 */
using Assets._Project.Code.Scripts.App.Managers.Sound;
using Assets._Project.Code.Scripts.Utils;
using System;
using System.Collections;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App.Managers.GlobalElement
{
    /**
     *  This is used to diplay modals,quit,endings,settings menu clicking on buttons
     *  */
    public class GlobalElementButton : MonoBehaviour
    {
        public GlobalElementManager.Element element;
        public AudioMetaData[] VoOnTap;
        public bool stopAllVO;

        /// <summary>
        /// Set on tap and cleared only inside the pulse callback, so taps made during the clip and
        /// the pulse are ignored.
        /// </summary>
        private bool _inProgress;
        public bool waitForVO = true;
        public void OnTouchTap(Vector2 p)
        {
            if (!_inProgress)
            {
                _inProgress = true;
                if (VoOnTap != null && VoOnTap.Length > 0)
                {
                    PlayRandom(VoOnTap, setVoDone);
                }
                else
                {
                    setVoDone();
                }
            }
        }

        void setVoDone()
        {
            if (stopAllVO) SoundManager.StopAll(SndGrp.Voice);
            UITween.pulse(gameObject, () =>
            {
                GlobalElementManager.Instance.Spawn(element);
                _inProgress = false;
            });
        }

        /*
        * Plays a random sound from the array
        */
        private Coroutine PlayRandom(AudioMetaData[] metaArray, Action callback = null)
        {
            // The int overload of Random.Range excludes the upper bound: a length of 3 gives index
            // 0, 1 or 2.
            return StartCoroutine(CoPlay(metaArray[UnityEngine.Random.Range(0, metaArray.Length)], callback));
        }

        IEnumerator CoPlay(AudioMetaData meta, Action callback, float callbackDelay = 0f)
        {
            var snd = SoundManager.Play(meta, false);
            while (snd.isPlaying && waitForVO)
            {
                yield return null;
            }
            yield return new WaitForSeconds(callbackDelay);
            callback?.Invoke();
        }
    }
}

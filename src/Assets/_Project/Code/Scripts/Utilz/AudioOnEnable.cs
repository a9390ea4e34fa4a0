/*
 * Plays audioToPlay through SoundWrp.instance, either on every enable or once at Start depending
 * on onEnable. It stops the clip on disable when disableOnDisable is set.
 */
using System.Collections;
using Assets._Project.Code.Scripts.App.Managers;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utilz {
    public class AudioOnEnable : MonoBehaviour {

        public AudioMetaData audioToPlay;
        public bool onEnable=true;
        public bool disableOnDisable=true;
        
        void Start() {
            if(!onEnable) StartCoroutine(delayedCheck());
        }

        void OnEnable () {
            if(onEnable) StartCoroutine(delayedCheck());
        }

        void OnDisable() {
            if(disableOnDisable && SoundWrp.instance!=null) SoundWrp.instance.Stop(audioToPlay);
        }

        /// <summary>
        /// Waits one frame at a time until SoundWrp.instance exists, so it does not matter which
        /// component wakes first.
        /// </summary>
        IEnumerator delayedCheck() {
            while (SoundWrp.instance == null) yield return null;
            SoundWrp.instance.Play(audioToPlay);
        }
    }
}

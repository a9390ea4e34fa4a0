/*
 * Plays a sound through soundWrp after an optional startup delay, then again every loopTime
 * seconds unless onceOff is set. Each round starts the next as a new coroutine by name. Clearing
 * startDelay makes only the first round wait. Stopping by name on disable ends the chain.
 */
using System.Collections;
using Assets._Project.Code.Scripts.App.Managers;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utilz
{
    public class PlaySoundOnTime : MonoBehaviour
    {
        //Delay before starting loop
        public float startDelay = 0.0f;
        public float loopTime = 1.0f;
        public bool onceOff = false;
        public AudioMetaData sound;
        public SoundWrp soundWrp;

        void Start()
        {
            StartCoroutine("startLoop");
        }

        IEnumerator startLoop()
        {
            //If there is a delay at the start
            if (startDelay > 0f)
            {
                yield return new WaitForSeconds(startDelay);
                //Reset the startDelay
                startDelay = 0f;
            }
            soundWrp.Play(sound, null, 0.3f); // Plays first sound
            yield return new WaitForSeconds(loopTime);
            if (!onceOff)
            {
                StartCoroutine ("startLoop");
            }
        }
        
        void OnDisable()
        {            
            StopCoroutine ("startLoop");
        }
    }
}

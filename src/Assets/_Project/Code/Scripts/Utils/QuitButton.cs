/*
 * Quits the application after a tap, or on touch-down when onTap is off, once two steps have
 * finished: an optional pulse tween and an optional randomly chosen voice-over. Each finished step
 * sets its flag and calls checkToQuit, which quits only when both are set. _inProgress blocks
 * further clicks meanwhile.
 */
using System.Collections;
using Assets._Project.Code.Scripts.App.Managers;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils
{
    public class QuitButton : MonoBehaviour
	{
		public bool enableTween = true;
		public bool onTap = true;
        public AudioMetaData[] VoOnTap;
		
		private bool _inProgress;
		private bool _tweenDone;
		private bool _voDone;


		public void OnTouchDown (Vector2 p)
		{
			if (!onTap) {
				clicked ();
			}
		}

		public void OnTouchTap (Vector2 p)
		{
			if (onTap) {
				clicked ();
			}
		}

		void clicked ()
		{			
			// Clicks are also ignored while any LeanTween runs on this object.
			if (!_inProgress && !LeanTween.isTweening (gameObject)) {
				_inProgress = true;
                if (enableTween) {
                    UITween.pulse (gameObject, setTweenDone);
                } else {
                    // Without a tween or voice-over the done callbacks run at once, so both flags
                    // can be set inside this call and quitting starts immediately.
                    setTweenDone ();
                }
                if (VoOnTap != null && VoOnTap.Length > 0) {
                    PlayRandom(VoOnTap, setVoDone);                    
                } else {
                    setVoDone();
                }
			}
		}
	    
        private void setVoDone()
	    {
	        _voDone = true;
	        checkToQuit();
	    }

	    
        private void setTweenDone()
		{
			_tweenDone = true;
			checkToQuit();
		}

        protected void checkToQuit() {
			if (_tweenDone &&
                _voDone) {
				StartCoroutine (quit ());
			}
		}

		IEnumerator quit()
		{
            Application.Quit ();

            // For web build issues
		    yield return new WaitForFixedUpdate ();
		    // If the process is still running after Quit, the flags reset so the button works
		    // again.
		    _inProgress = false;
			_tweenDone = false;
            _voDone = false;
		}

        Coroutine PlayRandom(AudioMetaData[] metaArray, System.Action callback = null)
	    {
            return StartCoroutine(CoPlay(metaArray[Random.Range(0, metaArray.Length)], callback));   // random
	    }

    
        IEnumerator CoPlay(AudioMetaData meta, System.Action callback, float callbackDelay = 0)
        {
            var snd = SoundManager.Play(meta, false);
            // Polls each frame until the clip stops, then waits callbackDelay, zero by default,
            // before calling back.
            while (snd.isPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(callbackDelay);

            if (callback != null)
                callback();
        }
        
        
	}
}

/*
 * Plays the intro's villain music one second after start and fades it. Play and PlayRandom run
 * each clip in a coroutine that waits until the returned AudioSource stops, then waits
 * callbackDelay and invokes the optional callback. The first instance to wake becomes the static
 * instance.
 */
using UnityEngine;
using System.Collections;
using Assets._Project.Code.Scripts.App.Managers;

namespace Assets._Project.Code.Scripts.IntroSequence
{
    public class SoundWrp : MonoBehaviour
    {
        public static SoundWrp instance;
        public AudioMetaData villainMusic;


        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(1f);
            PlayVillainMusic();
        }


        public void PlayVillainMusic()
        {
			Play( villainMusic, null, 0.3f);
            SoundManager.Fade(villainMusic, 1, 3);
        }


        #region STANDARD PLAY & STOP FUNCTIONS


        public Coroutine Play( AudioMetaData meta, System.Action callback = null, float callbackDelay = 0.3f )
		{
			StopAll();
			return StartCoroutine( CoPlay( meta, callback, callbackDelay ) );
		}

		public Coroutine PlayRandom( AudioMetaData[] metaArray, System.Action callback = null, float callbackDelay = 0.3f )
		{
			StopAll();
			// Integer Random.Range excludes the upper bound, so the index runs from 0 to Length-1;
			// the array must hold at least one clip.
			return StartCoroutine( CoPlay( metaArray[Random.Range( 0, metaArray.Length )], callback, callbackDelay ) );
		}

		public void StopAll()
		{
		}

		public void Stop( AudioMetaData meta )
		{
			SoundManager.Stop( meta, true );
		}

		private IEnumerator CoPlay( AudioMetaData meta, System.Action callback, float callbackDelay = 0 )
		{
			AudioSource snd = SoundManager.Play( meta, false );
			while( snd.isPlaying )
			{
				yield return null;
			}

			yield return new WaitForSeconds( callbackDelay );
			if( callback != null ) callback();
		}
		#endregion
	}
}

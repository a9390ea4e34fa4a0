/*
 * Plays end-screen audio through SoundManager, one request at a time. Play and PlayRandom first
 * stop this component's coroutines, then start one that plays the sound, waits while it is still
 * playing, waits callbackDelay and invokes the callback. Start plays the music without a callback.
 */
using UnityEngine;
using System.Collections;
using Assets._Project.Code.Scripts.App.Managers;

namespace Assets._Project.Code.Scripts.Endscreen
{
	public class SoundWrp : MonoBehaviour
	{
		public static SoundWrp instance;

		public AudioMetaData music;
		public AudioMetaData[] intros;
		public AudioMetaData[] introsWithNewSticker;
		public AudioMetaData scrapbookButtonVO;

		private void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
		}

		private void Start()
		{
			Play (music, null, 0.3f);
		}

		public Coroutine Play(AudioMetaData meta, System.Action callback = null, float callbackDelay = 0.3f)
		{
			// Stopping coroutines cancels pending callbacks from earlier requests, but it does not
			// stop sounds already handed to SoundManager.
			StopAll();
			return StartCoroutine( CoPlay ( meta, callback, callbackDelay ) );
		}
		public Coroutine PlayRandom(AudioMetaData[] metaArray, System.Action callback = null, float callbackDelay = 0.3f)
		{
			StopAll();

			AudioMetaData meta = null;
			if (metaArray.Length > 0){
				// Random.Range with ints excludes the upper bound, so any index from 0 to Length-1
				// can be picked. An empty array leaves meta null.
				meta = metaArray[UnityEngine.Random.Range(0, metaArray.Length)];
			}

			return StartCoroutine( CoPlay ( meta, callback, callbackDelay ) );
		}

		public void StopAll(){
			this.StopAllCoroutines();
		}

		private IEnumerator CoPlay(AudioMetaData meta, System.Action callback, float callbackDelay = 0f)
		{	
			// With a null meta, nothing plays; only the delay runs before the callback.
			if(meta != null)
			{
				var snd = SoundManager.Play(meta, false);

				// If Play returns null, the wait is skipped and the delay starts at once.
				while(snd != null && snd.isPlaying)
					yield return null;
			}

			yield return new WaitForSeconds (callbackDelay);
			
			if(callback != null)
				callback();
		}

	}
}

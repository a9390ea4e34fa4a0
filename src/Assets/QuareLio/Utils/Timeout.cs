/*
 * Runs delayed callbacks as coroutines on the shared Timeout instance, which lets them be
 * cancelled by handle or all at once. Once the singleton's quitting flag is set, every method does
 * nothing and Set returns null.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Assets.QuareLio.Utils {
	public class Timeout : Singleton<Timeout> {
		/// <summary>
		/// Calls the specified callback after the specified delay.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="delay">Delay.</param>
		public static Coroutine Set(Action callback, float delay) {
			if(applicationIsQuitting)
				return null;
			return Instance.StartCoroutine(Instance.CoSet(delay, callback));
		}
		/// <summary>
		/// Without a callback, the returned coroutine only waits for the delay in seconds, so a
		/// caller can yield on it.
		/// </summary>
		public static Coroutine Set(float delay) {
			if(applicationIsQuitting)
				return null;
			return Instance.StartCoroutine(Instance.CoSet(delay));
		}

		public static void Clear(Coroutine routine){
			if(applicationIsQuitting)
				return;
			if( routine != null)
				Instance.StopCoroutine(routine);
		}

		public static void ClearAll(){
			if(applicationIsQuitting)
				return;
			// Stops every pending delay on the shared instance, including delays started by other
			// callers.
			Instance.StopAllCoroutines();
		}

		IEnumerator CoSet(float delay, Action callback = null) {
			yield return new WaitForSeconds(delay);
			if(callback != null)
				callback();
		}
	}
}

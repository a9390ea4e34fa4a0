/*
 * Runs a timed slow motion. enableSlowMo drops Time.timeScale to 0.2, divides the physics and
 * maximum frame steps by ten, and halves scene audio pitch. A coroutine later calls disableSlowMo
 * to undo each change. baseTimeScaleRef is the normal time scale both methods compare against.
 */
using PrileMex;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace PrileMex
{
	public class SlowMotion : MonoBehaviour
	{
		public static SlowMotion instance;
		[HideInInspector]public bool slowmotionActive = false;
		[HideInInspector]public float baseTimeScaleRef = 0.0f;
		[HideInInspector]public bool slowmoEnabled = true;

		private List<AudioSource> audioInScene = new List<AudioSource> ();
		private const float _slowFactor = 10f;
		private float _slowmoDuration = 0.4f;
		private const float _newTimeScale = 0.2f;

		void Awake ()
		{
			if (instance == null) {
				instance = this;
			}

			baseTimeScaleRef = Time.timeScale;
		}

		public void setNewBaseTimeScale (float v)
		{
			baseTimeScaleRef = v;
		}

		public void enableSlowMo ()
		{
			// Starts only at normal speed and while not already active, so the divisions are never
			// applied twice.
			if (slowmoEnabled && Time.timeScale == baseTimeScaleRef) {
				slowmoEnabled = false;
				slowmotionActive = true;

				Time.timeScale = _newTimeScale;
				Time.fixedDeltaTime /= _slowFactor;
				Time.maximumDeltaTime /= _slowFactor;
				setSceneAudioPitch (0.5f);

				if (gameObject.activeSelf) {
					// WaitForSeconds counts scaled time, so the default 0.4 seconds lasts 2 real
					// seconds at scale 0.2.
					StartCoroutine (slowMoTimeout ());
				} else {
					disableSlowMo ();
				}
			}
			// A duration passed to the overload applies to that call only.
			_slowmoDuration = 0.4f;
		}

		public void enableSlowMo (float duration)
		{
			_slowmoDuration = duration;
			enableSlowMo ();
		}

		IEnumerator slowMoTimeout ()
		{
			yield return new WaitForSeconds (_slowmoDuration);
			disableSlowMo ();
		}

		public void disableSlowMo ()
		{
			if (slowmotionActive && Time.timeScale == _newTimeScale) {
				Time.timeScale = baseTimeScaleRef;
				Time.fixedDeltaTime *= _slowFactor;
				Time.maximumDeltaTime *= _slowFactor;
				setSceneAudioPitch (1.0f);
				slowmoEnabled = true;
				slowmotionActive = false;
			}
		}

		public void setSceneAudioPitch (float pitch)
		{
			if (audioInScene.Count == 0) {
				// Sources are gathered once per slow motion, and the list is emptied on restore,
				// so the next slow motion also finds sources created since.
				audioInScene.AddRange (FindObjectsOfType<AudioSource> ());
			}

			foreach (AudioSource audio in audioInScene) {
				if (audio != null) {
					audio.pitch = pitch;
				}
			}

			if (pitch == 1.0f) {
				audioInScene.Clear ();
			}
		}
	}
}

/*
 * Scene-changing button for the missing-items screen. A pointer down starts a pulse tween
 * (reversed if reverseTween is set), a click optionally plays a random voice-over, and the scene
 * loads once both have finished. A shared SceneButtonManager IN_PROGRESS flag keeps other buttons
 * from starting while one is active, and all flags reset three seconds after the load.
 * tryPreviousScene returns to the previous scene when it differs from the current one.
 */
using UnityEngine;
using System.Collections;
using Assets._Project.Code.Scripts.Utils;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets._Project.Code.Scripts.App.Managers;

namespace Assets._Project.Code.Scripts.MissingItems
{
	public class SceneButton : MonoBehaviour,IPointerDownHandler, IPointerClickHandler
	{

		public bool enableTween = true, showLoader = true, useSceneButtonManager = true, reverseTween;
		public SceneManager.Scene goTo;
		public AudioMetaData[] VoOnTap;
		public bool tryPreviousScene;

		bool _inProgress, _tweenDone, _voDone;
		SceneButtonManager _buttonManager;

		void Awake()
		{
			if (useSceneButtonManager)
			{
				if (SceneButtonManager.instance == null)
				{
					GameObject go = new GameObject("SceneButtonManager");
					_buttonManager = go.AddComponent<SceneButtonManager>();
				}
				else
				{
					_buttonManager = SceneButtonManager.instance;
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// With the tween turned off, the tween flag is set at once, so only the voice-over
			// gates the load.
			if (enableTween)
			{
				if (reverseTween)
				{
					UITween.pulseReverse(gameObject, setTweenDone);
				}
				else
				{
					UITween.pulse(gameObject, setTweenDone);
				}
			}
			else
			{
				setTweenDone();
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			clicked();
		}


		#region CLICK



		public void clicked()
		{
			// Another button has already started a transition, so this click is dropped.
			if (useSceneButtonManager && _buttonManager != null && _buttonManager.IN_PROGRESS) return;

			if (!_inProgress)
			{
				_inProgress = true;
				if (useSceneButtonManager && _buttonManager != null) _buttonManager.IN_PROGRESS = true;

				OnClick();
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

		private void setVoDone()
		{
			_voDone = true;
			checkToGoToScene();

			onVoDone();
		}

		virtual protected void onVoDone()
		{

		}

		private void setTweenDone()
		{
			_tweenDone = true;
			checkToGoToScene();
		}

		virtual protected bool isVideoDone()
		{
			return true;
		}



		protected void checkToGoToScene(bool forceGoToScene = false)
		{

			// forceGoToScene lets subclasses skip the wait for the tween and the voice-over.
			if ((_tweenDone && _voDone && isVideoDone()) || forceGoToScene)
			{
				goToScene();
			}


		}

		private void goToScene()
		{
			// Reset here so that a second tween callback cannot pass checkToGoToScene and load
			// again before delayReset runs.
			_voDone = false;
			OnSceneTransition();
			if (tryPreviousScene && SceneManager.PreviousScene != SceneManager.CurrentScene)
			{
				SceneManager.Load(SceneManager.PreviousScene, showLoader);
			}
			else
			{
				SceneManager.Load(goTo, showLoader);
			}
			StartCoroutine(delayReset());
			
		}

		IEnumerator delayReset()
		{
			yield return new WaitForSeconds(3);
			_inProgress = false;
			_tweenDone = false;
			_voDone = false;
			if (useSceneButtonManager && _buttonManager != null) _buttonManager.reset();
		}

		#endregion



		#region play VO
		Coroutine PlayRandom(AudioMetaData[] metaArray, System.Action callback = null)
		{
			// Integer Random.Range excludes the upper bound and picks from 0 to Length-1; clicked
			// calls this only for non-empty arrays.
			return StartCoroutine(CoPlay(metaArray[Random.Range(0, metaArray.Length)], callback, 0));
		}

		IEnumerator CoPlay(AudioMetaData meta, System.Action callback, float callbackDelay = 0)
		{
			AudioSource snd = SoundManager.Play(meta, false);
			while (snd.isPlaying)
			{
				yield return null;
			}

			yield return new WaitForSeconds(callbackDelay);
			if (callback != null) callback();
		}
		#endregion

		virtual protected void OnClick()
		{

		}


		virtual protected void OnSceneTransition()
		{
		}




	}
}

/*
 * Once the first scene change is reported after Start, plays the configured video through
 * VideoManager and loads targetScene when it ends. The handler unsubscribes itself, so the video
 * is created only once.
 */
using UnityEngine;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.App.Managers;

namespace Assets._Project.Code.Scripts.General
{
	public class SimpleVideoManager : MonoBehaviour
	{

		public SceneManager.Scene targetScene;
		public bool showLoader;

		public bool skippableOnlyIfNotFirstTime;
		public VideoPlayerOptions video;




		// Use this for initialization
		void Start()
		{
			if (skippableOnlyIfNotFirstTime)
			{
				video.skippable = EnvironmentManager.BootCount != 1;
			}
			SceneManager.OnSceneChanged += OnSceneChanged;
		}

		void OnSceneChanged(SceneManager.Scene prevScene, SceneManager.Scene currentScene)
		{
			SceneManager.OnSceneChanged -= OnSceneChanged;
			VideoManager.Create(video, null, OnEnd);
		}

		void OnEnd()
		{
			SceneManager.Load(targetScene, showLoader);
		}
	}
}

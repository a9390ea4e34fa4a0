/*
 * Finds streaming videos through a listing manifest, groups them by StreamingVideo and quality,
 * and builds players for them. Initialize must run before create. It reads __listing.txt, parses
 * each "<quality>_<name>" file name into a StreamMeta under a StreamingVideoMeta, and chooses HD
 * or SD from the screen's shorter side. create takes the preferred-quality stream, falling back to
 * the first one, and attaches a MediaPlayerCtrl to a given object or to one spawned from a prefab.
 * For fullscreen playback it stores the options, controller and object in shared fields that
 * disposeCurrentFullscreenVideo and the skip check in Update read. On one device model family,
 * matched by name, it hands the path to Handheld.PlayFullScreenMovie and returns null.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

using Assets.QuareLio;
using Assets.QuareLio.Utils;

using Assets._Project.Code.Scripts.Utils;

namespace Assets._Project.Code.Scripts.App.Managers
{
	// EXTERNAL API
	[Serializable]
	public class VideoPlayerOptions
	{
		/// <summary>
		/// Key into the registered streams; create needs at least one stream registered for this
		/// id.
		/// </summary>
		public StreamingVideo id;
		public StreamScaleMode scaleMode;
		public Camera camera;
		public bool fullscreen;
		public bool autoPlay;
		public bool loop;
		public bool skippable;
		/// <summary>
		/// Update only honours a skip once GetSeekPosition()/1000 reaches this value.
		/// </summary>
		public float ignoreSkipDelay;
		public GameObject target;
		/// <summary>
		/// When the video ends, a prefab-spawned object is destroyed and any fullscreen state is
		/// disposed; a caller-supplied target is kept.
		/// </summary>
		public bool autoDestroy = true;

		public override string ToString()
		{
			return string.Format("[VideoPlayerOptions id={0} | scaleMode={1} | camera={2} | fullscreen={3}, autoPlay={4} | loop={5} | skippable={6} | ignoreSkipDelay={7} | target={8}]", id, scaleMode, camera, fullscreen, autoPlay, loop, skippable, ignoreSkipDelay, target);
		}
	}

	// INTERNAL META MODELS
	public class StreamingVideoMeta
	{
		public StreamingVideo id;
		/// <summary>
		/// One entry per listed file of this video; if two share a quality, getStreamMeta returns
		/// the first.
		/// </summary>
		public List<StreamMeta> streams = new List<StreamMeta>();

		public StreamingVideoMeta(StreamingVideo id)
		{
			this.id = id;
		}

		public override string ToString()
		{
			string streamsStr = string.Empty;
			foreach (StreamMeta meta in streams)
				streamsStr += meta.ToString() + ",";

			return string.Format("[StreamingVideoMeta id={0} | streams=[ {1} ]", id, streamsStr);
		}
	}

	public class StreamMeta
	{
		public StreamQuality quality;
		public string path;

		public StreamMeta(StreamQuality quality, string path)
		{
			this.quality = quality;
			this.path = path;
		}

		public override string ToString()
		{
			return string.Format("[StreamMeta quality={0} | path={1}]", quality, path);
		}
	}

	// SINGLETON
	public class VideoManager : Singleton<VideoManager>, IManager
	{
		public bool log;

		// EVENTS

		public static event System.Action OnFullscreenVideoPlaybackStarted;
		public static event System.Action OnFullscreenVideoPlaybackEnded;

		// DEPENDENCIES

		public GameObject genericVideoTargetPrefab;
		public string streamingVideoRootFolder = string.Empty;

		// private 
		private Dictionary<StreamingVideo, StreamingVideoMeta> _streamingVideos = new Dictionary<StreamingVideo, StreamingVideoMeta>();

		private string _basePath;
		
		/// <summary>
		/// Chosen once in Initialize and used by every create call.
		/// </summary>
		private StreamQuality _preferedQuality;

		/// <summary>
		/// These three fields are set together in create for fullscreen playback.
		/// disposeCurrentFullscreenVideo clears only the options, and the skip in Update does the
		/// same.
		/// </summary>
		private VideoPlayerOptions _currentFullscreenOptions;
		private MediaPlayerCtrl _currentFullscreenController;
		private GameObject _currentFullscreenGO;

		// FUNCTIONS

		public IEnumerator Initialize()
		{
			// _basePath is used only to fetch the manifest; stream paths are stored relative to
			// streamingVideoRootFolder.
			_basePath = Path.Combine(Application.streamingAssetsPath, streamingVideoRootFolder);

			// 1. CACHE VIDEO ENUMS

			List<StreamingVideo> videoEnums = new List<StreamingVideo>(EnumUtils.GetValues<StreamingVideo>());
			// Names are lowercased so matching ignores case. A match index is reused on
			// videoEnums, which relies on both EnumUtils lists having the same order.
			List<string> videoEnumStrs = new List<string>(EnumUtils.GetStringValues<StreamingVideo>()).ConvertAll(d => d.ToLowerInvariant());
			
			// 2. CACHE QUALITY ENUMS
			
			List<StreamQuality> qualityEnums = new List<StreamQuality>(EnumUtils.GetValues<StreamQuality>());
			List<string> qualityEnumStrs = new List<string>(EnumUtils.GetStringValues<StreamQuality>()).ConvertAll(d => d.ToLower());

			// 2a. SET RESOLUTION LEVEL

			_preferedQuality = System.Math.Min(Screen.width, Screen.height) >= 720f ? StreamQuality.HD : StreamQuality.SD;

			// 3. LOAD MANIFEST

			var data = new WWW(Path.Combine(_basePath, "__listing.txt"));
			// Yielding the WWW suspends Initialize until the manifest download finishes.
			yield return data;
			string[] files = null;
			if (string.IsNullOrEmpty(data.error))
			{
				// StringSplitOptions.None keeps empty lines, such as one after a trailing newline.
				// An empty name cannot match any quality enum name, so that line is logged and
				// skipped below.
				files = data.text.Split(new string[]{"\r\n", "\n"}, StringSplitOptions.None);
			}
			else
			{
				Debug.LogError("Could not load __listing.txt");
				// If the manifest fails to load, no streams are registered, and each later create
				// call has nothing to play.
				files = new string[0];
			}
			
			// 4. CACHE FILE URLS

			for(int i =0; i < files.Length; i++)
			{
				// Any subfolder in a listed entry is dropped later, because the stored path is
				// rebuilt from Path.GetFileName.
				files[i]=Path.Combine(streamingVideoRootFolder, files[i]);
			}

			foreach (string file in files)
			{
				string fileName = Path.GetFileNameWithoutExtension(file);

				// 5. SPLIT FILENAME

				// 5a. QUALITY

				List<string> fileSplit = new List<string>(fileName.Split('_'));

				// 5b. QUALITY ENUM - 1

				string quality = fileSplit[0].ToLower();
				fileSplit.RemoveAt(0);

				int qualityEnumIndex = qualityEnumStrs.IndexOf(quality);
				// A file with an unknown quality prefix is logged and skipped.
				if (qualityEnumIndex == -1) { Debug.LogError(string.Format("Video doesn't have correct name format/quality. Please ensure videos are labelled as follows: <quality>_<name>. Video path={0}", file)); continue; }
				
				// 5c. NAME/DESC/CAPTION/... ENUM - 2

				string name = string.Join("_", fileSplit.ToArray()).ToLowerInvariant();

				int videoEnumIndex = videoEnumStrs.IndexOf(name);
				// A file whose name matches no StreamingVideo value is logged and not registered.
				if (videoEnumIndex == -1) Debug.LogError(string.Format("Video doesn't have matching StreamingVideo Enum. Please add it. Video path={0}", file));
				else
				{
					// 5d. CACHE BY NAME/DESC/CAPTION/... ENUM

					StreamingVideo streamingEnum = videoEnums[videoEnumIndex];
					// The first file of a video creates its meta entry; later qualities of the
					// same video are appended to it.
					StreamingVideoMeta meta = getMeta(streamingEnum);
					
					if (meta == null) 
					{
						meta = new StreamingVideoMeta(streamingEnum);
						_streamingVideos.Add(streamingEnum, meta);
					}
					
					// 5e. ADD AS STREAM
					meta.streams.Add(new StreamMeta(qualityEnums[qualityEnumIndex], Path.Combine(streamingVideoRootFolder,Path.GetFileName(file))));
				}
			}

			// DEBUG

			if (log)
			{
				Debug.Log("VideoManager registered streams: ");
				foreach(KeyValuePair<StreamingVideo, StreamingVideoMeta> meta in _streamingVideos)
				{
					Debug.Log(meta.ToString());
				}
			}

			yield return null;
		}
		
		// UTILS

		public StreamingVideoMeta getMeta(StreamingVideo id)
		{
			if (_streamingVideos.ContainsKey(id)) 
				return _streamingVideos[id];
			
			return null;
		}
		
		public StreamMeta getStreamMeta(StreamingVideo id, StreamQuality quality, bool failsafe = true)
		{
			// Returns null if the id has no meta; otherwise behaves as the overload below.
			return getStreamMeta(getMeta(id), quality, failsafe);
		}
		
		/// <summary>
		/// Looks for an exact quality match first. With failsafe set it falls back to the first
		/// registered stream. It returns null when meta is null or has no streams.
		/// </summary>
		public StreamMeta getStreamMeta(StreamingVideoMeta meta, StreamQuality quality, bool failsafe = true)
		{
			if (meta != null)
			{
				foreach (StreamMeta streamMeta in meta.streams)
				{
					if (streamMeta.quality == quality)
						return streamMeta;
				}

				if (failsafe && meta.streams.Count > 0)
					return meta.streams[0];
			}
			
			return null;
		}

		// GENERIC VIDEO / FULLSCREEN VIDEPO PLAYER

		public MediaPlayerCtrl create(VideoPlayerOptions options, System.Action onReady = null, System.Action onEnd = null)
		{
			StreamingVideoMeta meta = getMeta(options.id);
			// Precondition: options.id must have at least one stream registered; otherwise
			// getStreamMeta returns null here.
			string videoPath = getStreamMeta(meta, _preferedQuality).path;
			
			UnityEngine.Debug.Log(string.Format("[VideoManager] Creating video player with options={0} | videoPath={1}", options.ToString(), videoPath));

			// device specific fallback
			if (SystemInfo.deviceModel.ToLowerInvariant().Contains("hisense"))
			{
				UnityEngine.Debug.Log("[VideoManager] Overriding for shitty device, using unity's 'handheld' player. Forcing AspectFit for compatibility.");

				// Skippable videos let input cancel the handheld player; otherwise its controls
				// are hidden.
				FullScreenMovieControlMode controls = (options.skippable) ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden;
				FullScreenMovieScalingMode scaleMode = FullScreenMovieScalingMode.AspectFit;

				StartCoroutine(PlayAltFullscreen(videoPath, controls, scaleMode, onReady, onEnd));
				// Callers on this path get null instead of a controller; their callbacks are
				// driven by PlayAltFullscreen.
				return null;
			}

			// 3. HANDLE FFECTS CAMERA FALLBACK

			if (options.camera == null)
				options.camera = UnityEngine.Camera.main;

			// 4. IF FULLSCREEN PREVIOUS SCREEN IS STILL SHOWING IT'S END RESULT CLOSE IT

			if (options.fullscreen && _currentFullscreenGO != null)
				disposeCurrentFullscreenVideo();

			// 5. CREATE PLAYER / RENDER QUAD

			GameObject go = options.target;

			// Without a target, a quad is spawned from the prefab and kept inactive until the
			// controller has loaded, placed under the root at the origin.
			if(go == null)
			{
				go = UnityEngine.Object.Instantiate(genericVideoTargetPrefab); 
				go.SetActive(false);

				go.transform.parent = transform.root;
				go.transform.position = Vector3.zero;
			}

			// A new controller is added on every call, so reusing a target adds another component
			// each time.
			MediaPlayerCtrl controller = go.AddComponent<MediaPlayerCtrl>();
			MeshRenderer mesh = go.GetComponent<MeshRenderer>();

			// 6a. REGISTER AS CURRENT FULLSCREEN VIDEO OPTIONS

			if (options.fullscreen)
			{
				_currentFullscreenOptions = options;
				_currentFullscreenController = controller;
				_currentFullscreenGO = go;

				// A fullscreen quad stays hidden until OnReady has sized it, so it never shows at
				// the prefab size.
				mesh.enabled = false;
			}

			// 6b. SETUP CALLBACKS

			controller.OnReady += () => 
			{
				// if fullscreen, calc scale and position of the video rendering quad

				if(options.fullscreen)
				{
					// 1. SET IN-ENGINE SIZE (1unit == 1meter)

					int vW = controller.GetVideoWidth();
					int vH = controller.GetVideoHeight();

					// 2. CALC SCREEN RATIOS

					int sW = System.Math.Max(Screen.width, Screen.height);
					int sH = System.Math.Min(Screen.width, Screen.height);

					float rW = (float) vW / (float) sW;
					float rH = (float) vH / (float) sH;

					// 3. SET RENDER SCALE FROM VIDEO SIZE

					if (options.scaleMode == StreamScaleMode.AspectFit || options.scaleMode == StreamScaleMode.NativeFit)
						go.transform.localScale = new Vector3(vW/100f, vH/100f, 0f);

					// 3. SET SIZE + POSITION BASED ON SCALING MODE

					SetPositionSize posSize = go.AddComponent<SetPositionSize>();
					posSize.cam = options.camera;
					posSize.middle = true;
					posSize.center = true;
					posSize.sizeFillScreen = true;

					/**
					 * Let's say that rW = 1.056 mean the width of video 1.056 times larger than the width of the screen.
					 * 
					 * far rH is larger than rW, this mean the video fill vertical area of the screen, and width of the video must be larger than with of the screen. So do with another too.
					 */

					switch (options.scaleMode)
					{
						// With the example ratios, rW<=rH is false, so the quad fills vertically
						// and its width overflows the screen.
						case StreamScaleMode.AspectFill:
							posSize.keepAspectRatio = true;
							posSize.sizeFillHorizontal = (rW <= rH); // fill horizontal -> treat as normal LANDSCAPE video
							posSize.sizeFillVertical = !(rW <= rH); // fill vertical -> treat as PORTAIT video
							break;
						// With the example ratios, rW>=rH is true, so the quad fills horizontally
						// and leaves bars above and below.
						case StreamScaleMode.AspectFit:
							posSize.keepAspectRatio = true;
							posSize.sizeFillHorizontal = (rW >= rH); // fill horizontal -> treat as normal LANDSCAPE video
							posSize.sizeFillVertical = !(rW >= rH); // fill vertical -> treat as PORTAIT video
							break;
						case StreamScaleMode.Fill:
							// default values - no scaling stretch
							break;
					}

					UnityEngine.Debug.Log(string.Format("[VideoManager] vW={0} | vH={1} || sW={2} | sH={3} || rW={4} | rH={5} :: keepAspectRatio={6} | sizeFillHorizontal={7} | sizeFillVertical={8}", vW, vH, sW, sH, rW, rH, posSize.keepAspectRatio, posSize.sizeFillHorizontal, posSize.sizeFillVertical));

					posSize.Calculate();
				}

				// Reached for windowed and fullscreen videos alike, after any sizing is done.
				mesh.enabled = true;

				if (onReady != null)
					onReady();

				// OnFullscreenVideoPlaybackStarted is raised only for fullscreen videos with
				// autoPlay. Other videos end up with mesh shown and onReady called, but no event.
				if (options.fullscreen && options.autoPlay)
				{
					// events
					
					if (VideoManager.OnFullscreenVideoPlaybackStarted != null)
						VideoManager.OnFullscreenVideoPlaybackStarted();
				}
			};
			
			// The caller's onEnd runs before cleanup, so it can still reach the player object.
			controller.OnEnd += () => 
			{
				if (onEnd != null) 
					onEnd();

				// if autoDestroy is set, close the video

				if (options.autoDestroy)
				{
					if (options.target == null) 
						Destroy(go);

					if (options.fullscreen)
						disposeCurrentFullscreenVideo();
				}
			};
			
			// 6c. CONFIGURE AND LOAD, THEN ENABLE/ACTIVATE PLAYER
			
			controller.m_TargetMaterial = go;
			
			controller.m_bAutoPlay = options.autoPlay;
			
			controller.m_bLoop = options.loop;
			
			// Load runs before the object is activated, after the callbacks and flags are in
			// place.
			controller.Load(videoPath);
			
			go.SetActive(true);
			
			// 7. RETURN PACKAGE
			
			return controller;
		}

		/// <summary>
		/// Shortcut for fullscreen playback. The other options keep their defaults: autoPlay false,
		/// autoDestroy true, no target and no camera.
		/// </summary>
		public MediaPlayerCtrl create(StreamingVideo id, System.Action onReady = null, System.Action onEnd = null)
		{
			VideoPlayerOptions options = new VideoPlayerOptions();
			options.id = id;
			options.fullscreen = true;

			return create(options, onReady, onEnd);
		}

		/// <summary>
		/// Raises OnFullscreenVideoPlaybackEnded only if an object was present. Only the options
		/// field is cleared; the destroyed object then compares equal to null under Unity's object
		/// equality.
		/// </summary>
		public void disposeCurrentFullscreenVideo()
		{
			if (_currentFullscreenGO != null)
			{
				Destroy(_currentFullscreenGO);

				// events
				
				if (VideoManager.OnFullscreenVideoPlaybackEnded != null)
					VideoManager.OnFullscreenVideoPlaybackEnded();
			}
			
			if (_currentFullscreenController != null)
				_currentFullscreenController.UnLoad();
			
			_currentFullscreenOptions = null;
		}

		// 'TOUCH' LISTENER FOR SKIPPING VIDEO

		private void Update()
		{
			// Skipping applies only to a tracked, skippable fullscreen video whose object and
			// controller still exist.
			if(_currentFullscreenOptions != null && _currentFullscreenOptions.skippable && _currentFullscreenGO != null && _currentFullscreenController != null)
			{
				// Any touch, or the left mouse button held down, counts as a skip request.
				if(((Input.touchSupported && Input.touches.Length > 0) || Input.GetMouseButton(0)))
				{
					if (_currentFullscreenController.GetSeekPosition()/1000 >= _currentFullscreenOptions.ignoreSkipDelay)
					{
						// Calling OnEnd runs the same end path as a natural finish, including
						// onEnd and autoDestroy cleanup. Clearing the options stops the skip from
						// firing again on the next frame.
						_currentFullscreenController.OnEnd();
						_currentFullscreenOptions = null;
					}
				}
			}
		}

		// ALT FULLSCREEN HANDHELD PLAYER
		// COROUTINE VARIANT FOR ENSURING CALLBACKS RUN BEFORE METHOD RETURNS
		
		private IEnumerator PlayAltFullscreen(string path, FullScreenMovieControlMode controls, FullScreenMovieScalingMode scaleMode, System.Action onReady = null, System.Action onEnd = null)
		{
			// events
			
			if (onReady != null)
			{
				yield return new WaitForEndOfFrame();
				yield return new WaitForFixedUpdate();

				onReady();
			}

			yield return new WaitForEndOfFrame();
			yield return new WaitForFixedUpdate();

			// play video + track callback

			Handheld.PlayFullScreenMovie(path, Color.black, controls, scaleMode);

			yield return new WaitForEndOfFrame();
			yield return new WaitForFixedUpdate();
			
			if (onEnd != null)
				onEnd();
		}

		/* EXTERNAL INTERFACE */

		public static MediaPlayerCtrl Create(VideoPlayerOptions options, System.Action onReady = null, System.Action onEnd = null)
		{
			// Returns null during shutdown, as the device fallback in create also does.
			if (Singleton<VideoManager>.applicationIsQuitting) return null;
			
			return Singleton<VideoManager>.Instance.create(options, onReady, onEnd);
		}

		public static void DisposeCurrentFullscreenVideo()
		{
			if (Singleton<VideoManager>.applicationIsQuitting) return;
			
			Singleton<VideoManager>.Instance.disposeCurrentFullscreenVideo();
		}
	}
}

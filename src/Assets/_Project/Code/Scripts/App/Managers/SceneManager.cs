/*
 * Drives every scene change in the app. Initialize builds one SceneMeta per Scene value, sets the
 * asset-bundle variant from the active resolution pack and prepares the SceneLoader, then waits
 * for Boot to finish before loading the start-up scene. Each later request goes through load into
 * the loadCo coroutine. That coroutine raises the change events in a fixed order, can show the
 * Loader scene in between, and updates the static CurrentScene and PreviousScene. While a load
 * runs, IsLoading blocks any further request, and IsTransioning stays set only until the target
 * bundle's level has loaded.
 */
using Assets.QuareLio;
using Assets.QuareLio.AssetBundle;
using Assets.QuareLio.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Manager = Assets.QuareLio.Singleton<Assets._Project.Code.Scripts.App.Managers.SceneManager>;
using Assets._Project.Code.Scripts.Utils;

namespace Assets._Project.Code.Scripts.App.Managers
{
  public class SceneManager : Singleton<SceneManager>, IManager
  {
    #region CONSTS
    private const bool _useAssetBundles = true;
    #endregion

    #region PUBLIC STATICS
    /// <summary>
    /// Static, so listeners can read them without the instance. They are updated in loadCo after
    /// the loader scene is up and before the target scene loads.
    /// </summary>
    public static SceneManager.Scene CurrentScene;
    public static SceneManager.Scene PreviousScene;
    
    public static event Action<Scene, Scene> OnSceneChangeRequested;
    public static event Action<Scene, Scene> OnLoaderSceneLoaded;
    public static event Action<Scene, Scene> OnSceneChanged;
    
    public static bool IsTransioning { get; internal set; }
    public static bool IsLoading { get; internal set; }
    #endregion

    #region PUBLIC VARS
    public bool log;
    public List<SceneMeta> scenes = new List<SceneMeta>();
    public Scene startUpScene;
    #endregion

    #region PRIVATE VARS
    private SceneLoader _sceneLoader;
    private string _loaderSceneName;
    #endregion

    #region METHODS

    #region initialize
    /// <summary>
    /// Sets the variant before the SceneLoader initializes, so bundle lookups use the active
    /// resolution pack. The boot handler is subscribed only after the loader is ready.
    /// </summary>
    public IEnumerator Initialize()
    {
      IsLoading = false;

      // Resolves to "Loader", the scene name handed to the SceneLoader when the transition screen
      // is shown.
      _loaderSceneName = Enum.GetName(typeof(SceneManager.Scene), SceneManager.Scene.Loader);

      collectScenes();
      AssetBundleManager.Variants = new string[] { EnumUtils.GetName<ResolutionManager.Pack>(ResolutionManager.ActivePack) };

      _sceneLoader = SceneLoader.Instance;
      _sceneLoader.log = log;
      yield return _sceneLoader.Initialize(_useAssetBundles);

      _sceneLoader.transform.parent = gameObject.transform;

      Boot.OnBootComplete += bootCompleteHandler;
    }

    /// <summary>
    /// Unsubscribes first so the start-up load runs once per subscription. It loads without the
    /// loader screen.
    /// </summary>
    private void bootCompleteHandler()
    {
      Boot.OnBootComplete -= bootCompleteHandler;
      load(startUpScene, false);
    }
    #endregion

    #region LOAD scene
    /// <summary>
    /// Only starts the coroutine, so the caller returns before the scene is loaded. A Scene with no
    /// entry in scenes throws.
    /// </summary>
    public void load(Scene scene, bool showLoader = true)
    {
      SceneMeta meta = getSceneMeta(scene);
      TrackingEvents.TrackScene(meta.Name);

      if (meta != null)
      {
        StartCoroutine(loadCo(meta, showLoader));
      }
      else
      {
        throw new Exception(string.Format("Scene with name='{0}' not recognized.", SceneManager.GetSceneName(scene)));
      }
    }
    #endregion

    #region LOAD coroutine
    private IEnumerator loadCo(SceneMeta meta, bool showLoader = true)
    {
      Debug.Log("[SceneManager] Loading scene: " + meta.Scene + " showing Loader=" + showLoader);
      // A request made while another load is running is dropped with a warning. It is not queued.
      if (!IsLoading)
      {
        IsLoading = true;
        IsTransioning = true;

        if (OnSceneChangeRequested != null)
        {
          // Fired before CurrentScene changes, so handlers get the old scene first and the
          // requested scene second.
          OnSceneChangeRequested(CurrentScene, meta.Scene);
        }

        if (showLoader)
        {
          // With the loader shown, memory is cleared while only the Loader scene is up. This
          // happens before the target bundle loads.
          yield return StartCoroutine(_sceneLoader.LoadLevel(_loaderSceneName, false));
          yield return StartCoroutine(clearMemory());
        }

        PreviousScene = CurrentScene;
        CurrentScene = meta.Scene;

        if (showLoader && OnLoaderSceneLoaded != null)
        {
          OnLoaderSceneLoaded(PreviousScene, CurrentScene);
        }

        // Load order is: loader scene, then the swap of PreviousScene and CurrentScene, then the
        // target level from its bundle.
        yield return StartCoroutine(_sceneLoader.LoadLevel(meta.Bundle, meta.Name, showLoader));
        IsTransioning = false;

        if (showLoader)
        {
          // fake delay before closing the loader
          yield return new WaitForFixedUpdate();
          yield return new WaitForEndOfFrame();
          yield return new WaitForSeconds(0.25f);

          // Containers are activated only after the delays above. Then the target scene's bundle
          // is unloaded, since its level is already loaded.
          activateSceneContainers();
          yield return StartCoroutine(clearMemory(meta.Bundle));

          for (int i = 0; i < 6; i++)
          {
            yield return new WaitForEndOfFrame();
          }

          // Gameplay alone gets an extra 0.6 s on top of the 0.25 s and the six end-of-frame waits
          // before the loader is destroyed.
          if (meta.Name == "Gameplay")
          {
            yield return new WaitForSeconds(0.6f);
          }

          removeLoader();
        }

        else
        {
          activateSceneContainers();
          yield return StartCoroutine(clearMemory(meta.Bundle));
        }

        // Cleared before OnSceneChanged, so a handler of that event can start another Load without
        // it being rejected.
        IsLoading = false;

        if (OnSceneChanged != null)
        {
          OnSceneChanged(PreviousScene, CurrentScene);
        }
      }
      else
      {
        Debug.LogWarning(string.Format("[SceneManager] Scene Load ({0}) request aborted, currently loading scene ({1}).", meta.Name, CurrentScene));
      }
    }
    #endregion

    #region helper coroutines
    private IEnumerator clearMemory(string bundle)
    {
      Debug.Log(string.Format("[SceneManager] Cleaning memory with target bundle={0}", bundle));
      AssetBundleManager.UnloadAssetBundle(bundle);
      yield return clearMemory();
    }

    /// <summary>
    /// Waits for Resources.UnloadUnusedAssets to complete before forcing a managed garbage
    /// collection.
    /// </summary>
    private IEnumerator clearMemory()
    {
      Debug.Log("[SceneManager] UnloadUnusedAssets & GC");
      yield return Resources.UnloadUnusedAssets();
      Debug.Log("[SceneManager] UnloadUnusedAssets Completed");
      System.GC.Collect();
      Debug.Log("[SceneManager] GC Completed");
    }

    private void activateSceneContainers()
    {
      Debug.Log(string.Format("[SceneManager] Activate SceneContainers"));
      // FindObjectsOfTypeAll also returns inactive objects, which is what lets disabled containers
      // be found and switched on.
      SceneContainer[] containers = Resources.FindObjectsOfTypeAll<SceneContainer>();
      foreach (SceneContainer container in containers)
      {
        container.gameObject.SetActive(true);
      }
    }

    private void removeLoader()
    {
      GameObject.DestroyImmediate(GameObject.Find("LoaderScene"));
    }
    #endregion

    #region SCENE helpers
    /// <summary>
    /// Appends to any entries already in the list. getSceneMeta returns the first match, so earlier
    /// entries win over these.
    /// </summary>
    private void collectScenes()
    {
      Array sceneValues = Enum.GetValues(typeof(Scene));

      for (int i = 0; i < sceneValues.Length; i++)
      {
        Scene scene = (Scene)sceneValues.GetValue(i);
        SceneMeta meta = new SceneMeta(scene);
        scenes.Add(meta);
      }
    }

    private SceneMeta getSceneMeta(Scene scene)
    {
      foreach (SceneMeta meta in scenes)
      {
        if (meta.Scene == scene)
        {
          return meta;
        }
      }

      return null;
    }
    #endregion

    #endregion

    #region STATIC METHODS
    /// <summary>
    /// Does nothing while the singleton reports the application is quitting.
    /// </summary>
    public static void Load(Scene scene, bool showLoader = true) 
    {
      if (!Manager.applicationIsQuitting)
      {
        Manager.Instance.load(scene, showLoader);
      }
    }

    /// <summary>
    /// Returns null for a value that is not a declared Scene member.
    /// </summary>
    public static string GetSceneName(Scene scene)
    {
      return Enum.GetName(typeof(Scene), scene);
    }
    #endregion

    #region enums
    /// <summary>
    /// Member names double as scene names and bundle file names in SceneMeta.
    /// </summary>
    public enum Scene
    {
      Loader = -1,
      Boot = 0,
      Credits = 1,
      Menu = 3,
      Title = 4,
      MissingItems = 5,
      Gameplay = 6,
      Intro = 7,
      EndScreen = 8,
    }
    #endregion
  }
}

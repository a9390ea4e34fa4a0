/*
 * At boot, applies the configured frame rate and the optional screen wake lock. It then compares
 * the stored build version with the one read from two text assets, clears the cache if they
 * differ, and increments a saved launch counter, writing both values back to PlayerPrefs together.
 * After OnBootComplete it subscribes to scene and video events and stops all sounds when a scene
 * change is requested. The static accessors return fixed values once the application is quitting.
 */
using Assets.QuareLio.Utils;
using System.Collections;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App.Managers {
    public class EnvironmentManager : Assets.QuareLio.Singleton<EnvironmentManager>, IManager {
        public enum EnvPref {
            BOOT_COUNT = 0,
            BUILD_VERSION = 1
        }

        public static int BootCount { get; private set; }

        public int TargetFrameRate;
        public bool WakeLock;

        public TextAsset buildNumTxt;
        public TextAsset buildLabelTxt;


        public IEnumerator Initialize() {
            Debug.Log(string.Format("Setting framerate to {0}", TargetFrameRate));
            Application.targetFrameRate = TargetFrameRate;

            if(WakeLock) {
                Debug.Log("Telling screen not to sleep");
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }

            // The default is the current version, so a first launch with nothing stored does not
            // clear the cache. Example: a stored "A-11" against label "A" and number 12, which
            // gives "A-12", clears it.
            string lastKnowBuildVersion = PlayerPrefs.GetString(EnvPrefKey(EnvPref.BUILD_VERSION), buildVersion());

            if(lastKnowBuildVersion != buildVersion()) {
                Debug.Log("Clearing cache...");
                Caching.CleanCache();
            }

            // A first launch reads 0 and stores 1.
            BootCount = PlayerPrefs.GetInt(EnvPrefKey(EnvPref.BOOT_COUNT), 0);
            BootCount++;
            Debug.Log("Boot count is at: " + BootCount);

            PlayerPrefs.SetInt(EnvPrefKey(EnvPref.BOOT_COUNT), BootCount);
            PlayerPrefs.SetString(EnvPrefKey(EnvPref.BUILD_VERSION), buildVersion());
            PlayerPrefs.Save();

            // Waits for the end of the whole boot before hooking scene and video events, and the
            // handler unsubscribes itself so it runs only once.
            Boot.OnBootComplete += bootCompleteHandler;
            yield return null;
        }



        public string buildLabel() {
            return buildLabelTxt.text;
        }

        public int buildNumber() {
            // int.Parse throws if the text is not an integer, which stops this Initialize
            // coroutine.
            return int.Parse(buildNumTxt.text);
        }

        public string buildVersion() {
            return buildLabel() + "-" + buildNumber();
        }

        private void bootCompleteHandler() {
            Boot.OnBootComplete -= bootCompleteHandler;
            SceneManager.OnSceneChangeRequested += sceneChangeRequestedHandler;
            SceneManager.OnSceneChanged += sceneChangedHandler;
            VideoManager.OnFullscreenVideoPlaybackStarted += videoPlaybackStartedHandler;
            VideoManager.OnFullscreenVideoPlaybackEnded += videoPlaybackEndedHandler;
        }

        private void sceneChangeRequestedHandler(SceneManager.Scene currentScene, SceneManager.Scene targetScene) {
            SoundManager.StopAll();
        }

        private void sceneChangedHandler(SceneManager.Scene previousScene, SceneManager.Scene currentScene) {

        }

        private void videoPlaybackStartedHandler() {

        }

        private void videoPlaybackEndedHandler() {

        }

        public static string EnvPrefKey(EnvPref pref) {
            return EnumUtils.GetName(pref);
        }

        public static string BuildLabel() {
            // While applicationIsQuitting is set, Instance is not accessed and fixed values are
            // returned instead: empty text, or build number 1.
            if(EnvironmentManager.applicationIsQuitting) {
                return string.Empty;
            }

            return Instance.buildLabel();
        }

        public static int BuildNumber() {
            if(EnvironmentManager.applicationIsQuitting) {
                return 1;
            }

            return Instance.buildNumber();
        }

        public static string BuildVersion() {
            if(EnvironmentManager.applicationIsQuitting) {
                return string.Empty;
            }

            return Instance.buildVersion();
        }
    }
}

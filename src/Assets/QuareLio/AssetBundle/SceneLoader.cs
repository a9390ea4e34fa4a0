/*
 * Loads prefabs and scenes, either from content bundles through AssetBundleManager or from the
 * scenes built into the player. Initialize must run first: it records whether bundles are used,
 * sets the manager's base URL from the platform folder and waits for the manifest, then parents
 * the manager under this object. LoadAsset and the three-argument LoadLevel then go through the
 * manager, while the two-argument LoadLevel always uses SceneManager. Every loading method is a
 * coroutine that the caller has to start or yield on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;


namespace Assets.QuareLio.AssetBundle {
	public class SceneLoader : Singleton<SceneLoader> {

		public bool log = false;

		/// <summary>
		/// Placed between the base path and the platform folder, e.g. base path + "/AssetBundles/"
		/// + "Android" + "/".
		/// </summary>
		const string kAssetBundlesPath = "/AssetBundles/";

		/// <summary>
		/// Set only by CoInitialize, so it stays false until then and the bundle overload of
		/// LoadLevel loads built-in scenes instead.
		/// </summary>
		bool _useAssetBundles;

		public Coroutine Initialize(bool useAssetBundles = true){
			return StartCoroutine(CoInitialize(useAssetBundles));
		}

		protected IEnumerator CoInitialize( bool useAssetBundles = true){
			string platformFolderForAssetBundles = AssetBundleUtil.GetPlatformFolderForAssetBundles(Application.platform);
			_useAssetBundles = useAssetBundles && platformFolderForAssetBundles != null;
			if ( _useAssetBundles){
				string relativePath = AssetBundleUtil.GetRelativeAssetsPath();
				AssetBundleManager.BaseDownloadingURL = relativePath + kAssetBundlesPath + platformFolderForAssetBundles + "/";
				Debug.Log("[SceneLoader] AssetBundleManager.BaseDownloadingURL: "+AssetBundleManager.BaseDownloadingURL);
				AssetBundleManager assetBundleManager = AssetBundleManager.Instance;
				AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize(platformFolderForAssetBundles);
				// A null request means there is no manifest operation to wait on, so
				// initialization goes on without waiting.
				if (request != null){
					yield return StartCoroutine(request);
				}
				assetBundleManager.transform.parent = gameObject.transform;
			}	else {
				Debug.Log("[SceneLoader] Initialized without using AssetBundles."); 
			}
		}

		public IEnumerator LoadAsset( string assetBundleName, string assetName){
			if(log)
				Debug.Log("[SceneLoader] Start to load "+assetName);
			var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));
			// A null request ends the coroutine quietly and nothing is instantiated.
			if (request == null) {
				yield break;
			}
			yield return StartCoroutine(request);
			// Get the asset.
			GameObject prefab = request.GetAsset<GameObject>();
			if(log)
				Debug.Log("[SceneLoader] "+assetName + (prefab == null? " isn't" : " is") +" loaded successfully");
			// Only a successful load creates one instance of the prefab in the current scene, and
			// that instance is not handed back to the caller.
			if (prefab != null){
				GameObject.Instantiate(prefab);
			}
		}

		public IEnumerator LoadLevel(string assetBundleName, string levelName, bool isAdditive )
		{
			Debug.Log( string.Format("[SceneLoader] Loading Scene: " +
				"assetBundleName={0} | levelName={1} | isAdditive={2} || useAssetBundles={3}", assetBundleName, levelName, isAdditive, _useAssetBundles) );
			// Bundle loading needs the flag; without it, the scene is loaded by name from the
			// built-in scene list.
			if ( _useAssetBundles )
			{
				var request = AssetBundleManager.LoadLevelAsync(assetBundleName, levelName, isAdditive);
				if (request == null)
					yield break;
				yield return StartCoroutine(request);
			} else {
				yield return new WaitForEndOfFrame();
				if (isAdditive) {
					yield return SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
				} else {
					yield return SceneManager.LoadSceneAsync(levelName);
				}
			}


		}

		/// <summary>
		/// Always loads a built-in scene by name whatever the bundle setting is, which is why the
		/// log reports useAssetBundles as false.
		/// </summary>
		public IEnumerator LoadLevel(string levelName, bool isAdditive )
		{
			Debug.Log( string.Format("[SceneLoader] Loading Scene: levelName={0} | isAdditive={1} || useAssetBundles={2}", levelName, isAdditive, "false") );
			if (isAdditive) {
				yield return SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
			} else {
				yield return SceneManager.LoadSceneAsync(levelName);
			}
		}
	}
}

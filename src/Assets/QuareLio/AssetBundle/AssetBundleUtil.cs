/*
 * Builds the base location that content bundles are read from and maps the running platform to the
 * name of its bundle subfolder; the scene loader joins the two into one download URL.
 */
using UnityEngine;
using System.IO;

namespace Assets.QuareLio.AssetBundle {
	public class AssetBundleUtil {
	    public static string GetRelativeAssetsPath() {
	        if (Application.isEditor) {
	            return "file://" + System.Environment.CurrentDirectory.Replace("\\", "/");
	        } else if(Application.isWebPlayer) {
	          return Path.GetDirectoryName(Application.absoluteURL).Replace("\\", "/")  + "/StreamingAssets";
	        } else if (Application.isMobilePlatform || Application.isConsolePlatform) {
	            return Application.streamingAssetsPath;
	        } else {  // For standalone player.
	            return "file://" + Application.streamingAssetsPath;
	        }
	    }

		public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform) {
			switch (platform) {
				case RuntimePlatform.Android:
					return "Android";
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WindowsWebPlayer:
					return "WebPlayer";
				case RuntimePlatform.WindowsPlayer:
					return "Windows";
				case RuntimePlatform.OSXPlayer:
					return "OSX";
				default:
					// Returns null for any platform that has no bundle folder of its own.
					return null;
			}
		}
	}
}

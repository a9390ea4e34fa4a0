// Stand-in for Unity's AssetBundleManager sample (AssetBundleManager and its load operations).
// There are no asset bundles here: every operation is done at once (MoveNext is false), an asset
// request yields no asset, and a level load goes through UnityEngine.SceneManagement.SceneManager.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetBundleManager : MonoBehaviour
{
    static AssetBundleManager _instance;

    public static string BaseDownloadingURL { get; set; } = "";

    public static string[] Variants { get; set; } = new string[0];

    /// <summary>The manager component, made on a DontDestroyOnLoad object on first use.</summary>
    public static AssetBundleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AssetBundleManager");
                Object.DontDestroyOnLoad(go);
                _instance = go.AddComponent<AssetBundleManager>();
            }
            return _instance;
        }
    }

    public static AssetBundleLoadManifestOperation Initialize(string manifestAssetBundleName)
    {
        AssetBundleManager unused = Instance;
        return new AssetBundleLoadManifestOperation();
    }

    public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
    {
        Debug.Log("[AssetBundleManager] no bundle " + assetBundleName + " here; asset " + assetName + " not loaded");
        return new AssetBundleLoadAssetOperation();
    }

    public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
    {
        Debug.Log("[AssetBundleManager] no bundle " + assetBundleName + " here; level " + levelName + " loads by name");
        return new AssetBundleLoadLevelOperation(levelName, isAdditive);
    }

    public static void UnloadAssetBundle(string assetBundleName)
    {
    }
}

/// <summary>A load that can be yielded; done at once unless a subclass says otherwise.</summary>
public class AssetBundleLoadOperation : IEnumerator
{
    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset()
    {
    }

    public virtual bool IsDone()
    {
        return true;
    }
}

/// <summary>An asset request; without bundles it has no asset.</summary>
public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
    public virtual T GetAsset<T>() where T : Object
    {
        return null;
    }
}

/// <summary>The manifest request made by Initialize; done at once.</summary>
public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperation
{
}

/// <summary>A level request: loads the scene by name through the scene manager and is done when it has loaded.</summary>
public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
{
    readonly AsyncOperation _operation;

    public AssetBundleLoadLevelOperation(string levelName, bool isAdditive)
    {
        _operation = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
    }

    public override bool IsDone()
    {
        return _operation == null || _operation.isDone;
    }
}

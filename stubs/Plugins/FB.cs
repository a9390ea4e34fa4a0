// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): Init, IsInitialized and ActivateApp.
// Nothing reaches Facebook; each call is reported with Debug.Log. Init completes one frame later,
// as the SDK does not finish inside the call, and then runs the callback.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        static bool _initialized;

        public static bool IsInitialized
        {
            get { return _initialized; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("[FB] Init");
            GameObject go = new GameObject("~FBInit");
            go.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(go);
            go.AddComponent<FBInitRunner>().onInitComplete = onInitComplete;
        }

        public static void ActivateApp()
        {
            Debug.Log("[FB] ActivateApp");
        }

        internal static void completeInit(InitDelegate onInitComplete)
        {
            _initialized = true;
            Debug.Log("[FB] Initialized");
            if (onInitComplete != null) onInitComplete();
        }
    }

    /// <summary>Finishes FB.Init on the first frame after the call, then removes itself.</summary>
    internal sealed class FBInitRunner : MonoBehaviour
    {
        internal InitDelegate onInitComplete;
        int _startFrame;

        void Awake()
        {
            _startFrame = Time.frameCount;
        }

        void Update()
        {
            if (Time.frameCount <= _startFrame) return;
            Destroy(gameObject);
            FB.completeInit(onInitComplete);
        }
    }
}

// The Boot scene, Unity's first: "Boot" with the manager prefabs in order, then the start-up scene.
using System.Collections.Generic;
using Assets._Project.Code.Scripts.App;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.App.Managers.AssetSwitch;
using Assets._Project.Code.Scripts.App.Managers.GlobalElement;
using UnityEngine;
using GameScenes = Assets._Project.Code.Scripts.App.Managers.SceneManager;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The global modal prefabs; the front-end part fills in their buttons.</summary>
        public static GameObject QuitModal, SettingsModal, EndRewardModal;

        static void BootScene()
        {
            QuitModal = Build.Prefab("modalQuit");
            SettingsModal = Build.Prefab("modalSettings");
            EndRewardModal = Build.Prefab("modalEndReward");
            FillModals();

            var managers = new List<GameObject>
            {
                Manager<ResolutionManager>("ResolutionManager", m => m.packs = new List<PackMeta>
                {
                    new PackMeta { id = ResolutionManager.Pack.sd, threshold = 0 },
                    new PackMeta { id = ResolutionManager.Pack.hd, threshold = 200 },
                }),
                Manager<EnvironmentManager>("EnvironmentManager", m =>
                {
                    m.TargetFrameRate = 60;
                    m.WakeLock = true;
                    m.buildLabelTxt = Resources.Load<TextAsset>("build_label");
                    m.buildNumTxt = Resources.Load<TextAsset>("build_number");
                }),
                Manager<SoundManager>("SoundManager", m => m.log = true),
                Manager<TextureManager>("TextureManager"),
                Manager<TrackingManager>("TrackingManager", m =>
                {
                    m.gaPrefab = Build.Prefab("GAv4").AddComponent<GoogleAnalyticsV4>();
                    m.trackingCode = "UA-0000000-1";
                }),
                Manager<FacebookManager>("FacebookManager"),
                Manager<VideoManager>("VideoManager", m => m.genericVideoTargetPrefab = Build.Prefab("VideoTarget", typeof(MeshRenderer))),
                Manager<GlobalElementManager>("GlobalElementManager", m =>
                {
                    m.QuitModalPrefab = QuitModal;
                    m.SettingsModalPrefab = SettingsModal;
                    m.EndRewardPrefab = EndRewardModal;
                }),
                Manager<SessionManager>("SessionManager"),
                Manager<GameScenes>("SceneManager", m => m.startUpScene = GameScenes.Scene.Credits),
            };

            var boot = new GameObject("Boot");
            boot.AddComponent<Boot>().managerPrefabs = managers;
        }

        static GameObject Manager<T>(string name, System.Action<T> wire = null) where T : Component
        {
            var prefab = Build.Prefab(name);
            prefab.Add(wire);
            return prefab;
        }

        static partial void FillModals();
    }
}

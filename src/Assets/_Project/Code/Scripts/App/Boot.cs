/*
 * Creates one instance of each manager prefab as a child of a persistent object, then initializes
 * them one after another in list order inside a coroutine, and finally raises OnBootComplete. Each
 * manager's Initialize coroutine must finish before the next one starts. Only the first Boot to
 * awake survives, and later copies destroy themselves. Other code finds managers by type through
 * GetManager, which scans the list of created managers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App {
    public sealed class Boot : MonoBehaviour {
        private static Boot instance;

        /// <summary>
        /// Raised once, after every manager's Initialize coroutine has completed. A handler added
        /// after that point misses this boot.
        /// </summary>
        public static event Action OnBootComplete;

        private List<IManager> _managers = new List<IManager>();

        public List<GameObject> managerPrefabs;

        public static Boot Instance {
            get {
                if(instance == null) {
                    throw new Exception("There is no valid instance of Boot. Please make sure the Boot prefab is present in every scene");
                }

                return instance;
            }
        }


        private void Awake() {

            if(instance == null) {
                instance = this;
                DontDestroyOnLoad(gameObject);
            } else {
                // A second Boot, for example from the prefab placed in another scene, destroys
                // itself and returns before it creates any managers, so managers exist only once.
                DestroyImmediate(gameObject);
                return;
            }


            //Step 1. Create Managers
            for(int index = 0; index < managerPrefabs.Count; ++index) {
                GameObject manager = managerPrefabs[index];
                if(manager == null) continue;

                GameObject go = GameObject.Instantiate(manager);
                go.transform.parent = transform;
                // Null is added to the list if the prefab has no IManager component.
                IManager imanager = (IManager)go.GetComponent(typeof(IManager));
                _managers.Add(imanager);
            }

            UnityEngine.Debug.Log("[BOOT] Manager creations complete. Starting boot sequence...");

            StartCoroutine(boot());
        }

        private IEnumerator boot() {
            //Step 2. Initialize Managers
            for(int index = 0; index < _managers.Count; ++index) {
                // Waiting on each nested coroutine keeps initialization in order, so a manager can
                // rely on the managers listed before it already being initialized.
                yield return StartCoroutine(_managers[index].Initialize());
            }
            
            UnityEngine.Debug.Log("[BOOT] Boot sequence complete. Invoking actions...");

            if(OnBootComplete != null) OnBootComplete();
        }

        public static T GetManager<T>() where T : IManager {
            return Instance.getManager<T>();
        }

        private T getManager<T>() where T : IManager {
            for(int index = 0; index < _managers.Count; ++index) {
                IManager manager = _managers[index];
                // Returns the first match in creation order, so if two managers share a type only
                // the earlier one is found. No match throws.
                if(manager is T) {
                    return (T)manager;
                }
            }

            throw new Exception("No Manager could be found. Please make sure you add all manager prefabs to the main prefab");
        }
    }
}

/*
 * Base component that gives each subclass one shared instance, found in the open scenes or created
 * on first access. Instance looks for existing components: it keeps a single one, destroys every
 * copy when there are several, and otherwise builds a new object that survives scene loads. Static
 * fields belong to each closed type T, so every subclass has its own instance and its own quitting
 * flag.
 */
using UnityEngine;
using System;

namespace Assets.QuareLio {
    /// <summary>
    /// Inherit from this base class to create a singleton.
    /// e.g. public class MyClassName : Singleton<MyClassName> {}
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        // Check to see if we're about to be destroyed.
        protected static bool applicationIsQuitting = false;
        /// <summary>
        /// Returns the instance of this singleton.
        /// </summary>
        public static T ConstructNow()
        {
            return Instance;
        }


        public static T Instance
        {
            get
            {
                // Once the application quits, every later read returns null and no new object is made.
                if(applicationIsQuitting) {
                    Debug.LogWarning("[Singleton] Instance '"+ typeof(T) +
                        "' already destroyed on application quit." +
                        " Won't create again - returning null.");
                    return null;
                }

                if (instance == null)
                {
                    T[] spawns = FindObjectsOfType(typeof(T)) as T[];
                    if (spawns.Length > 0)
                    {   
                        // A single existing instance is renamed to the type name and kept; it is
                        // not marked to survive scene loads.
                        if(spawns.Length == 1) {
                            instance = spawns[0];
                            instance.gameObject.name = typeof(T).Name;
                            return instance;
                        } else {
                            Debug.LogError("Class " + typeof(T).Name +
                                " exists multiple times in violation of singleton pattern. Destroying all copies");
                            // Every duplicate is destroyed rather than one being kept, so the code
                            // falls through and a fresh instance is created below.
                            foreach(T spawn in spawns) {
                                Destroy(spawn.gameObject);
                            }
                        }
                    }
                    // The new object is named after the type and gets the component at
                    // construction, and DontDestroyOnLoad keeps it across scene changes.
                    GameObject newGameObject = new GameObject(typeof(T).Name, new Type[] { typeof(T) });
                    instance = newGameObject.GetComponent<T>();
                    DontDestroyOnLoad(newGameObject);
                }
                return instance;
            }
            set
            {
                // Replaces the cached instance without checks; setting null makes the next get
                // search the scene again.
                instance = value;
            }
        }
        private static T instance;

        public void OnApplicationQuit()
        {
            // Set when the application quits, not when an instance of this T is destroyed.
            applicationIsQuitting = true;
        }
    }
}

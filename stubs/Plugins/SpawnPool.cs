// Stand-in for PathologicalGames' PoolManager plugin: the SpawnPool component only.
// Clones prefabs (given by reference or by name from the prefabs list) under the pool's transform,
// reuses despawned instances, and tells instances OnSpawned / OnDespawned through SendMessage.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        /// <summary>The prefabs this pool knows by name; the scene builder fills it. A prefab spawned by reference is added.</summary>
        public List<Transform> prefabs = new List<Transform>();

        readonly HashSet<Transform> _spawned = new HashSet<Transform>();
        readonly Dictionary<Transform, Transform> _prefabOf = new Dictionary<Transform, Transform>();
        readonly Dictionary<Transform, List<Transform>> _despawned = new Dictionary<Transform, List<Transform>>();

        /// <summary>Spawns an instance of the prefab at the position and rotation, reusing a despawned one if there is one.</summary>
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            if (prefab == null)
            {
                Debug.LogError("[SpawnPool] " + name + ": Spawn called with a null prefab");
                return null;
            }
            if (!prefabs.Contains(prefab)) prefabs.Add(prefab);

            Transform inst = takeDespawned(prefab);
            if (inst != null)
            {
                if (inst.parent != transform) inst.parent = transform;
                inst.position = pos;
                inst.rotation = rot;
                inst.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = (GameObject)Object.Instantiate((Object)prefab.gameObject, pos, rot);
                inst = go.transform;
                inst.parent = transform;
                inst.position = pos;
                inst.rotation = rot;
                if (!go.activeSelf) go.SetActive(true);
                _prefabOf[inst] = prefab;
            }

            _spawned.Add(inst);
            inst.gameObject.SendMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        /// <summary>Spawns the prefab of this name from the prefabs list.</summary>
        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            foreach (Transform p in prefabs)
            {
                if (p != null && p.name == prefabName) return Spawn(p, pos, rot);
            }
            Debug.LogError("[SpawnPool] " + name + ": no prefab named '" + prefabName + "' in this pool");
            return null;
        }

        /// <summary>Sends OnDespawned, deactivates the instance and keeps it for reuse.</summary>
        public void Despawn(Transform instance)
        {
            if (instance == null || !_spawned.Contains(instance))
            {
                Debug.LogWarning("[SpawnPool] " + name + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool");
                return;
            }
            _spawned.Remove(instance);
            instance.gameObject.SendMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
            if (instance == null) return; // destroyed by its own OnDespawned
            instance.gameObject.SetActive(false);
            if (instance.parent != transform) instance.parent = transform;

            Transform prefab;
            if (_prefabOf.TryGetValue(instance, out prefab))
            {
                List<Transform> list;
                if (!_despawned.TryGetValue(prefab, out list))
                {
                    list = new List<Transform>();
                    _despawned[prefab] = list;
                }
                list.Add(instance);
            }
        }

        /// <summary>Despawns the instance after the given seconds of game time.</summary>
        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(despawnAfter(instance, seconds));
        }

        /// <summary>True while the instance is out of this pool (spawned and not yet despawned).</summary>
        public bool IsSpawned(Transform instance)
        {
            return instance != null && _spawned.Contains(instance);
        }

        IEnumerator despawnAfter(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (instance != null && _spawned.Contains(instance)) Despawn(instance);
        }

        Transform takeDespawned(Transform prefab)
        {
            List<Transform> list;
            if (!_despawned.TryGetValue(prefab, out list)) return null;
            while (list.Count > 0)
            {
                Transform inst = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                if (inst != null) return inst;
                _prefabOf.Remove(inst);
            }
            return null;
        }
    }
}

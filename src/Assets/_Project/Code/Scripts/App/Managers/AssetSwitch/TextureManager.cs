/*
 * Caches sprite sheets loaded from Resources as a map from path to a name-to-sprite dictionary, so
 * sprites can be looked up without reloading. Load and LoadAsync add sheets, Unload and
 * UnloadAllExcept remove them, and GetSheet and GetSprite query them. Every operation checks
 * HasSheet first, so loading a path that is already cached does nothing and unloading a missing
 * one is ignored. Unloading only removes the cache entry and never calls Resources unload methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App.Managers.AssetSwitch {
    public class TextureManager : Assets.QuareLio.Singleton<TextureManager>, IManager {
        public IEnumerator Initialize() {
            // There is nothing to set up, and yielding once lets Boot continue with the next
            // manager on the following frame.
            yield return null;
        }

        /// <summary>
        /// Loads a sprite sheet into memory for easy retrieval
        /// </summary>
        /// <param name="path"></param>
        public void Load(string path) {
            if(HasSheet(path) == false) {
                // Resources.LoadAll returns an empty array for a path with no sprites, so an empty
                // sheet is still cached and later calls treat the path as loaded.
                Sprite[] sprites = Resources.LoadAll<Sprite>(path);
                Dictionary<string, Sprite> lookup = new Dictionary<string, Sprite>();

                for(int index = 0; index < sprites.Length; ++index) {
                    // Dictionary.Add throws if two sprites in the sheet share a name, and in that
                    // case the sheet is not cached.
                    lookup.Add(sprites[index].name, sprites[index]);
                }

                _lookup.Add(path, lookup);

                Debug.Log(string.Format("Loaded '{0}' into memory with {1} sprites.", path, lookup.Count));
            }
        }

        /// <summary>
        /// Loads a bundle of sprite sheets into memory for easy retrieval
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="unloadOthers"></param>
        public void Load(List<string> paths, bool unloadOthers = false) {
            // Unloading runs before loading, so a path that is both kept and requested is not
            // loaded again.
            if(unloadOthers) {
                UnloadAllExcept(paths);
            }

            foreach(string path in paths) {
                Load(path);
            }
        }

        /// <summary>
        /// Loads a bundle of sprite sheets into memory for easy retrieval
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="unloadOthers"></param>
        public void Load(string[] paths, bool unloadOthers = false) {
            Load(new List<string>(paths), unloadOthers);
        }

        /// <summary>
        /// Kicks off an asynchronous operation to load a sprite sheet into memory for easy retrieval
        /// </summary>
        /// <param name="path"></param>
        public Coroutine LoadAsync(string path) {
            return StartCoroutine(CoLoadAsync(path));
        }

        /// <summary>
        /// Kicks off an asynchronous operation to load a bundle of sprite sheets into memory for easy retrieval
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="unloadOthers"></param>
        public Coroutine LoadAsync(List<string> paths, bool unloadOthers = false) {
            if(unloadOthers) {
                UnloadAllExcept(paths);
            }

            return StartCoroutine(CoLoadAsync(paths));
        }

        /// <summary>
        /// Kicks off an asynchronous operation to load a bundle of sprite sheets into memory for easy retrieval
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="unloadOthers"></param>
        public Coroutine LoadAsync(string[] paths, bool unloadOthers = false) {
            return LoadAsync(new List<string>(paths), unloadOthers);
        }

        private IEnumerator CoLoadAsync(string path) {
            if(HasSheet(path) == false) {
                // Waits for the request, then calls the synchronous Load, which does the LoadAll
                // and the caching. Load checks HasSheet again, so a sheet cached in the meantime
                // is not added twice.
                ResourceRequest async = Resources.LoadAsync(path);
                yield return async;
                Load(path);
            }
        }

        private IEnumerator CoLoadAsync(List<string> paths) {
            foreach(string path in paths) {
                // Sheets load one after another, each waiting for the one before it.
                yield return StartCoroutine(CoLoadAsync(path));
            }
        }

        /// <summary>
        /// Unloads a sprite sheet from memory
        /// </summary>
        /// <param name="path"></param>
        public void Unload(string path) {
            if(HasSheet(path)) {
                Debug.Log("Unloading: " + path);
                _lookup.Remove(path);
            }
        }

        /// <summary>
        /// Unloads all sprite sheets in memory except the ones matching the provided paths
        /// </summary>
        /// <param name="paths"></param>
        public void UnloadAllExcept(List<string> paths) {
            // Loops over a copy of the keys, because Unload removes entries and changing a
            // dictionary while enumerating it throws.
            List<string> paths_ = GetSheetPaths();
            foreach(string path in paths_) {
                // Paths are matched as exact strings, so a kept path spelled differently is still
                // unloaded.
                if(!paths.Contains(path)) {
                    Unload(path);
                }
            }
        }

        /// <summary>
        /// Returns a sprite sheet for the given path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Dictionary<string, Sprite> GetSheet(string path) {
            if(HasSheet(path)) {
                return _lookup[path];
            }

            return null;
        }

        /// <summary>
        /// Returns the first sprite with the given name (should only be one anyway)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Sprite GetSprite(string name) {
            // Sheets are searched in dictionary enumeration order, so if several sheets hold the
            // same name, which sprite comes back is not defined.
            foreach(Dictionary<string, Sprite> lookup in _lookup.Values) {
                if(lookup.ContainsKey(name)) {
                    return lookup[name];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a sprite from the sheet at the provided path with the given name
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public Sprite GetSprite(string path, string name) {
            if(HasSheet(path)) {
                Dictionary<string, Sprite> sprites = _lookup[path];

                if(sprites.ContainsKey(name)) {
                    return sprites[name];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a current list of all sprite sheet paths currently in memory
        /// </summary>
        /// <returns></returns>
        public List<string> GetSheetPaths() {
            // Returns a copy, so callers can unload while they iterate over it.
            return new List<string>(_lookup.Keys);
        }

        private Texture2D GetTexture2D(string path) {
            if(HasSheet(path)) {
                Dictionary<string, Sprite> sheet = _lookup[path];

                // Returns the texture of the first sprite enumerated, or null for a missing or
                // empty sheet.
                foreach(Sprite sprite in sheet.Values) {
                    return sprite.texture;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true of the sheet is already in memory
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool HasSheet(string path) {
            return _lookup.ContainsKey(path);
        }

        private Dictionary<string, Dictionary<string, Sprite>> _lookup = new Dictionary<string, Dictionary<string, Sprite>>();
    }
}

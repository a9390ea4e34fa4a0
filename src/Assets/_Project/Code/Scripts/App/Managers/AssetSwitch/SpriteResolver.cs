/*
 * Chooses one of several pack folders for a sprite by scale factor and assigns the sprite found
 * there to the SpriteRenderer or UI Image on the same object. In Awake the shared scale factor is
 * set from the active pack: 1 for hd, otherwise 0.5. Load then picks the resolution that matches
 * GetScaleFactor, builds the path packFolder/assetPath and asks the TextureManager for the named
 * sprite. If that sheet is not cached, the manager is told to load it and the lookup is retried
 * once. After that the sprite is searched for directly in Resources.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Project.Code.Scripts.App.Managers.AssetSwitch {
    [DisallowMultipleComponent]
    public class SpriteResolver : MonoBehaviour {
        public bool isSpriteAnimation;
        public string spriteName;
        public string assetPath;
        /// <summary>
        /// Shared by every resolver, and each non-animation Awake overwrites it, so all instances
        /// use the active pack.
        /// </summary>
        public static float scaleFactor = 1;
        public List<SpriteResolution> resolutions;

        /// <summary>
        /// Set only by OverrideWithWorldScale, and used only for SpriteRenderer objects, never for
        /// UI Images.
        /// </summary>
        private static float worldScaleFactor = 1;
        private static bool overrideWithWorldScale;

        /// <summary>
        /// Makes sure resolutions is not null, so GetResolution can loop over it and callers can
        /// add entries.
        /// </summary>
        public void Preinitialize() {
            if(resolutions == null) {
                resolutions = new List<SpriteResolution>();
            }
        }

        private void Awake() {
            // Sprite animations skip automatic loading and leave the shared scale factor
            // untouched.
            if(isSpriteAnimation) {
                return;
            }

            scaleFactor = ResolutionManager.ActivePack == ResolutionManager.Pack.hd ? 1 : 0.5f;

            // A sprite already assigned in the scene is kept, so only empty renderers are loaded.
            if(sprite == null) {
                Load();
            }
        }

        /// <summary>
        /// Drops the references to sprites and cached components so the destroyed object keeps no
        /// sprite alive through this script.
        /// </summary>
        private void OnDestroy() {
            resolutions = null;
            textureManager = null;

            if(SpriteRenderer != null) {
                SpriteRenderer.sprite = null;
            }

            if(ImageRenderer != null) {
                ImageRenderer.sprite = null;
            }

            spriteRenderer = null;
            imageRenderer = null;
        }

        public void Load() {
            if(textureManager == null) {
                textureManager = Boot.GetManager<TextureManager>();
            }

            // Load needs a sprite name and at least one resolution. Without them nothing is
            // rendered and an error is logged.
            if(!string.IsNullOrEmpty(spriteName) && resolutions != null && resolutions.Count > 0) {
                Render(GetResolution());
            } else {
                Debug.LogError(string.Format(gameObject.name + " :: Aborted load of {0}", spriteName));
            }
        }

        public void Load(string name) {
            spriteName = name;
            Load();
        }

        private void Render(SpriteResolution resolution) {
            Sprite sprite = GetSprite(resolution);

            // A missing sprite is still assigned, which clears the renderer.
            if(sprite == null) {
                Debug.LogError(string.Format(gameObject.name + " :: The sprite {0} doesn't exist", spriteName));
            }

            if(SpriteRenderer != null) {
                SpriteRenderer.sprite = sprite;
            }

            if(ImageRenderer != null) {
                ImageRenderer.sprite = sprite;
            }

            // Reads the sprite back through the property, so null here means there was no renderer
            // or the sprite itself was null.
            if(this.sprite == null) {
                Debug.LogError(string.Format(gameObject.name + " :: No Renderer found for sprite {0}", spriteName));
            }
        }

        /// <summary>
        /// SpriteRenderer wins when both components are present, and the same order is used by
        /// component.
        /// </summary>
        public Sprite sprite {
            get {
                if(SpriteRenderer != null) {
                    return SpriteRenderer.sprite;
                }

                if(ImageRenderer != null) {
                    return ImageRenderer.sprite;
                }

                return null;
            }
        }

        public Component component {
            get {
                if(SpriteRenderer != null) {
                    return SpriteRenderer;
                }

                if(ImageRenderer != null) {
                    return ImageRenderer;
                }

                return null;
            }
        }

        /// <summary>
        /// Caches the GetComponent result, but keeps calling it while it returns null.
        /// </summary>
        public SpriteRenderer SpriteRenderer {
            get {
                if(spriteRenderer == null) {
                    spriteRenderer = GetComponent<SpriteRenderer>();
                }

                return spriteRenderer;
            }
        }

        public Image ImageRenderer {
            get {
                if(imageRenderer == null) {
                    imageRenderer = GetComponent<Image>();
                }

                return imageRenderer;
            }
        }

        private SpriteResolution GetResolution() {
            return GetResolution(GetScaleFactor());
        }

        /// <summary>
        /// UI Images always use the pack factor, and world sprites use the override once it is set.
        /// Example: with an override of 0.5 and the hd pack, an Image gets 1 and a SpriteRenderer
        /// gets 0.5.
        /// </summary>
        public float GetScaleFactor() {
            if(IsCanvasElement()) {
                return scaleFactor;
            }

            if(overrideWithWorldScale) {
                return worldScaleFactor;
            }

            return scaleFactor;
        }

        /// <summary>
        /// Scales are compared for exact equality, so entries must hold exactly 1 or 0.5. With
        /// fallback on, a miss returns the first entry. With fallback off, as in ForceSD and
        /// ForceHD, it returns null, and Render then clears the sprite.
        /// </summary>
        public SpriteResolution GetResolution(float scale, bool fallback = true) {
            for(int index = 0; index < resolutions.Count; ++index) {
                if(resolutions[index].scale == scale) {
                    return resolutions[index];
                }
            }

            if(fallback && resolutions.Count > 0) {
                Debug.LogError(string.Format(gameObject.name + " :: The sprite {0} doesn't exist at scale {1}, falling back to scale {2}", this.spriteName, scale, resolutions[0].scale), gameObject);

                return resolutions[0];
            }

            return null;
        }

        private Sprite GetSprite(SpriteResolution resolution) {
            if(resolution == null) {
                return null;
            }

            // Example: packFolder "hd" and assetPath "ui/menu" give "hd/ui/menu", which is both
            // the TextureManager key and the Resources path.
            string path = resolution.packFolder + "/" + this.assetPath;

            if(textureManager != null) {
                Sprite sprite = textureManager.GetSprite(path, this.spriteName);

                if(sprite != null) {
                    return sprite;
                }

                sprite = textureManager.GetSprite(path, this.spriteName);

                if(sprite != null) {
                    return sprite;
                }
            }

            Debug.LogWarning(gameObject.name + " :: Could get sprite from texture manager: " + this.spriteName + " : " + path);

            // loadSpriteDirectly limits the forced load and the recursive retry to once per
            // resolver. The flag is never reset, so later misses go straight to Resources.
            if(textureManager != null && loadSpriteDirectly == false) {
                Debug.LogWarning("Forcing load using TextureManager.");
                textureManager.Load(path);
                loadSpriteDirectly = true;
                return GetSprite(resolution);
            }

            // Loads every sprite stored at the path and matches them by name.
            Sprite[] sprites = Resources.LoadAll<Sprite>(path);

            if(sprites == null || sprites.Length < 1) {
                Debug.LogError(gameObject.name + " :: No sprite assets can be found at the path " + path + ". Please be sure to reprocess sprites");
                return null;
            }

            string alternateSpriteName = this.spriteName;
            for(int index = 0; index < sprites.Length; index++) {
                if(this.spriteName == sprites[index].name) {
                    return sprites[index];
                }
            }

            for(int index = 0; index < sprites.Length; index++) {
                if(alternateSpriteName == sprites[index].name) {
                    return sprites[index];
                }
            }

            Debug.LogError(gameObject.name + " :: Sprite (" + this.spriteName + " OR " + alternateSpriteName + ") not found in: " + path);

            return null;
        }

        /// <summary>
        /// ForceSD and ForceHD render a fixed scale with no fallback.
        /// </summary>
        public void ForceSD() {
            Render(GetResolution(0.5f, false));
        }

        public void ForceHD() {
            Render(GetResolution(1f, false));
        }

        private bool IsCanvasElement() {
            if(ImageRenderer != null) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ignored in the editor, so the override only takes effect in player builds, and once set
        /// it cannot be cleared.
        /// </summary>
        public static void OverrideWithWorldScale(float worldScale) {
            if(UnityEngine.Application.isEditor) {
                return;
            }

            worldScaleFactor = worldScale;
            overrideWithWorldScale = true;
        }

        private TextureManager textureManager;
        private SpriteRenderer spriteRenderer;
        private UnityEngine.UI.Image imageRenderer;
        private bool loadSpriteDirectly;
    }

    [System.Serializable]
    public class SpriteResolution {
        public string packFolder;
        /// <summary>
        /// Compared exactly against GetScaleFactor, so use 1 or 0.5.
        /// </summary>
        public float scale = 1;

        public SpriteResolution(float scale, string packFolder) {
            this.scale = scale;
            this.packFolder = packFolder;
        }
    }
}

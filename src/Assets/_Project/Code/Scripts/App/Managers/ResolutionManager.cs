/*
 * Picks the sd or hd artwork pack from the screen DPI at startup and publishes it in the static
 * ActivePack. Initialize must run first: it checks that pack ids and thresholds are unique, sorts
 * the packs by threshold from high to low and keeps the lowest as the default, which
 * GetPackFromDPI falls back to.
 */
using Assets.QuareLio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.QuareLio.Utils;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App.Managers
{

    [Serializable]
    public class PackMeta
    {
        public ResolutionManager.Pack id;
        public float threshold;
        public float thresholdIOS;
        public float thresholdAndroid;
    }

    public class ResolutionManager : Singleton<ResolutionManager>, IManager
    {
        public static ResolutionManager.Pack ActivePack;

        public enum Pack
        {
            sd,
            hd
        }

        public List<PackMeta> packs;
        public Pack editorPack;
        public bool forceEditorPack = true;
        private PackMeta _defaultPackMeta;

        public IEnumerator Initialize()
        {
            var ids = new List<Pack>();
            var thresholds = new List<float>();

            for (int i = 0; i < packs.Count; i++)
            {
                PackMeta meta = packs[i];
                // On Android or iOS, a nonzero threshold of that platform overwrites threshold in
                // the shared list entry, before uniqueness is checked.
                if (Application.platform == RuntimePlatform.Android && meta.thresholdAndroid != 0)
                {
                    meta.threshold = meta.thresholdAndroid;
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer && meta.thresholdIOS != 0)
                {
                    meta.threshold = meta.thresholdIOS;
                }

                // Duplicates throw, ending Initialize before ActivePack is set; thresholds are
                // compared for exact equality.
                if (ids.IndexOf(meta.id) == -1)
                    ids.Add(meta.id);
                else
                    throw new System.Exception("Resolution Pack Ids set must be unique.");

                if (thresholds.IndexOf(meta.threshold) == -1)
                    thresholds.Add(meta.threshold);
                else
                    throw new System.Exception("Resolution Pack Thresholds set must be unique.");
            }
            packs = packs.OrderByDescending(p => p.threshold).ToList();
            // An empty list makes this index -1 and throws.
            _defaultPackMeta = packs[packs.Count - 1];


            ActivePack = GetPackFromDPI();

            Debug.Log(string.Format("DPI: {0} Resolution {1} x {2} :: ActivePack={3}", Screen.dpi, Screen.width, Screen.height, EnumUtils.GetName(ActivePack)));

            yield return null;
        }

        public Pack GetPackFromDPI(float dpi)
        {
            for (int j = 0; j < packs.Count; j++)
            {
                PackMeta meta = packs[j];
                // Strict comparison against descending thresholds: with hd at 200 and sd at 0, a
                // DPI of 326 gives hd, while exactly 200, or 0, falls through to sd.
                if (dpi > meta.threshold)
                    return meta.id;
            }
            return _defaultPackMeta.id;
        }

        public Pack GetPackFromDPI()
        {
            float dpi = Screen.dpi;
            return GetPackFromDPI(dpi);
        }

        public bool isActive(Pack pack)
        {
            return (pack == ActivePack);
        }

        public static bool IsActive(Pack pack)
        {
            return (pack == ActivePack);
        }
    };
}

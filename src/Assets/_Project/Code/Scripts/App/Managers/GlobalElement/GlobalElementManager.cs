/*
 * Holds prefabs for three kinds of window, instantiates a copy when asked and records every copy
 * so that CloseAll can destroy them together. Repeated requests add further copies, each of them
 * tracked, and nothing checks whether one is already open.
 */
using Assets.QuareLio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Project.Code.Scripts.App.Managers.GlobalElement
{
    /**
     *  This is used to diplay modals,quit,endings,settings menu clicking on buttons
     */
    public class GlobalElementManager : Singleton<GlobalElementManager>, IManager
    {
        public enum Element
        {
            CloseAll,
            SettingsModal,
            EndReward,
            QuitModal
        }


        public GameObject SettingsModalPrefab;
        public GameObject EndRewardPrefab;
        public GameObject QuitModalPrefab;

        /// <summary>
        /// Every instance made by instantiateObject goes here, and only despawnAll clears it.
        /// </summary>
        List<GameObject> spawnedObjets = new List<GameObject>();

        public IEnumerator Initialize()
        {
            yield return null;
        }

        public GameObject Spawn(Element element)
        {
            // Stays null for CloseAll, so callers get no object back in that case.
            GameObject spawnedObject = null;
            switch (element)
            {
                case Element.CloseAll:
                    despawnAll();
                    break;
                case Element.SettingsModal:
                    spawnedObject = instantiateObject(SettingsModalPrefab);
                    break;
                case Element.EndReward:
                    spawnedObject = instantiateObject(EndRewardPrefab);
                    break;
                case Element.QuitModal:
                    spawnedObject = instantiateObject(QuitModalPrefab);
                    break;
            }
            return spawnedObject;
        }

        public void despawnAll()
        {
            foreach (GameObject go in spawnedObjets)
                GameObject.Destroy(go);
            // A fresh list is assigned after the loop instead of removing entries while
            // enumerating, which would throw; Destroy itself takes effect at the end of the frame.
            spawnedObjets = new List<GameObject>();
        }

        private GameObject instantiateObject(GameObject go)
        {
            GameObject clone = Instantiate(go);
            spawnedObjets.Add(clone);
            return clone;
        }

    }
}

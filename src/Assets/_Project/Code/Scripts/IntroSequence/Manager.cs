/*
 * Loads nextScene, with or without the loader, nextSceneDelay seconds (2 by default) after
 * NextScene is called; each call starts its own delayed load.
 */
using UnityEngine;
using System.Collections;
using Assets._Project.Code.Scripts.App.Managers;

namespace Assets._Project.Code.Scripts.IntroSequence
{
    public class Manager : MonoBehaviour
    {
        public SceneManager.Scene nextScene;
        public bool showLoader;
        public float nextSceneDelay = 2;


        public void NextScene()
        {
            StartCoroutine(delay());
        }

        private IEnumerator delay()
        {
            yield return new WaitForSeconds(nextSceneDelay);
            SceneManager.Load(nextScene, showLoader);
        }


    }
}

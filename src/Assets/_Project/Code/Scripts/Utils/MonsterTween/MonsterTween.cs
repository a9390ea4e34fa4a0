/*
 * Singleton MonoBehaviour that advances tweens each frame and provides timeouts keyed by their
 * callback delegate. A TweenInstance registers itself here through Play and leaves through Stop,
 * and Update steps every registered tween by Time.deltaTime. Timeouts borrow a tween from a pool
 * and give it back by killing it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Assets._Project.Code.Scripts.Utils.MonsterTween.Behaviours;

namespace Assets._Project.Code.Scripts.Utils.MonsterTween
{

    public class MonsterTween : MonoBehaviour
    {

        private static MonsterTween instance;

        private List<TweenInstance> tweenPool;
        private List<TweenInstance> activeTweens;
        private Dictionary<object, TweenInstance> tweenLookup;

        #region Context

        public static MonsterTween Instance
        {
            get
            {
                // Uses a MonsterTween already in the scene if there is one, otherwise creates a
                // GameObject to host it. AddComponent runs Awake at once, so the lists exist
                // before first use.
                if (instance == null) {
                    instance = FindObjectOfType<MonsterTween> ();
                    if (instance == null) {
                        var go = new GameObject ("MonsterTween");
                        instance = go.AddComponent<MonsterTween> ();
                    }
                }
                return instance;
            }
        }

        private void Awake ()
        {
            tweenPool = new List<TweenInstance> ();
            activeTweens = new List<TweenInstance>();
            tweenLookup = new Dictionary<object, TweenInstance> ();
        }

        #endregion

        #region Update

        private void Update ()
        {
            // Iterates a copy because a tween that finishes inside Run calls Stop, which removes
            // it from activeTweens.
            foreach (var tween in activeTweens.ToArray ()) {
                tween.Run (Time.deltaTime);
            }
        }

		#endregion

		#region Public

		private TweenInstance GetTween ()
        {
            for (var i = 0; i < tweenPool.Count; i++) {
                // A tween with no event subscribers counts as free; Kill clears them, which is how
                // timeouts return their tweens here.
                if (!tweenPool [i].Used) return tweenPool [i];
            }
            var tween = new TweenInstance ();
            tweenPool.Add (tween);
            return tween;
        }

        private void m_Play (TweenInstance tween)
        {
            if (!activeTweens.Contains (tween))
                activeTweens.Add (tween);
        }

        private void m_Stop (TweenInstance tween)
        {
            this.activeTweens.Remove (tween);
        }

        private void m_SetTimeout (float duration, Action callback)
        {
            TweenInstance t = null;
            // A second call with the same callback reuses its tween and restarts the countdown
            // with the new duration, so timeouts for one callback never stack.
            if (tweenLookup.ContainsKey (callback)) {
                t = tweenLookup [callback];
            } else {
                t = GetTween ();
                tweenLookup.Add (callback, t);
                // Runs the callback, then removes the entry and kills the tween, which clears this
                // handler and frees the tween for reuse.
                t.Completed += delegate {
                    callback();
                    m_KillTimeout(callback);
                };
            }
            t.duration = duration;
            t.Restart();
        }

        private void m_KillTimeout (Action callback)
        {
            if (!tweenLookup.ContainsKey (callback))
                return;
            var tween = tweenLookup [callback];
            tweenLookup.Remove (callback);
            tween.Kill();
        }

        #endregion

        #region Internals

        internal static void Play (TweenInstance tween)
        {
            Instance.m_Play(tween);
        }

        internal static void Stop (TweenInstance tween)
        {
            Instance.m_Stop(tween);
        }

        public static void SetTimeout (Action callback, float duration)
        {
            Instance.m_SetTimeout(duration, callback);
        }

        public static void KillTimeout (Action callback)
        {
            Instance.m_KillTimeout(callback);
        }

        #endregion

    }

}

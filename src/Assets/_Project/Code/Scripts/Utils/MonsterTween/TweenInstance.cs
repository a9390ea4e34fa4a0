/*
 * Single tween whose progress t runs from 0 to 1, or from 1 back to 0 when reversed, over duration
 * seconds after an optional delay. Play, Restart, Resume and Reverse register it with
 * MonsterTween, which calls Run every frame. Run advances t, reports the eased value and stops the
 * tween with completion events at the end. Pause only clears running, so a paused tween stays
 * registered and Run ignores it until Resume.
 */
using System;
using UnityEngine;
using Assets._Project.Code.Scripts.Utils.MonsterTween.Behaviours;

namespace Assets._Project.Code.Scripts.Utils.MonsterTween
{
    [Serializable]
    public class TweenInstance
    {
        public event Action Started;
        public event Action StartedReverse;
        public event Action<float>  Updated;

        public event Action Completed;
        public event Action CompletedReverse;

        public event Action<TweenInstance> Killed;

        public float delay;
        public float duration = 0.4f;
        public AnimationCurve ease = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        [HideInInspector]
        public float t;

        public ITweenBehaviour behaviour;

        private bool running;
        private float startTime;
        private float tweenTime;
        private bool puased;
        private bool reverse;

        public void Play (bool reverse = false)
        {
            this.reverse = reverse;

            // On a running tween, Play only switches direction, and t carries on from where it is.
            if (running) return;

            running     = true;
            startTime   = Time.time;
            tweenTime   = startTime;

            // Coming out of a pause keeps t and skips the start events.
            if (!puased) {
                ResetTime();
                if (!this.reverse) {
                    NotifyStart();
                }
                else {
                    NotifyStartReverse();
                }
            }
            puased      = false;

            // update to initial position
            Run(0f);

            // Run(0) reports the starting value when there is no delay. With a duration of zero it
            // already finishes the tween, which is then never registered.
            if (!Complete) {
                MonsterTween.Play (this);
            }
        }

        public void Pause ()
        {
            puased  = true;

            running = false;
        }

        public void Resume ()
        {
            if (puased) {
                puased  = false;
                running = true;
            }
            else {
                if (Complete) {
                    Play (reverse);
                }
                else {
                    // Marking it paused first makes Play continue from the current t instead of
                    // resetting it.
                    puased = true;
                    Play (reverse);
                }
            }
        }

        public void Reverse ()
        {
            Reverse (true);
        }

        public void Reverse (bool reset)
        {
            // Setting t matters when the tween is already running, since Play then only flips
            // direction; otherwise Play's reset also puts t at 1.
            if (reset) {
                // goes from end to start
                t = 1;
                Play(true);
            } else {
                // Pausing first makes Play keep the current t, so the tween turns around midway.
                Pause();
                Play (true);
            }
        }

        public void Restart ()
        {
            if (running) {
                ResetTime ();
            }
            else {
                Play (reverse);
            }
        }

        public void Stop (bool fireComplete)
        {
            // Stopping a tween that is idle or paused does nothing, and so does a second Stop.
            if (!running) return;
            running = false;
            MonsterTween.Stop (this);
            if (fireComplete) {
                if (!reverse) {
					NotifyComplete ();
				}
				else {
                    NotifyCompleteReverse();
                }
            }
        }

        /// <summary>
        /// Fires no completion events. Clearing the subscribers makes Used false, so the
        /// MonsterTween pool can hand the tween out again. Killed fires once and is then dropped;
        /// behaviour is kept.
        /// </summary>
        public void Kill ()
        {
            running = false;
            MonsterTween.Stop (this);
            Started = null;
            StartedReverse = null;
            Updated = null;
            Completed = null;
            CompletedReverse = null;
            if (Killed != null)
                Killed (this);
            Killed = null;
        }

        private void ResetTime ()
        {
            t = (!reverse) ? 0 : 1;
        }

		internal void Run (float deltaTime)
        {
            if (!running) return;

            tweenTime += deltaTime;

            if (tweenTime - startTime < delay) {
                return;
            }

            if ((!reverse && t <= 1f) || 
                (reverse && t >= 0f)) {
                // A duration of 0.4 with 0.1-second frames gives steps of 0.25, so four frames
                // take t from 0 to 1. A duration of zero or less finishes in one step.
                var step = deltaTime / duration;
                if (duration <= 0f) {
                    step = 1f;
                }
                t = (!reverse) ? t + step : t - step;
                t = Mathf.Clamp01 (t);
                NotifyUpdated (t);
                if (Complete) {
                    Stop (true);
                }
            }
            else {
                Stop (true);
            }
        }

        private void NotifyStart ()
        {
            // behaviour gets OnStart and OnComplete only on forward runs; on reverse runs it hears
            // only OnUpdate.
            if (behaviour != null)
                behaviour.OnStart ();
            if (Started != null)
                Started();
        }

        private void NotifyStartReverse ()
        {
            if (StartedReverse != null)
                StartedReverse();
        }

        private void NotifyUpdated (float t)
        {
            // Listeners get the curve's value at t, not t itself; the default curve goes from 0 at
            // t=0 to 1 at t=1.
            var value = ease.Evaluate (t);
            if (behaviour != null)
                behaviour.OnUpdate (value);
            if (Updated != null)
                Updated (value);
        }

        private void NotifyComplete ()
        {
            if (behaviour != null)
                behaviour.OnComplete ();
            if (Completed != null)
                Completed();
        }

        private void NotifyCompleteReverse ()
        {
            if (CompletedReverse != null)
                CompletedReverse();
        }

        #region Public Properties

        public bool Running {
            get { return this.running; }
        }

        public bool Complete {
            get { return (!reverse) ? t >= 1f : t <= 0f; }
        }

        public bool Paused {
            get { return this.puased; }
        }

        /// <summary>
        /// Killed and behaviour don't count, so a tween holding only those looks free to the pool.
        /// </summary>
        public bool Used {
            get { return (Updated != null || Started != null || Completed != null || StartedReverse != null || CompletedReverse != null); }
        }

        #endregion

    }
}

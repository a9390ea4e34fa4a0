/*
 * Animator state behaviour that plays one randomly chosen entry of AudioClips through the sound
 * manager. It plays either on state entry or, with EnableDelay, once DelayTime seconds after
 * entry, which OnStateUpdate checks.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets.QuareLio;
using Assets.Plugins.Spine;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils.Mecanim
{
    public sealed class PlaySoundOnStateEnter : StateMachineBehaviour
    {
        public AudioMetaDataSO[] AudioClips;
        public bool EnableDelay;
        public float DelayTime;
        
        private bool _hasFired;
        private float _enterTime;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (EnableDelay)
            {
                // Each entry re-arms the single delayed play; _hasFired keeps later updates in the
                // same visit from playing it again.
                _hasFired = false;
                _enterTime = Time.time;
            }
            else
            {
                PlayRandomSound();
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!EnableDelay)
            {
                return;
            }

            if (Time.time < _enterTime + DelayTime)
            {
                return;
            }

            if (_hasFired)
            {
                return;
            }

            _hasFired = true;
            PlayRandomSound();
        }

        private void PlayRandomSound()
        {
            // The integer Random.Range excludes its maximum, so every index can be picked;
            // AudioClips needs at least one entry.
            var randomIndex = Random.Range(0, AudioClips.Length);
            Singleton<SoundManager>.Instance.play(AudioClips[randomIndex].data, false);
        }
    }
}

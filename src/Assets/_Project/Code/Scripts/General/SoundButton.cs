/*
 * Toggles all sound on or off. One flag drives the on and off views and sets the Music, Fx and
 * Voice volumes to 1 or 0. Turning sound off stops every playing sound in those groups. Turning it
 * on restarts gameplay music from each SoundWrp on the scene's stage object, and then the pause
 * menu reapplies its sound settings.
 */
using UnityEngine;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.GamePlaySound;
using Sound = Assets._Project.Code.Scripts.App.Managers.Sound;


namespace Assets._Project.Code.Scripts.General

{
	public class SoundButton : MonoBehaviour
	{
		public GameObject viewOn;
		public GameObject viewOff;
		public Animator anim;

		bool _isSoundOn = true;




		// Use this for initialization
		void Start()
		{
			// The starting state is read back from the Fx volume, so a zero volume left by an
			// earlier toggle shows as off.
			if (SoundManager.GetVolume(Sound.SndGrp.Fx) == 0) _isSoundOn = false;
			setButton(false);
		}



		private void setButton(bool fromUser = true)
		{
			viewOn.SetActive(_isSoundOn);
			viewOff.SetActive(!_isSoundOn);

			SoundManager.SetVolume(Sound.SndGrp.Music, _isSoundOn ? 1f : 0);
			SoundManager.SetVolume(Sound.SndGrp.Fx, _isSoundOn ? 1f : 0);
			SoundManager.SetVolume(Sound.SndGrp.Voice,_isSoundOn? 1f : 0f);

			if (!_isSoundOn)
			{
				SoundManager.StopAll(Sound.SndGrp.Music);
				SoundManager.StopAll(Sound.SndGrp.Fx);
				SoundManager.StopAll(Sound.SndGrp.Voice);
            }
            else
            {
                GameObject soundSourceAll = GameObject.Find("scene/stageAndSound");

                SoundWrp[] soundWrps = soundSourceAll.GetComponents<SoundWrp>();

                foreach (SoundWrp s in soundWrps)
                {
                    s.Play(s.gameplayMusic, null, 0.3f);
                }
            }
            PauseMenu.instance.ApplySoundAdjustements(true);
        }



		public void OnTouchTap(Vector2 pos)
		{
			SoundWrp.instance.PlayClick();
			_isSoundOn = !_isSoundOn;
			setButton();
		}

		public void OnTouchDown(Vector2 pos)
		{
			SoundWrp.instance.PlayClick();
			anim.SetTrigger("pulse");
		}
	}
}

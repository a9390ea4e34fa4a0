/*
 * Plays a configured sound through SoundWrp, optionally with a camera shake, and can stop it
 * again. When onlyInView is set, both the sound and the shake happen only if this object's
 * position lies inside the view edges cached by CameraControl.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;

public class DynamicAnimAudio : MonoBehaviour
{
    public AudioMetaData sound;
    public bool addScreenShake;
    public bool onlyInView = true;

    public void PlaySound()
    {
        if (onlyInView)
        {
            if (CameraControl.instance.InView(transform.position))
            {
                SoundWrp.instance.Play(sound);

                if (addScreenShake)
                {
                    CameraControl.instance.camShake.ShakeCamera(null);
                }
            }
        }
        else
        {
            SoundWrp.instance.Play(sound);

            if (addScreenShake)
            {
                CameraControl.instance.camShake.ShakeCamera(null);
            }
        }
    }

    public void StopSound()
    {
        SoundWrp.instance.Stop(sound);
    }
}

/*
 * Replays a sound every loopTime seconds while enabled, after an optional first delay.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.GamePlaySound;
using System.Collections;
using UnityEngine;

public class PlaySoundOnTime : MonoBehaviour
{
    public float loopTime = 1;
    public float startDelay = 0;

    public AudioMetaData sound;
    public SoundWrp soundWrp;

    void OnEnable()
    {
        StartCoroutine("startLoop");
    }

    IEnumerator startLoop()
    {
        // startDelay is zeroed after its wait, so it applies only to the first enable of this
        // component.
        if (startDelay > 0)
        {
            yield return new WaitForSeconds(startDelay);
            startDelay = 0;
        }

        soundWrp.Play(sound);

        yield return new WaitForSeconds(loopTime);
        // Each pass restarts itself by name, which lets OnDisable stop the loop by that same name.
        StartCoroutine("startLoop");
    }

    void OnDisable()
    {
        StopCoroutine("startLoop");
    }
}

/*
 * Plays and stops the walk sound through the shared sound wrapper, at pitch 0.3.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
    public SoundWrp sound;
    public AudioMetaData walk;

    public void PlayWalk() {
        sound.Play(walk, pitch: 0.3f);
    }

    public void StopWalk() {
        sound.Stop(walk);
    }
}

/*
 * Pauses and resumes the game by toggling two object lists, setting Time.timeScale to 0 or 1, and
 * dropping the gameplay music to 0.3 volume while paused. It also opens itself when the
 * application is sent to the background.
 */
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.GamePlaySound;
using System.Collections.Generic;
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public static PauseMenu instance;

    public List<GameObject> itemsOnPause = new List<GameObject>();
    public List<GameObject> itemsOnResume = new List<GameObject>();
    public bool isShowing;

    private AudioMetaData _gameplayMusic;
    private float _gameplayMusicOriginalVolume = 1f;

    private void Awake ()
    {
		instance = this;
        EnablePauseMenu(false);
    }

    public void EnablePauseMenu (bool v)
    {
        // Opening is refused while first-time gameplay is active; closing always goes through.
        if (v && FTGameplay.instance.FirstTimeActive)
        {
            return;
        }

        isShowing = v;
        ApplySoundAdjustements(v);

        foreach (GameObject toggle in itemsOnPause) toggle.SetActive(v);
        foreach (GameObject toggle in itemsOnResume) toggle.SetActive(!v);

        Time.timeScale = v ? 0 : 1;

        if (!v && Global.ActivePlayer != null)
        {
            Global.ActivePlayer.playerVisuals.SetMoving(false);
        }
    }

    public void ApplySoundAdjustements(bool isPauseActive)
    {
        // The music data and its volume are captured on first use, so every later resume restores
        // that first volume.
        if (_gameplayMusic == null)
        {
            _gameplayMusic = SoundWrp.instance.gameplayMusic;
            _gameplayMusicOriginalVolume = _gameplayMusic.volume;
        }

        if (_gameplayMusic != null)
        {
            if (isPauseActive)
            {
                SoundManager.StopAll(Assets._Project.Code.Scripts.App.Managers.Sound.SndGrp.Fx);
                _gameplayMusic.volume = 0.3f;
            }
            else
            {
                _gameplayMusic.volume = _gameplayMusicOriginalVolume;
            }

            // Restarted after each volume change, so both pausing and resuming replay the music.
            SoundWrp.instance.Stop(_gameplayMusic);
            SoundWrp.instance.Play(_gameplayMusic);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (!isShowing)
                EnablePauseMenu(true);
        }
    }
}

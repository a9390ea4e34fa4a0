/*
 * Plays its AudioMetaData through SoundManager when enabled and stops it when disabled, each
 * behind its own flag. With soundOnlyIfVisible set, playback also needs the renderer visibility
 * callbacks to have marked the object visible.
 */
using Assets.QuareLio.Utils;
using UnityEngine;
using Assets._Project.Code.Scripts.Utils;

namespace Assets._Project.Code.Scripts.App.Managers.Sound
{
  public class SoundTrigger : MonoBehaviour
  {
    #region PUBLIC VARS
    public AudioMetaData meta;
    public bool soundOnlyIfVisible;
    public bool playOnEnable = true;
    public bool stopOnDisable = true;
    #endregion

    #region PRIVATE VARS
    /// <summary>
    /// Starts false and is only updated while soundOnlyIfVisible is set.
    /// </summary>
    private bool _isVisible;
    #endregion

    #region METHODS

    public void PlaySound()
    {
      if (_isVisible || !soundOnlyIfVisible)
      {
        SoundManager.Play(meta, false);
      }
    }

    public void StopSound()
    {
      SoundManager.Stop(meta, true);
    }

    private void OnEnable()
    {
      if (playOnEnable)
      {
        PlaySound();
      }
    }

    private void OnDisable()
    {
      if (stopOnDisable)
      {
        StopSound();
      }
    }

    /// <summary>
    /// Unity sends this only to objects with a Renderer, so without one _isVisible never becomes
    /// true.
    /// </summary>
    private void OnBecameVisible()
    {
      if (soundOnlyIfVisible)
      {
        _isVisible = true;
      }
    }

    private void OnBecameInvisible()
    {
      if (soundOnlyIfVisible)
      {
        _isVisible = false;
      }
    }
    #endregion
  }
}

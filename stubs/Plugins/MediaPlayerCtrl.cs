// Stand-in for the Easy Movie Texture plugin's MediaPlayerCtrl component: a plain video device.
// No video is decoded. A loaded file is ready one frame after Load (OnReady is invoked, and with
// m_bAutoPlay it starts playing), the position in ms advances with game time while playing, and
// after StandInDurationMs of play it ends (OnEnd is invoked) or, with m_bLoop, starts over.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        PAUSED,
        STOPPED,
        ERROR
    }

    public delegate void VideoReady();

    public delegate void VideoEnd();

    /// <summary>Length of every stand-in video, in ms of game time.</summary>
    public static int StandInDurationMs = 3000;

    public VideoReady OnReady;
    public VideoEnd OnEnd;

    public GameObject m_TargetMaterial;
    public string m_strFileName;
    public bool m_bAutoPlay = true;
    public bool m_bLoop;

    MEDIAPLAYER_STATE _state = MEDIAPLAYER_STATE.NOT_READY;
    bool _loading;
    int _loadFrame;
    float _positionMs;

    public void Load(string strFileName)
    {
        Debug.Log("[MediaPlayerCtrl] Load " + strFileName);
        m_strFileName = strFileName;
        _state = MEDIAPLAYER_STATE.NOT_READY;
        _positionMs = 0f;
        _loading = true;
        _loadFrame = Time.frameCount;
    }

    public void UnLoad()
    {
        _loading = false;
        _state = MEDIAPLAYER_STATE.NOT_READY;
        _positionMs = 0f;
        m_strFileName = null;
    }

    public void Play()
    {
        if (_state == MEDIAPLAYER_STATE.NOT_READY || _state == MEDIAPLAYER_STATE.ERROR) return;
        if (_state == MEDIAPLAYER_STATE.END) _positionMs = 0f;
        _state = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Pause()
    {
        if (_state == MEDIAPLAYER_STATE.PLAYING) _state = MEDIAPLAYER_STATE.PAUSED;
    }

    public void Stop()
    {
        if (_state == MEDIAPLAYER_STATE.NOT_READY || _state == MEDIAPLAYER_STATE.ERROR) return;
        _state = MEDIAPLAYER_STATE.STOPPED;
        _positionMs = 0f;
    }

    public void SeekTo(int iSeek)
    {
        _positionMs = Mathf.Clamp(iSeek, 0, StandInDurationMs);
    }

    public int GetSeekPosition()
    {
        return (int)_positionMs;
    }

    public int GetDuration()
    {
        return StandInDurationMs;
    }

    public int GetVideoWidth()
    {
        return 1280;
    }

    public int GetVideoHeight()
    {
        return 720;
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return _state;
    }

    void Update()
    {
        if (_loading)
        {
            if (Time.frameCount <= _loadFrame) return;
            _loading = false;
            _state = m_bAutoPlay ? MEDIAPLAYER_STATE.PLAYING : MEDIAPLAYER_STATE.READY;
            if (OnReady != null) OnReady();
            return;
        }

        if (_state != MEDIAPLAYER_STATE.PLAYING) return;
        _positionMs += Time.deltaTime * 1000f;
        if (_positionMs < StandInDurationMs) return;

        if (m_bLoop)
        {
            _positionMs %= StandInDurationMs;
            return;
        }
        _positionMs = StandInDurationMs;
        _state = MEDIAPLAYER_STATE.END;
        if (OnEnd != null) OnEnd();
    }
}

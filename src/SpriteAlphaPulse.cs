/*
 * Ping-pong fades a SpriteRenderer's alpha with LeanTween, on start or on enable, and can
 * deactivate the object when done. It restores the original colour when stopped or disabled.
 */
using UnityEngine;

public class SpriteAlphaPulse : MonoBehaviour
{
    public float to;

    public float from = 1;

    public float time = 0.5f;

    public int loops;

    public bool onStart = true;

    public bool onEnable = true;

    public bool disableOnComplete;

    SpriteRenderer _spr;

    Color _originalColor;

    void Awake()
    {
        _spr = GetComponent<SpriteRenderer>();
        _originalColor = _spr.color;
    }

    void Start()
    {
        // Skipped when onEnable is set, because OnEnable has already pulsed before the first
        // Start.
        if (onStart && !onEnable)
        {
            Pulse();
        }
    }

    void OnEnable()
    {
        if (onEnable)
        {
            Pulse();
        }
    }

    public void Pulse()
    {
        LeanTween.alpha(gameObject, to, time).
            setFrom(from).
            setEase(LeanTweenType.easeInOutSine).
            setLoopPingPong(loops).
            setOnComplete(() =>
            {
                if (disableOnComplete)
                    gameObject.SetActive(false);
            });
    }

    public void Stop()
    {
        // Cancels every LeanTween tween on this object, not just the pulse.
        LeanTween.cancel(gameObject);
        _spr.color = _originalColor;
    }

    void OnDisable()
    {
        Stop();
    }
}

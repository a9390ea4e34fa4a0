/*
 * Keeps an orthographic follow camera on a target, re-read from Global.ActivePlayer every frame
 * when getActivePlayerTarget is set. Update caches the world-space view edges and stops horizontal
 * following when an edge comes within 2 units of a limit marker. It then SmoothDamps the camera so
 * the target sits at viewport (0.5, 0.375). Zoom tweens orthographicSize with LeanTween:
 * AddRunZoom steps it within min and max, and StopRunZoom returns to the size recorded when that
 * run began.
 */
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public static CameraControl instance;

    public TileAdjusterActions actions;

    public Transform target;
    public Camera cam;
    public PrileMex.CameraShake camShake;
    float velocityF;
	public bool getActivePlayerTarget;

    public float dampTime = 0.1f;
    Vector3 _delta;
    Vector3 _destination;
    Vector3 _targetViewPortPos;
    Vector3 _original;
    Vector3 velocity = Vector3.zero;

    Vector3 _calculatedDestination;

    public Transform limitLeft;
    public Transform limitRight;

    Vector3 _targetPositionLimitCheck;

    bool _runZoomAllowed = true;

    float _minZoom = 6;
    float _maxZoom = 9.2f;
    float _zoomBeforeProgress;
    /// <summary>
    /// Set by the first AddRunZoom of a run and cleared by StopRunZoom; while it is set,
    /// SmoothZoomTo refuses to start.
    /// </summary>
    bool _runZoomInProgress;

    bool limitSideReached;

    void Awake()
    {
        instance = this;
        _runZoomAllowed = true;
    }

    void Start()
    {
		if (getActivePlayerTarget) {
			target = Global.ActivePlayer.transform;
		}

        _original = cam.WorldToViewportPoint(target.position);
    }

    public Vector3 TopInView;
    public Vector3 BottomInView;
    public Vector3 LeftInView;
    public Vector3 RightInView;

    void Update()
    {
		if (getActivePlayerTarget) {
			target = Global.ActivePlayer.transform;
		}

		if (target)
        {
            TopInView = cam.ViewportToWorldPoint(new Vector3(0, 1, 0));
            BottomInView = cam.ViewportToWorldPoint(new Vector3(0, 0, 0));
            LeftInView = cam.ViewportToWorldPoint(new Vector3(0, 0, 0));
            RightInView = cam.ViewportToWorldPoint(new Vector3(1, 0, 0));

            // Near the left limit, horizontal following stops unless the target is now further
            // right than it was on the last unrestricted frame, that is, moving away from the
            // edge.
            if (LeftInView.x <= limitLeft.position.x + 2)
            {
                limitSideReached = true;

                if (_targetPositionLimitCheck.x < target.position.x)
                {
                    limitSideReached = false;
                }
            }
            else if(RightInView.x >= limitRight.position.x - 2)
            {
                limitSideReached = true;

                if (_targetPositionLimitCheck.x > target.position.x)
                {
                    limitSideReached = false;
                }
            }
            else
            {
                _targetPositionLimitCheck = target.position;
                limitSideReached = false;
            }

            // Keeping the target's z from WorldToViewportPoint puts the world point at viewport
            // (0.5, 0.375) at the target's depth. _delta is then the move that places the target
            // half-way across and 37.5% up the view.
            _targetViewPortPos = cam.WorldToViewportPoint(target.position);
            _targetViewPortPos.x = 0.5f;
			_targetViewPortPos.y = 0.375f;
            _delta = (target.position - cam.ViewportToWorldPoint(_targetViewPortPos));

            if (limitSideReached)
            {
                _delta.x = 0;
            }

            _destination = transform.position + _delta;

            if (dampTime == 0)
            {
                transform.position = _destination;
            }
            else
            {
                if (TeamworkPower.instance.isTeamworkActive || Global.ActivePlayer.powerup.isPowerupActive)
                {
                    transform.position = Vector3.SmoothDamp(transform.position, _destination, ref velocity, 0.01f);
                }
                else
                {
                    // Smoothing time shrinks when zoomed in: dampTime 0.1 at size 6 gives 0.1 × 6
                    // / 9.2 ≈ 0.065 s, and at size 9.2 the full 0.1 s.
                    transform.position = Vector3.SmoothDamp(transform.position, _destination, ref velocity, dampTime * (cam.orthographicSize / _maxZoom));
                }
            }
        }
    }

    public void setMinZoom(float minzoomValue)
    {
        _minZoom = minzoomValue;
    }

    public void SmoothZoomTo(float v, bool applyMinZoom = false)
    {
        if (limitSideReached)
        {
            return;
        }

        if (_runZoomInProgress)
        {
            return;
        }

        if (v == 0)
        {
            return;
        }

        if(cam.orthographicSize != v && !LeanTween.isTweening(gameObject))
        {
            if (applyMinZoom)
            {
                setMinZoom(v);
            }

            _runZoomAllowed = false;
            // Mathf.Clamp(v, _minZoom, v) yields the larger of v and _minZoom. With _minZoom 6, v
            // = 4 tweens to 6 and v = 8 tweens to 8. applyMinZoom sets _minZoom to v first, so v
            // is reached exactly.
            LeanTween.value(gameObject, cam.orthographicSize, Mathf.Clamp(v, _minZoom, v), 1).
                setEase(LeanTweenType.easeInOutSine).setOnUpdate((float value) =>
                {
                    cam.orthographicSize = value;
                }).setOnComplete(()=> 
                {
                    _runZoomAllowed = true;
                });
        }
    }

    public void AddRunZoom (float addV)
    {
        if (Global.ActivePlayer.enableFirstTimeUserJourney)
        {
            return;
        }

        if (limitSideReached)
        {
            return;
        }

        if (!_runZoomAllowed)
        {
            return;
        }

        if (!_runZoomInProgress)
        {
            _zoomBeforeProgress = cam.orthographicSize;
            _runZoomInProgress = true;
        }

        if (!LeanTween.isTweening(gameObject))
        {
            // Clamped to the zoom range, so size 8 plus 2 targets 9.2, not 10. A call made while a
            // tween runs is dropped, not queued.
            LeanTween.value(gameObject, cam.orthographicSize, Mathf.Clamp(cam.orthographicSize + addV, _minZoom, _maxZoom), 1).
                setEase(LeanTweenType.easeInOutSine).setOnUpdate((float value) =>
                {
                    cam.orthographicSize = value;
                });
        }
    }

    public void StopRunZoom()
    {
        if (Global.ActivePlayer.enableFirstTimeUserJourney)
        {
            return;
        }

        // The flag must be cleared first, because SmoothZoomTo returns early while a run zoom is
        // in progress. If no run ever recorded a size, the stored 0 makes SmoothZoomTo do nothing.
        _runZoomInProgress = false;
        SmoothZoomTo(_zoomBeforeProgress);
    }

    public bool InView(Vector3 pos)
    {
        // Uses strict comparisons, so a point exactly on an edge counts as outside.
        return pos.y < TopInView.y && pos.y > BottomInView.y && pos.x > LeftInView.x && pos.x < RightInView.x;
    }
}

/*
 * Turns mouse drags into a 2D position with inertia. While the left button is held, Update moves
 * the position by the mouse's world movement since the last frame and records the matching
 * velocity. After release, the velocity decays by friction and keeps carrying the position. Update
 * must run once per frame, since both the press edge and the velocity come from per-frame input
 * and Time.deltaTime.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils
{
    public sealed class InertialMouseTracker
    {
        #region Fields

        private readonly float _scale;
        private readonly float _friction;
        private readonly Camera _camera;

        private bool _isMouseDown;

        private Vector2 _lastMousePos;
        private Vector2 _position;

        #endregion

        #region Properties

        public Vector2 Position => _position * _scale;
        public Vector2 Velocity { get; set; }

        #endregion

        #region Constructors

        public InertialMouseTracker([NotNull] Camera camera, float friction)
        {
            _friction = friction;
            _camera = camera;

            // Orthographic cameras scale by the full view height, so size 5 gives 10; perspective
            // cameras use a fixed 2.
            _scale = _camera.orthographic
                    ? _camera.orthographicSize * 2
                    : 2;
        }

        #endregion

        #region Public methods

        public void Reset()
        {
            _isMouseDown = false;
        }

        public void Update()
        {
            var mousePos = (Vector2)_camera.ScreenToWorldPoint(Input.mousePosition);
            mousePos.x *= _camera.aspect;

            // Latches true from the press frame until the release frame.
            _isMouseDown = (_isMouseDown || Input.GetMouseButtonDown(0)) && !Input.GetMouseButtonUp(0);

            if (_isMouseDown)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Starting from the current point makes the first drag frame move nothing
                    // instead of jumping.
                    _lastMousePos = mousePos;
                }
                var vel = mousePos - _lastMousePos;
                // Both lines divide by 20, so after release Velocity * deltaTime keeps moving the
                // position at the rate the drag did.
                Velocity = vel / Time.deltaTime / 20f;
                _position += vel / 20f;
                _lastMousePos = mousePos;
            }
            else
            {
                // With friction 2 at 50 fps, the speed keeps 1 - 2*0.02 = 0.96 of itself each
                // frame.
                Velocity *= 1f - _friction * Time.deltaTime;
                _position += Velocity * Time.deltaTime;
            }
        }

        public void DrawDebugGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(_lastMousePos, Mathf.Min(0.25f, Velocity.magnitude));
        }

        public void Nudge(float f)
        {
            // Shifts the unscaled x, so Position moves by f times the scale.
            _position = new Vector2(_position.x - f, _position.y);
        }

        #endregion
    }
}

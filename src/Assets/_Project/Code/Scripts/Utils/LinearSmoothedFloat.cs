/*
 * Moves a float linearly from its current value toward a target, computing the value on each read
 * from Time.time instead of stepping it every frame. AdjustTo and AdjustWithRate both start from
 * the value reached so far, so retargeting mid-move causes no jump, while Set jumps at once.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils
{
    public sealed class LinearSmoothedFloat
    {
        #region Fields

        private float _adjustmentRate;

        private float _last;
        private float _target;
        private float _lastTime;

        #endregion

        #region Properties

        private float LerpPoint
        {
            get
            {
                // With nothing left to move, returns a point past the IsAdjusting cutoff, and Lerp
                // clamps it to the target.
                if (_target == _last)
                {
                    return 1.11f;
                }
                var targetDiff = _target - _last;
                // Recovers the move's duration. AdjustTo(10, 2) from 0 gives rate 5 and total time
                // 2, so one second later the point is 0.5 and Value is 5.
                var totalTime = targetDiff / _adjustmentRate;

                var elapsedTime = Time.time - _lastTime;

                return elapsedTime / totalTime;
            }
        }

        public float Value
        {
            get
            {
                var t = LerpPoint;
                return Mathf.Lerp(_last, _target, t);
            }
        }

        /// <summary>
        /// Stays true until 1.1 times the move's duration has passed.
        /// </summary>
        public bool IsAdjusting => LerpPoint <= 1.1f;

        #endregion

        #region Constructors

        public LinearSmoothedFloat(float initialValue = 0f)
        {
            _adjustmentRate = 1;
            _last = initialValue;
            _target = initialValue;
            _lastTime = 0f;
        }

        #endregion

        #region Public methods

        public void AdjustTo(float target, float totalTime)
        {
            _last = Value;
            _lastTime = Time.time;
            _target = target;
            _adjustmentRate = (target - _last) / totalTime;
        }

        public void AdjustWithRate(float target, float rate)
        {
            _last = Value;
            _lastTime = Time.time;

            // The sign points the rate toward the target, so the total time computed later is
            // positive whatever sign rate was passed with.
            var sign = Mathf.Sign(target - _last);
            _target = target;
            _adjustmentRate = sign * Mathf.Abs(rate);
        }

        public void Set(float value)
        {
            _last = value;
            _lastTime = Time.time;
            _target = value;
            _adjustmentRate = 10f;
        }

        public override string ToString() => string.Empty + Value;

        #endregion

        public static implicit operator float(LinearSmoothedFloat smoothedFloat)
        {
            return smoothedFloat.Value;
        }
    }
}

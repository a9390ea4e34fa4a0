/*
 * Plays an entrance animation on its own GameObject when the object starts or is enabled. It can
 * also play an exit animation when the object is disabled, and all of it is driven by LeanTween.
 * Awake and OnEnable capture the local position and scale as the rest pose. prepare pushes the
 * object off that pose, tween eases it back, and tweenOut moves it away from wherever it is. The
 * _isRunning flag is cleared by the completion callback and stops a second animation from starting
 * over a running one.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils
{
    public class Tween : MonoBehaviour
    {
        /// <summary>
        /// Trigger flags: onStart plays tween from Start, onEnable plays it on every enable, and
        /// onDisable plays tweenOut when the component is disabled.
        /// </summary>
        public bool onStart;
        public bool onEnable = true;
        public bool onDisable;
        public bool stopOnDisable = true;
        /// <summary>
        /// Offset that prepare uses for the move types. For BobUpAndDown it is the depth of the
        /// swing below the rest y.
        /// </summary>
        public float tweenValue = 10;
        public float delay;
        public float duration = 1;

        public LeanTweenType ease = LeanTweenType.linear;

        /// <summary>
        /// Exit settings, read only by tweenOut. disableTweenValue is how far the object travels
        /// from its current world position.
        /// </summary>
        public float disableTweenValue = 10;
        public float disableDelay;
        public float disableDuration = 1;

        public LeanTweenType disableEase = LeanTweenType.linear;

        public Type type;

        private bool _isRunning;
        private Vector3 _positionLocal;
        private Vector3 _scaleLocal;

        public enum Type
		{
            BounceIn,
            BounceOut,
            MoveInFromBottom,
            MoveInFromLeft,
            MoveInFromRight,
            MoveInFromTop,
            BobUpAndDown
        }

        private void Awake()
        {
            setStartValues();
        }
	
	    private void Start()
        {
	        if (onStart)
            {
                tween();
            }
	    }

        private void OnEnable()
        {
            // Recapturing here makes each enable treat the current transform as the rest pose, so
            // the object must already sit in its final place when enabled.
            setStartValues();

            if (onEnable)
            {
                tween();
            }
        }

        private void OnDisable()
        {
            // The captured pose is restored because the next OnEnable recaptures it. Without this
            // step, a half-finished slide or shrink would become the new rest pose. Resetting
            // _isRunning is also the only thing that ends a looping bob. The exit tween starts
            // after it, so that it is not cancelled at once.
            if (stopOnDisable)
            {
                LeanTween.cancel(gameObject);
                _isRunning = false;
                gameObject.transform.localPosition = _positionLocal;
                gameObject.transform.localScale = _scaleLocal;
            }

            if (onDisable)
            {
                tweenOut();
            }
        }

        /// <summary>
        /// Sets the starting state: BounceIn zeroes the scale, and the move types offset the world
        /// position by tweenValue. For example, with tweenValue 10 and world y 2, MoveInFromTop
        /// jumps to y 12 and then eases back.
        /// </summary>
        private void prepare()
        {
            switch (type)
            {
                case Type.BounceIn:
                    gameObject.transform.localScale = Vector3.zero;
                    break;
                case Type.BounceOut:
                    break;
                case Type.MoveInFromTop:
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + tweenValue, gameObject.transform.position.z);
                    break;
                case Type.MoveInFromBottom:
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y - tweenValue, gameObject.transform.position.z);
                    break;
                case Type.MoveInFromLeft:
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x - tweenValue, gameObject.transform.position.y, gameObject.transform.position.z);
                    break;
                case Type.MoveInFromRight:
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x + tweenValue, gameObject.transform.position.y, gameObject.transform.position.z);
                    break;
                case Type.BobUpAndDown:
                    break;
            }
        }

        public void tween()
        {
            if (!_isRunning)
            {
                _isRunning = true;

                // When neither flag is set, prepare is skipped, so a manual call animates from the
                // current transform toward the rest pose.
                if (onEnable || onStart)
                {
                    prepare();
                }
                
                switch (type)
                {
                    case Type.BounceIn:
                        LeanTween.scale(gameObject, _scaleLocal, duration).setEase(ease).setDelay(delay).setOnComplete(onComplete);
                        break;
                    case Type.BounceOut:
                        LeanTween.scale(gameObject, Vector3.zero, duration).setEase(ease).setDelay(delay).setOnComplete(onComplete);
                        break;
                    case Type.MoveInFromTop:
                        LeanTween.moveLocalY(gameObject, _positionLocal.y, duration).setEase(ease).setDelay(delay).setOnComplete(onComplete);
                        break;
                    case Type.MoveInFromBottom:
                        LeanTween.moveLocalY(gameObject, _positionLocal.y, duration).setEase(ease).setDelay(delay).setOnComplete(onComplete);
                        break;
                    case Type.MoveInFromLeft:
                    case Type.MoveInFromRight:
                        LeanTween.moveLocalX(gameObject, _positionLocal.x, duration).setEase(ease).setDelay(delay).setOnComplete(onComplete);
                        break;
                    case Type.BobUpAndDown:
                        // A ping-pong loop never completes, so _isRunning stays true. With a rest
                        // local y of 5 and tweenValue 10, the object swings between 5 and -5.
                        LeanTween.moveLocalY(gameObject, _positionLocal.y - tweenValue, duration).setLoopPingPong().setEase(ease).setDelay(delay);
                        break;
                }
            }
        }

        /// <summary>
        /// Both bounce types shrink to zero. MoveInFromTop exits downward, MoveInFromBottom upward,
        /// MoveInFromLeft leftward and MoveInFromRight rightward. BobUpAndDown has no exit
        /// animation.
        /// </summary>
        public void tweenOut()
        {
            if (!_isRunning)
            {
                _isRunning = true;

                switch (type)
                {
                    case Type.BounceIn:
                        LeanTween.scale(gameObject, Vector3.zero, disableDuration).setEase(disableEase).setDelay(disableDelay).setOnComplete(onComplete);
                        break;
                    case Type.BounceOut:
                        LeanTween.scale(gameObject, Vector3.zero, disableDuration).setEase(disableEase).setDelay(disableDelay).setOnComplete(onComplete);
                        break;
                    case Type.MoveInFromTop:
                        LeanTween.moveY(gameObject, gameObject.transform.position.y - disableTweenValue, disableDuration).setEase(disableEase).setDelay(disableDelay).setOnComplete(onComplete);
                        break;
                    case Type.MoveInFromBottom:
                        LeanTween.moveY(gameObject, gameObject.transform.position.y + disableTweenValue, disableDuration).setEase(disableEase).setDelay(disableDelay).setOnComplete(onComplete);
                        break;
                    case Type.MoveInFromLeft:
                        LeanTween.moveX(gameObject, gameObject.transform.position.x - disableTweenValue, disableDuration).setEase(disableEase).setDelay(disableDelay).setOnComplete(onComplete);
                        break;
                    case Type.MoveInFromRight:
                        LeanTween.moveX(gameObject, gameObject.transform.position.x + disableTweenValue, disableDuration).setEase(disableEase).setDelay(disableDelay).setOnComplete(onComplete);
                        break;
                    case Type.BobUpAndDown:
                        break;
                }
            }
        }

        /// <summary>
        /// Shared completion callback; clearing the flag lets the next tween or tweenOut start.
        /// </summary>
        private void onComplete()
        {
            _isRunning = false;
        }

        private void setStartValues()
        {
            _positionLocal = gameObject.transform.localPosition;
            _scaleLocal = gameObject.transform.localScale;
        }
    }
}

/*
 * Static, one-call feedback effects: each scales or moves a GameObject slightly, once there and
 * back with a LeanTween ping-pong, then calls onComplete. While the object already has any
 * LeanTween running, a call does nothing and never invokes the callback.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils
{
    public static class UITween
    {
        /// <summary>
        /// Seconds for each of pulse, pulseReverse, moveDown and moveUp; pulseQuick uses 0.1
        /// instead.
        /// </summary>
        static float duration = 0.15f;
	
	    public static void pulse(this GameObject go, System.Action onComplete) 
        {
            if (!LeanTween.isTweening(go)) 
            {
                LeanTween.scale(go, go.transform.localScale * 1.2f,  duration).setEase(LeanTweenType.easeInOutBounce).setLoopPingPong(1).setOnComplete (onComplete);
            }
	    }

        public static void pulseReverse(GameObject go, System.Action onComplete) 
        {
            if (!LeanTween.isTweening(go)) 
            {
                LeanTween.scale(go, go.transform.localScale / 1.2f, duration).setEase(LeanTweenType.easeInOutBounce).setLoopPingPong(1).setOnComplete (onComplete);
            }
	    }

        public static void pulseQuick(GameObject go, System.Action onComplete)
        {
            if (!LeanTween.isTweening(go))
            {
                LeanTween.scale(go, go.transform.localScale * 1.2f, 0.1f).setEase(LeanTweenType.easeInOutBounce).setLoopPingPong(1).setOnComplete(onComplete);
            }
        }
	
	    public static void moveDown(GameObject go, System.Action onComplete) 
        {
            if (!LeanTween.isTweening(go)) 
            {
                // The distance is a tenth of the current world y, so it depends on position: at
                // y 5 the object goes to 4.5 and back, but at y 0 it stays put.
                LeanTween.moveY(go, go.transform.position.y - Mathf.Abs(go.transform.position.y) * 0.1f, duration).setEase(LeanTweenType.easeInOutBounce).setLoopPingPong(1).setOnComplete (onComplete);
            }
	    }
	
	    public static void moveUp(GameObject go, System.Action onComplete) 
        {
            if (!LeanTween.isTweening(go)) 
            {
                LeanTween.moveY(go, go.transform.position.y + Mathf.Abs(go.transform.position.y) * 0.1f, duration).setEase(LeanTweenType.easeInOutBounce).setLoopPingPong(1).setOnComplete (onComplete);
            }
	    }
    }
}

/*
 * Shakes a camera around a stored position for duration seconds, using a random offset of up to
 * magnitude per enabled axis that fades out over the last quarter. It then restores the position
 * and CameraControl's dampTime, which is held at 0.1 during the shake, and runs an optional
 * callback. A busy flag ignores new requests until the current shake ends.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PrileMex {
    public class CameraShake : MonoBehaviour {
        public float duration = 1.0f;
        public float magnitude = 0.05f;
		public Camera cam;
		public CameraControl camControl;
        public bool dynamicPosition = true;
		public bool enableX;
		public bool enableY;

        public void ShakeCamera(Action callback = null) {
			if (_isBusy) return;
			_isBusy=true;
			_camControlDampOriginal=camControl.dampTime;
			camControl.dampTime = 0.1f;
			// Without dynamicPosition, the shake centers on the position recorded in Start, and
			// the camera snaps back there first.
			if (dynamicPosition) _originalCamPos = cam.transform.position;
			cam.transform.position = _originalCamPos;
			StartCoroutine(shake(callback));
        }

        IEnumerator shake(Action callback = null) {
            _elapsed = 0.0f;
            while (_elapsed < duration) {
                _elapsed += Time.deltaTime;
                _percentComplete = _elapsed / duration;
                // The damper stays 1 up to 75% and falls linearly to 0 at the end: 87.5% gives
                // 4·0.875−3 = 0.5, halving the offset.
                _damper = 1.0f - Mathf.Clamp(4.0f * _percentComplete - 3.0f, 0.0f,
                    1.0f);
                _x = UnityEngine.Random.value * 2.0f - 1.0f;
                _y = UnityEngine.Random.value * 2.0f - 1.0f;
                _x *= magnitude * _damper;
                _y *= magnitude * _damper;
                cam.transform.position = new Vector3(_originalCamPos.x + (enableX ? _x : 0),
					_originalCamPos.y + (enableY ? _y : 0), _originalCamPos.z);
                yield return null;
            }
            cam.transform.position = _originalCamPos;
			camControl.dampTime = _camControlDampOriginal;
			_isBusy=false;
			if (callback !=null) callback();
        }
        
        private Vector3 _originalCamPos;
        private float _elapsed;
		private float _x, _y;
		private float _percentComplete;
		private float _damper;
		private bool _isBusy;
		private float _camControlDampOriginal;

        private void Start() { _originalCamPos = cam.transform.position; }
    }
}

/*
 * Turns touches, including mouse clicks simulated as touches, into messages for the 2D colliders
 * under them. Each frame every touch is raycast from the camera. The hit object receives
 * OnTouchDown on press, OnTouchHold or OnTouchMove for a single tracked finger, and OnTouchUp on
 * release. It also receives OnTouchTap when the same finger lifts off the collider it pressed
 * within the tap time. Tap flags and tracked finger ids are shared across touches and frames.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils
{
    public class OnscreenTouch2D : MonoBehaviour
    {
        // seconds to do a tap in
        private const float _tapTime = 0.3f;

        // Assign the camera from the inspector. If not, then the main camera will be assigned at start
        public Camera cam;
        public bool enableReleaseAll = false;
        RaycastHit2D hit;
        Ray ray;
        Touch touch;
        private bool _tapBegan = false;
        private bool _tapEnd = false;
        /// <summary>
        /// A finger id of -1 means no finger holds that role.
        /// </summary>
        private int fingerIdTap = -1;
        private int fingerIdMove = -1;
        private int fingerIdStationary = -1;
        private Collider2D tapHit = null;

        List<GameObject> gos = new List<GameObject> ();

        void Awake ()
        {
            // enabled simulateMouseWithTouches so mouse is recognised as single fingered touch.
            Input.simulateMouseWithTouches = true;

            // enable multiTouchEnabled for getting multiple finger touches before.
            Input.multiTouchEnabled = true;

            // assign main camera is cam is empty
            if (cam == null)
                cam = (this.GetComponent<Camera> () != null) ? this.GetComponent<Camera> () : Camera.main;
        }


        System.Collections.IEnumerator tapInTime ()
        {
            yield return new WaitForSeconds (_tapTime);
            _tapBegan = false;
            _tapEnd = false;
            fingerIdTap = -1;
        }

        System.Collections.IEnumerator tapInTimeEditor ()
        {
            yield return new WaitForSeconds (_tapTime);
            tapHit = null;
        }

        // Update is called once per frame
        void Update ()
        {
            // Handles input for all kind of devices iPhone/iPad/Android/WP8 etc.
            if (Input.touchCount > 0) {
                for (int i = 0; i < Input.touchCount; i++) {
                    touch = Input.GetTouch (i);
                    ray = cam.ScreenPointToRay (touch.position);
                    hit = Physics2D.Raycast (ray.origin, ray.direction);
					
                    if (touch.phase == TouchPhase.Began) {
                        // Finger ids are reused, so a new press clears any hold or move claim left
                        // under the same id.
                        if (touch.fingerId == fingerIdMove) {
                            fingerIdMove = -1;
                        }
                        if (touch.fingerId == fingerIdStationary) {
                            fingerIdStationary = -1;
                        }
                        if (hit && hit.collider != null) {
                            // The position sent with each message is the ray's origin, cast to
                            // Vector2.
                            hit.transform.gameObject.SendMessage ("OnTouchDown", (Vector2)ray.GetPoint (0), SendMessageOptions.DontRequireReceiver);
                        }
                        fingerIdTap = touch.fingerId;

                        if (hit && hit.collider != null) {
                            tapHit = hit.collider;
                        }

                        _tapBegan = true;
                        // The coroutine cancels the tap after 0.3 seconds, so only a release
                        // within that window can count as a tap.
                        StartCoroutine (tapInTime ());
                    }

                    if (touch.phase == TouchPhase.Stationary) {
                        // The first finger to hold claims the role; other stationary fingers send
                        // nothing until it is released.
                        if (fingerIdStationary == -1) {
                            fingerIdStationary = touch.fingerId;
                        }
                        if (fingerIdStationary == touch.fingerId &&
                            hit && hit.collider != null) {
                            hit.transform.gameObject.SendMessage ("OnTouchHold", (Vector2)ray.GetPoint (0), SendMessageOptions.DontRequireReceiver);
                        }
                    }

                    // Moves are tracked the same way, by the first finger that moves.
                    if (touch.phase == TouchPhase.Moved) {
                        if (fingerIdMove == -1) {
                            fingerIdMove = touch.fingerId;
                        }
                        if (fingerIdMove == touch.fingerId &&
                            hit && hit.collider != null) {
                            hit.transform.gameObject.SendMessage ("OnTouchMove", (Vector2)ray.GetPoint (0), SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    
                    if (touch.phase == TouchPhase.Ended) {
                        if (touch.fingerId == fingerIdMove) {
                            fingerIdMove = -1;
                        }
                        if (touch.fingerId == fingerIdStationary) {
                            fingerIdStationary = -1;
                        }
                        // Example: pressing a button and lifting on it 0.2 seconds later sends
                        // OnTouchDown, OnTouchTap and OnTouchUp. Lifting after 0.5 seconds sends
                        // only OnTouchDown and OnTouchUp.
                        _tapEnd = touch.fingerId == fingerIdTap;

                        if (_tapBegan && _tapEnd &&
                            tapHit != null &&
                            hit && hit.collider != null &&
                            tapHit.GetInstanceID () == hit.collider.GetInstanceID ()) {
                            hit.transform.gameObject.SendMessage ("OnTouchTap", (Vector2)ray.GetPoint (0), SendMessageOptions.DontRequireReceiver);
                        }
                        if (hit && hit.collider != null) {
                            hit.transform.gameObject.SendMessage ("OnTouchUp", SendMessageOptions.DontRequireReceiver);
                        }

                        // Any release clears the tap state, even one from a finger other than the
                        // one that started the tap.
                        fingerIdTap = -1;

                        _tapBegan = false;
                        _tapEnd = false;
                        tapHit = null;
                        releaseAll ();
                    }
                }
            }
        }

        void releaseAll ()
        {
            if (this.enableReleaseAll) {
                BroadcastAll ("OnTouchUp");
            }
        }

        void BroadcastAll (string fun)
        {
            // gos keeps every object ever found, without duplicates; destroyed ones fail the go
            // check below.
            foreach (GameObject o in FindObjectsOfType(typeof(GameObject))) {
                if (!gos.Contains (o)) {
                    gos.Add (o);
                }                
            }
            foreach (GameObject go in gos) {
                // Only root objects broadcast, since BroadcastMessage already reaches all their
                // children, so each child gets the message once.
                if (go && go.transform.parent == null) {
                    go.BroadcastMessage (fun, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}

/*
 * Snaps an object to screen edges or centre lines and stretches it to fill the camera's view, in
 * play mode and in the editor. Calculate resolves the camera. setPosition then applies each
 * enabled anchor in turn, and setSize scales the object by comparing its measured bounds with the
 * orthographic view size. With keepAspectRatio, the axis that is not filled is scaled by the same
 * factor and the anchors are re-applied. Runs from Awake and Start, and again from OnEnable and
 * OnBecameVisible when recalculateOnEnable is set.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {

    [ExecuteInEditMode]
    public class SetPositionSize : MonoBehaviour {

        public Camera cam;     

        public bool left;
        public bool right;
        public bool top;
        public bool bottom;
        public bool center;
        public bool middle;
        public bool sizeFillScreen;
        public bool sizeFillHorizontal;
        public bool sizeFillVertical;
        public bool keepAspectRatio;
        public bool recalculateOnEnable;
        public bool use3D;
        public bool applyMaxScaleToXYZ;

		/// <summary>
		/// _scaleOriginal holds the scale from just before fillScreen resets it to 1, for use by
		/// applyAspectRatio.
		/// </summary>
		Vector3 _pos = Vector3.zero;
		Vector3 _scaleOriginal = Vector3.zero;

        SpriteRenderer sr = new SpriteRenderer();
        BoxCollider bx = new BoxCollider();
        BoxCollider2D bx2d = new BoxCollider2D();
        MeshRenderer mr = new MeshRenderer();
        Renderer rd = new Renderer();
        
        void Awake () {

			_scaleOriginal = transform.localScale;

            if (sr == null) {
                sr = GetComponent<SpriteRenderer>();
            }
            if (bx == null) {
                bx = GetComponent<BoxCollider>();
            }
            if (bx2d == null) {
                bx2d = GetComponent<BoxCollider2D>();
            }
            if (mr == null) {
                mr = GetComponent<MeshRenderer>();
            }
            if (rd == null) {
                rd = GetComponent<Renderer>();
            }

            Calculate();
        }

		void Start(){
			Calculate ();
		}

        void OnEnable() {
            if (recalculateOnEnable) {
                Calculate();
            }
        }

        /// <summary>
        /// Shares the recalculateOnEnable switch, so the layout is redone each time a renderer on
        /// this object becomes visible to a camera.
        /// </summary>
        void OnBecameVisible() {
            if (recalculateOnEnable) {
                Calculate();
            }
        }

        public void Calculate() {

            // Falls back to Camera.main; with neither camera available, nothing is moved or
            // scaled.
            if (cam == null) {
                cam = Camera.main;
            }

            if (cam == null) {
                Debug.LogWarning("Set position failed to get camera reference. Aborting...");
                return;
            }

            setPosition();
            setSize();
        }
        
        void setPosition() {
			// Anchors run in a fixed order and each reads the position the previous one wrote, so
			// left then right leaves x at the right edge, and center overrides both.
			_pos = new Vector3();
            if (left) {
                setLeft();
            }
            if (right) {
                setRight();
            }
            if (top) {
                setTop();
            }
            if (bottom) {
                setBottom();
            }
            if (center) {
                setCenter();
            }
            if (middle) {
                setMiddle();
            }

        }

        void setSize() {
			_scaleOriginal = transform.localScale;
            if (sizeFillScreen || sizeFillHorizontal || sizeFillVertical) {
                fillScreen();
            }
        }

        void setLeft() {
            // Only the x of the converted screen point is kept; y and z are restored from the
            // transform, so this moves the object horizontally only.
            _pos = cam.ScreenToWorldPoint(new Vector3(0, transform.position.y, transform.position.z));
            _pos.y = transform.position.y;
            _pos.z = transform.position.z;
            transform.position = _pos;
        }

        void setRight() {
            _pos = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, transform.position.y, transform.position.z));
            _pos.y = transform.position.y;
            _pos.z = transform.position.z;
            transform.position = _pos;
        }

        void setTop() {
            // Same as setLeft on the vertical axis: only y is taken from the top edge of the
            // screen.
            _pos = cam.ScreenToWorldPoint(new Vector3(transform.position.x, cam.pixelHeight, transform.position.z));
            _pos.x = transform.position.x;
            _pos.z = transform.position.z;
            transform.position = _pos;
        }

        void setBottom() {
            _pos = cam.ScreenToWorldPoint(new Vector3(transform.position.x, 0, transform.position.z));
            _pos.x = transform.position.x;
            _pos.z = transform.position.z;
            transform.position = _pos;
        }

        void setCenter() {
            _pos = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth / 2, transform.position.y, transform.position.z));
            _pos.y = transform.position.y;
            _pos.z = transform.position.z;
            transform.position = _pos;
        }

        void setMiddle() {
            _pos = cam.ScreenToWorldPoint(new Vector3(transform.position.x, cam.pixelHeight / 2, transform.position.z));
            _pos.x = transform.position.x;
            _pos.z = transform.position.z;
            transform.position = _pos;
        }

        void fillScreen() {

            float ObjSizeX = 0;
            float ObjSizeY = 0;


            // Scale is set to 1 before the bounds are read, so the measured size leaves out the
            // current scale. The first component found wins, in the order sprite, 3D box, 2D box,
            // mesh, any renderer.
            if (sr != null) {
                transform.localScale = new Vector3(1, 1, 1);
                ObjSizeX = sr.sprite.bounds.size.x;
                ObjSizeY = sr.sprite.bounds.size.y;
            } else if (bx != null) {
                transform.localScale = new Vector3(1, 1, 1);
                ObjSizeX = bx.bounds.size.x;
                ObjSizeY = bx.bounds.size.y;
            } else if (bx2d != null) {
                transform.localScale = new Vector3(1, 1, 1);
                ObjSizeX = bx2d.bounds.size.x;
                ObjSizeY = bx2d.bounds.size.y;
            } else if (mr != null) {
                transform.localScale = new Vector3(1, 1, 1);
                ObjSizeX = mr.bounds.size.x;
                ObjSizeY = mr.bounds.size.y;
            }
			else if (rd != null) {
				transform.localScale = new Vector3(1, 1, 1);
				ObjSizeX = rd.bounds.size.x;
				ObjSizeY = rd.bounds.size.y;
			}
			else {
                // With no sprite, collider or renderer, the scale stays as it was and nothing is
                // filled.
                return;
            }

            // Example: orthographicSize 5 on a 1920x1080 view gives camHeight 10 and camWidth 10 /
            // 1080 * 1920 ≈ 17.78, so a 2-unit-wide sprite gets an x scale of about 8.89.
            float camHeight = cam.orthographicSize * 2;
            float camWidth = camHeight / cam.pixelHeight * cam.pixelWidth;

            // In 3D mode the vertical fill is written to z, and y keeps the scale of 1 set above.
            if (use3D) {
                if (sizeFillScreen) {
                    transform.localScale = new Vector3(camWidth / ObjSizeX, transform.localScale.y, camHeight / ObjSizeY);
                }
                if (sizeFillHorizontal) {
                    //z keeps its scale for use3D
                    transform.localScale = new Vector3(camWidth / ObjSizeX, transform.localScale.y, transform.localScale.z);
                }
                if (sizeFillVertical) {
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, camHeight / ObjSizeY);
                }
            } else {
                if (sizeFillScreen) {
                    transform.localScale = new Vector3(camWidth / ObjSizeX, camHeight / ObjSizeY, transform.localScale.z);
                }
                if (sizeFillHorizontal) {
                    transform.localScale = new Vector3(camWidth / ObjSizeX, transform.localScale.y, transform.localScale.z);
                }
                if (sizeFillVertical) {
                    transform.localScale = new Vector3(transform.localScale.x, camHeight / ObjSizeY, transform.localScale.z);
                }
            }

            if (applyMaxScaleToXYZ) {
                Vector3 vec = transform.localScale;
                // Every axis takes the largest one, e.g. (8.89, 10, 1) becomes (10, 10, 10);
                // negative values never win because max starts at 0.
                float max = 0;
                if (vec.x > max) {
                    max = vec.x;
                }
                if (vec.y > max) {
                    max = vec.y;
                }
                if (vec.z > max) {
                    max = vec.z;
                }
                transform.localScale = new Vector3(max,max,max);
            }

			if (keepAspectRatio) {
				if (sizeFillScreen || sizeFillHorizontal || sizeFillVertical) {

					// The anchors are re-applied after the aspect ratio step changes the scale.
					applyAspectRatio(_scaleOriginal, transform.localScale);
					setPosition();
				}
			}


        }

		void applyAspectRatio(Vector3 originalSize, Vector3 newSize){

			float originalX = originalSize.x;
			float originalY = originalSize.y;

			float newX = newSize.x;
			float newY = newSize.y;

			Vector3 finalScale = transform.localScale;

			// Horizontal fill wins when both are set; with only sizeFillScreen, neither branch
			// runs and the filled scale is left unchanged.
			if (sizeFillHorizontal) {
				// Scales y by the same factor x grew: an original (2, 1) with newX 8 gives y = 1 /
				// (2 / 8) = 4.
				finalScale.y = originalY / (originalX / newX);
			}
			else if (sizeFillVertical) {
				finalScale.x = originalX / (originalY / newY);
			}


            transform.localScale = finalScale;
		}

    }
}

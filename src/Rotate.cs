/*
 * Spins the object every frame about one local axis at rotateSpeed degrees per second: Y if set,
 * else Z, else X; a speed of 0.5 makes a full turn in 720 seconds.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {

	public bool rotateY;
	public bool rotateZ;
	public float rotateSpeed = 0.5f;

	void Start () {

	}

	void Update () {
		rotate ();
	}

	private void rotate(){

		if (rotateY) {
			transform.Rotate(Vector3.up * rotateSpeed * Time.deltaTime);
		}else if(rotateZ){
			transform.Rotate(0,0,rotateSpeed * Time.deltaTime);
		}else{
			transform.Rotate(Vector3.right * rotateSpeed * Time.deltaTime);
		}
	}

}

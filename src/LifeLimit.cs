/*
 * Deactivates its GameObject a set time after each enable. By default it counts unscaled real
 * time, so a timeScale of 0 does not delay it.
 */
using UnityEngine;
using System.Collections;

public class LifeLimit : MonoBehaviour {

    public float lifeLimitInSeconds = 1;

	public bool useRealTimeSeconds = true;

	void OnEnable () {
        StartCoroutine(LifeLimitCo());
	}

    IEnumerator LifeLimitCo ()
    {
		if (useRealTimeSeconds) {
			yield return new WaitForSecondsRealtime (lifeLimitInSeconds);
		} else {
			yield return new WaitForSeconds (lifeLimitInSeconds);
		}

        if (gameObject.activeSelf) gameObject.SetActive(false);
    }

}

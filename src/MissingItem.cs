/*
 * Tracks whether one collectible has been found, saving the flag in PlayerPrefs under uniqueKey;
 * Awake reloads it, and SetFound counts every pickup but saves and counts as new only the first.
 */
using UnityEngine;

public class MissingItem : MonoBehaviour {

	public bool found;
	[SerializeField]
	public string uniqueKey = string.Empty;
	public FloorTileSpawnItem spawnerItem;
	public GameObject extraVisuals;

	void Awake () {
		GetFoundStatus ();
	}

	public void SetFound () {
		PlayerStats.MissingItemsCollectedTotal++;
		if(!found) {
			PlayerStats.MissingItemsCollectedNew++;
			found = true;
			PlayerPrefs.SetInt(uniqueKey, 1);
			PlayerPrefs.Save();
		}
	}

	public bool GetFoundStatus () {
		found = (PlayerPrefs.GetInt(uniqueKey, 0) == 1) ? true : false;
		if(extraVisuals) {
			extraVisuals.SetActive(true);
		}
		return found;
	}
}

/*
 * Marks a tile with a marker placed there; TileAdjusterManager sets pathLeft and pathRight through
 * UpdateByTile. The map-index overload moves it only when FloorTileManager has an add-on tile at
 * that index, otherwise it stays put.
 */
using UnityEngine;

public class TilePoint : MonoBehaviour {

	private FloorTileManager _tileManager;
	public FloorTile floortile = new FloorTile();

	void OnEnable () {
		if(_tileManager == null) {
			_tileManager = FloorTileManager.instance;
		}
	}

	private void UpdatePosition () {
		if(floortile != null) {
			transform.position = floortile.transform.position;
		}
	}

	public void UpdateByTile (FloorTile tile) {
		floortile = tile;
		UpdatePosition ();
	}
	public void UpdateByTile (int x, int y) {
		if(_tileManager.GetAddOnTileByMapIndex(x, y) != null) {
			floortile = _tileManager.GetAddOnTileByMapIndex(x, y);
			UpdatePosition ();
		}
	}
}

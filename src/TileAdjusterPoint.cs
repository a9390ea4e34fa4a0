/*
 * Marks one row of a safe-path edge for TileAdjusterManager by sitting on a floor tile. UpdateTile
 * moves it to an add-on tile by map index, or failing that to the column of the point below.
 */
using UnityEngine;

public class TileAdjusterPoint : MonoBehaviour {
	private FloorTileManager 		_tileManager;
	public FloorTile 				floortile;
	public TileAdjusterPoint 		pointBelow;

	void OnEnable () {
		if(_tileManager == null) {
			_tileManager = FloorTileManager.instance;
		}
	}

	/// <summary>
	/// Clears references so a pooled point starts unlinked when reused.
	/// </summary>
	void OnDisable() {
		floortile = null;
		pointBelow = null;
	}

	public void UpdatePosition () {
		if(floortile != null) {
			transform.position = floortile.transform.position;
		}
	}
	public void UpdateTile (int x, int y) {
		if(_tileManager.GetAddOnTileByMapIndex(x, y) != null) {
			floortile = _tileManager.GetAddOnTileByMapIndex(x, y);
			UpdatePosition ();
		}
		else if (pointBelow != null){
			floortile = _tileManager.GetAddOnTileByMapIndex(pointBelow.floortile.mapX, floortile.mapY);
			UpdatePosition ();
		}
	}
}

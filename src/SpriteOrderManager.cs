using System.Collections;

using UnityEngine;


/// <summary>
/// This keeps track of the sprite animation layers - shaving off a millisecond here and there ;)
/// </summary>
public class SpriteOrderManager : MonoBehaviour {
    public static SpriteOrderManager instance;

    public FloorTileManager tileManager;
    public Camera cam;

    #region Setup

    private Vector3 _zPos;
    private Vector3 _zPosPlayer;
    private Vector3 _zPosSpawned;
    private Vector3 _zPosItem;

    #endregion


    void Awake() {
        instance = this;
    }

    #region Constant update

    /// <summary>
    /// This Method is created to start the sprite manager
    /// so that all sprites are in the correct order before the player can touch to start. 
    /// </summary>
    public Coroutine UpdateOrderZ() {
        return StartCoroutine(UpdateCo());
    }

    /// <summary>
    /// This Method is to wait a frame and then get the tiles in the NEW pooling manager
    /// to set the correct order of tiles.
    /// </summary>
    IEnumerator UpdateCo() {
        yield return new WaitForEndOfFrame();

        foreach(FloorTile tile in tileManager.tilesAddOnNew) {
            SetOrderZ(tile, 50);
        }
    }


    public void UpdatePlayerOrderZ(Player player = null) {
        if(player == null && player != Global.ActivePlayer) {
            player = Global.ActivePlayer;
        }

        if(player.currentTile != null) {
            _zPosPlayer = player.transform.position;
            _zPosPlayer.z = (float)player.currentTile.mapWorldY / 100 - 0.000007f;
            player.transform.position = _zPosPlayer;
        }
    }

    public void UpdateItemOrderZ(FloorTileItem item) {
        if(item.currentTile != null) {
            _zPosItem = item.transform.position;
            _zPosItem.z = (float)item.currentTile.mapWorldY / 100 - 0.000007f;
            item.transform.position = _zPosItem;
        }
    }

    #endregion


    #region Regular check ons

    public void SetOrderZ(FloorTile tile, float adjuster = 0) {
        _zPos = tile.transform.position;
        _zPos.z = (float)tile.mapWorldY / 100 + adjuster;
        tile.transform.position = _zPos;
    }

    public void SetSpawnedOrderZ(FloorTile tile, Transform spawnedItem, int adjuster = 0) {
        _zPosSpawned = tile.transform.position;
        _zPosSpawned.z = (float)tile.mapWorldY / 100 + adjuster;
        spawnedItem.position = _zPosSpawned;
    }

    #endregion
}

/*
 * Runs a first-time tutorial for the player. On start it hides the hint objects and, unless opened
 * from the help screen, records up to nine safe tiles, starting at the rightmost safe tile on
 * world row 9 and walking upward. EnableFirstTime starts ActiveMoveCo, which shows the left hint
 * and then the right hint, each held until outside code clears its busy flag. After the hints it
 * does one of three things: it spawns powerups on the top recorded tiles, it clears those tiles
 * and freezes the player, or, from help, it finishes at once through FirstTimeDone. Progress is
 * shared through static PlayerStats and Global.ActivePlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;
using Random = UnityEngine.Random;


public class FTGameplay : MonoBehaviour {

    /// <summary>
    /// Only the first Awake sets this; a later instance leaves the existing reference in place.
    /// </summary>
    public static FTGameplay instance;

    public bool FirstTimeActive;
    public bool StillBusy;

    /// <summary>
    /// PlaceFirstTimePickups fills this list; SpawnCoinsCo and EnableCountDown read it.
    /// </summary>
    List<FloorTile> _tilesForPickups = new List<FloorTile>();

    [Header("--------------")]
    public GameObject moveRight;
    public GameObject moveLeft;

    [Header("--------------")]
    public bool busyShouldMoveLeft;
    public bool busyShouldMoveRight;

    public List<GameObject> toHideAndShow = new List<GameObject>();


    #region Enable/Disable off-on

    /// <summary>
    /// Neither pitch field is ever reset, so the pitch keeps rising across the loop. Three spawns
    /// play at 1.5, then 1.5+0.2=1.7, then 1.7+0.3=2.0.
    /// </summary>
    float effectPitch = 1.5f;
    int _counterForPitch = 1;
    public GameObject afterEffect;
    public bool FromHelpScreen;


    /// <summary>
    /// Hides both move hints, the after-effect and every toHideAndShow object; Awake, Start and
    /// EnableFirstTime each call it.
    /// </summary>
    void prep() {
        moveRight.SetActive(false);
        moveLeft.SetActive(false);
        afterEffect.SetActive(false);

        foreach(var v in toHideAndShow) {
            v.SetActive(false);
        }

    }

    #endregion


    #region Start

    void Awake() {
        if(instance == null) {
            instance = this;
        }
        prep();
    }

    FloorTileManager _tileManager;
    Player _player;
    FloorTile _tmpTile;

    /// <summary>
    /// Pickup tiles are chosen before the waits; the ambient light changes only after two frame
    /// ends, a physics step and two seconds.
    /// </summary>
    IEnumerator Start() {
        //pre-pass
        prep();

        //place the Spawned pickups
        if(!FromHelpScreen) {
            // Needs FloorTileManager.instance and its safeTiles to be filled by this point.
            PlaceFirstTimePickups();
        }

        //give the game some seconds to load - the timers etc
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();
        yield return new WaitForSeconds(2);

        RenderSettings.ambientLight = Color.white * 0.1691176f;
    }

    #endregion


    #region First Time - external start

    public void EnableFirstTime(bool fromhelp = false) {
        FromHelpScreen = fromhelp;
        FirstTimeActive = true;
        Global.ActivePlayer.enableFirstTimeUserJourney = true;
        //pre-pass
        prep();

        foreach(var v in toHideAndShow) {
            v.SetActive(false);
        }
        if(FromHelpScreen) {
            despawnNearby();
        }

        ActiveMove();
    }

    /// <summary>
    /// The guard makes repeated calls harmless; only an active journey is wrapped up, shown objects
    /// restored and movement re-enabled.
    /// </summary>
    public void FirstTimeDone() {
        if(FirstTimeActive) {
            PlayerStats.CompletedFirstTimeJourney = true;
            Global.ActivePlayer.enableFirstTimeUserJourney = false;

            //wrap-up
            FirstTimeActive = false;
            foreach(var v in toHideAndShow) {
                v.SetActive(true);
            }

            afterEffect.SetActive(false);
            Global.ActivePlayer.disableMove = false;
        }
    }

    #endregion

    #region

    public void ActiveMove() {
        StartCoroutine(ActiveMoveCo());
    }

    IEnumerator ActiveMoveCo() {
        StillBusy = true;
        //if first time show hints
        if(!PlayerStats.CompletedFirstTimeJourney || FromHelpScreen) {
            yield return doMoveLeft();
            yield return doMoveRight();

        }
        StillBusy = false;

        //drop pickups
        if(!FromHelpScreen) {
            if(!PlayerStats.CompletedFirstTimeJourney) {
                SpawnCoins();
            } else {
                // A returning player gets no coins; the recorded tiles are cleared and movement is
                // frozen instead.
                EnableCountDown();
            }
        } else {
            FirstTimeDone();
        }
    }

    public void EnableCountDown() {
        if(!FromHelpScreen) {
            foreach(FloorTile v in _tilesForPickups) {
                v.DespawnObstacle(false, false, true);
            }
        }
        // Movement stays disabled until FirstTimeDone sets disableMove back to false.
        Global.ActivePlayer.disableMove = true;
        afterEffect.SetActive(true);
    }


    IEnumerator doMoveLeft() {
        busyShouldMoveLeft = true;
        moveLeft.SetActive(true);
        while(busyShouldMoveLeft) {
            yield return new WaitForSeconds(0.1f);
        }
        moveLeft.SetActive(false);
    }

    IEnumerator doMoveRight() {
        busyShouldMoveRight = true;
        moveRight.SetActive(true);
        while(busyShouldMoveRight) {
            yield return new WaitForSeconds(0.1f);
        }
        moveRight.SetActive(false);
    }

    public void showMoveLeft() {
        StartCoroutine(doMoveLeft());
    }

    public void showMoveRight() {
        StartCoroutine(doMoveRight());
    }



    public void PlaceFirstTimePickups() {
        _tilesForPickups.Clear();

        _player = Global.ActivePlayer;
        _tileManager = FloorTileManager.instance;

        // Picks the safe tile on world row 9 with the highest mapX; if there is none, the pickup
        // list stays empty.
        _tmpTile = _tileManager.safeTiles.Where(x => x.mapWorldY == 9).OrderByDescending(x => x.mapX).FirstOrDefault();

        if(_tmpTile != null) {
            _tilesForPickups.Add(_tmpTile);
        }

        // Up to eight more tiles are added above, giving at most nine. After the first null
        // lookup, the remaining iterations add nothing.
        for(int i = 0; i < 8; i++) {
            if(_tmpTile != null) {
                _tmpTile = _tileManager.getTileAboveWorld(_tileManager.safeTiles, _tmpTile);
            }

            if(_tmpTile != null) {
                _tilesForPickups.Add(_tmpTile);
            }
        }

        _tmpTile = null;
    }

    #endregion


    #region Spawn pickups

    public void SpawnCoins() {
        StartCoroutine(SpawnCoinsCo());
    }

    IEnumerator SpawnCoinsCo() {

        // Only the three recorded tiles with the highest mapWorldY get powerups, spawned 0.25 s
        // apart.
        foreach(FloorTile v in _tilesForPickups.OrderByDescending(x => x.mapWorldY).Take(3)) {
            SoundWrp.instance.PlayPowerupActivate(effectPitch);

            v.SetSpawnAllowed(true, true, Global.ObstacleType.Powerup);
            v.EnableGlowEffect();
            _counterForPitch++;
            effectPitch += 0.1f * _counterForPitch;
            yield return new WaitForSeconds(0.25f);
        }
    }

    #endregion

    private void despawnNearby() {
        // The radius 7 is compared against squared distance and includes the player's own tile;
        // only safe tiles that hold a spawned item are cleared.
        foreach(var v in _tileManager.GetSurroundingTiles(_tileManager.tiles, Global.ActivePlayer.currentTile, 7, true)) {
            if(v.tileSpawner.currentSpawnedItemFromPool != null && v.type == Global.FloorTileType.Safe) {
                v.DespawnObstacle(false, false, true);
            }
        }
    }
}

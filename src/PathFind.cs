/*
 * Builds a safe route through the tiles of a newly added section and uses it to place spawns and
 * guide the player. SetPath takes the section's safe tiles, picks a start tile midway across row 0
 * and starts findPathCo. That coroutine adds the bottom rows (and the top rows on Stage5) to
 * pathFull, then shifts each point of the adjuster's opposite-side safe path sideways by one fixed
 * offset into the path lists, ordered by world row with the highest as endTile. The spawn methods
 * and ShowSafePath read these lists, so they belong after the coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;

public class PathFind : MonoBehaviour {

    public static PathFind instance;
    public List<FloorTile> safeTilesToUse = new List<FloorTile>();

    public TileAdjusterManager tileAdjusterManager;
    public TileObstaclePlacements obstaclePlacements;
    public Powerup powerup;

    FloorTileManager _tileManager;

    public FloorTile startTile;
    public FloorTile secondTile;
    public FloorTile endTile;

    FloorTile _assignedTile;

    public List<FloorTile> pathFull = new List<FloorTile>();
    public List<FloorTile> pathSmooth = new List<FloorTile>();
    public List<FloorTile> pathSmoothAddOn = new List<FloorTile>();

    List<TileAdjusterPoint> pathPointToUse = new List<TileAdjusterPoint>();

    public FloorTileItem pathIndicator;
    
    int _startTileIndex;
    int _minSafeX;
    int _maxSafeX;
    int _safeAreaTotalTiles;
    int _safeAreaHalfSize;
    int _diff;
    int _diffExra;
    int _diffPrevious;
    int _count;
    int _maxYInSafe;
    int _tileYForMissing;
    
    bool _isGoingRight = false;
    FloorTile _endtileForSpawning;
    
    public List<FloorTileSpawnItem> coinsSpawned = new List<FloorTileSpawnItem>();
    int _powerupCounter;
    int _powerupCounterMax;
    
    int _smashableCounter;
    FloorTile _SmashEndTile;
    List<FloorTile> _pathForVisualIndication = new List<FloorTile>();
    
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (_tileManager == null)
        {
            _tileManager = FloorTileManager.instance;
        }

        pathIndicator.gameObject.SetActive(false);
    }

    public Coroutine SetPath()
    {
        _assignedTile = null;
        // pathSmoothAddOn is reset each call but pathSmooth is not, so pathSmooth keeps tiles from
        // earlier sections.
        pathFull.Clear();
        safeTilesToUse.Clear();
        pathSmoothAddOn.Clear();
        safeTilesToUse.AddRange(_tileManager.safeTilesAddOnNew);

        // Only row 0 sets the range, and Min throws if no safe tile sits on row 0. Example:
        // columns 2 to 8 give total 6, half 3, start column 5.
        _minSafeX = safeTilesToUse.Where(x => x.mapY == 0).Min(x => x.mapX);
        _maxSafeX = safeTilesToUse.Where(x => x.mapY == 0).Max(x => x.mapX);
        _safeAreaTotalTiles = _maxSafeX - _minSafeX;
        _safeAreaHalfSize = _safeAreaTotalTiles / 2;

        _startTileIndex = _minSafeX + _safeAreaHalfSize;

        startTile = null;
        secondTile = null;
        startTile = _tileManager.GetTileByMapIndex(safeTilesToUse, _startTileIndex, 0);
        secondTile = _tileManager.GetTileByMapIndex(safeTilesToUse, _startTileIndex, 1);

        return StartCoroutine(findPathCo());
    }

    IEnumerator findPathCo()
    {
        if (startTile != null)
        {
            yield return new WaitForFixedUpdate();

            _maxYInSafe = safeTilesToUse.Max(x => x.mapY);

            foreach (FloorTile t in safeTilesToUse.Where(x => x.mapY == 0 || x.mapY == 1))
            {
                pathFull.Add(t);
            }

            if (Global.difficulty == Global.LevelDifficulty.Stage5)
            {
                foreach (FloorTile t in safeTilesToUse.Where(x => x.mapY == _maxYInSafe || x.mapY == _maxYInSafe - 1))
                {
                    pathFull.Add(t);
                }
            }

            _diff = 0;
            _diffExra = 0;
            _count = 0;
            pathPointToUse.Clear();

            _isGoingRight = tileAdjusterManager.pathType == Global.SafePathType.Right;

            // Going right uses the left safe path shifted right by _diff; going left uses the
            // right path shifted left.
            if (_isGoingRight)
            {
                pathPointToUse.AddRange(tileAdjusterManager.safepathLeft);
            }
            else
            {
                pathPointToUse.AddRange(tileAdjusterManager.safepathRight);
            }

            foreach (TileAdjusterPoint t in pathPointToUse)
            {
                _assignedTile = null;

                // The offset comes from the first point only and is kept for the rest; a zero or
                // negative gap becomes 1. Example: going right, start x 5 and first point x 2 give
                // offset 3, so every point moves three columns right.
                if (_diff == 0)
                {
                    if (_isGoingRight)
                    {
                        _diff = startTile.mapX - t.floortile.mapX;
                    }
                    else
                    {
                        _diff = t.floortile.mapX - startTile.mapX;
                    }
                }

                if (_diff <= 0)
                {
                    _diff = 1;
                }

                if (_isGoingRight)
                {
                    _assignedTile = _tileManager.GetTileByMapIndex(safeTilesToUse, t.floortile.mapX + _diff, t.floortile.mapY);
                }
                else
                {
                    _assignedTile = _tileManager.GetTileByMapIndex(safeTilesToUse, t.floortile.mapX - _diff, t.floortile.mapY);
                }

                // pathFull already holds the first rows, so tiles are added only once there, while
                // both smooth lists take every assigned tile.
                if (!pathFull.Contains(_assignedTile))
                {
                    pathFull.Add(_assignedTile);
                }

                pathSmooth.Add(_assignedTile);
                pathSmoothAddOn.Add(_assignedTile);

                _count++;
            }

            if (pathSmooth.Count > 0)
            {
                SortSmoothPath();

                _diffPrevious = _diff;

                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();
            }
        }
    }

    public void SortSmoothPath()
    {
        pathSmooth = pathSmooth.OrderBy(x => x.mapWorldY).ToList();
        pathSmoothAddOn = pathSmoothAddOn.OrderBy(x => x.mapWorldY).ToList();

        endTile = null;
        // The tile with the highest world row, or null when the list is empty.
        endTile = pathSmooth.LastOrDefault();
    }

    /// <summary>
    /// Marks every tile in pathFull as safe.
    /// </summary>
    public void ClearSafePath()
    {
        foreach (FloorTile p in pathFull)
        {
            p.SetIsSafe(true);
        }
    }

    public void ClearEndTile()
    {
        if (endTile != null)
        {
            endTile.DespawnObstacle(false, true);
            endTile.tileSpawner.ResetSpawning();
            endTile.SetIsSafe(true);
        }
    }

    /// <summary>
    /// Gives up while a villain or a power-up is active. When the end tile is at world row 1 or
    /// lower nothing is placed, yet true is still returned.
    /// </summary>
    public bool SetPowerupSpawn()
    {
        if (VillainManager.instance.villainIsActive)
        {
            return false;
        }

        if (powerup.isPowerupActive)
        {
            return false;
        }

        _tileYForMissing = 0;
        _tileYForMissing = endTile.mapWorldY - 1;

        if (_tileYForMissing > 0)
        {
            try
            {
                _powerupCounter = 0;
                // Stage2 or lower uses 5; later stages draw 2 to 5 from the integer Range.
                // Counters 0 through the maximum pass, so 6 tiles or 3 to 6 tiles get a power-up.
                _powerupCounterMax = (Global.difficulty <= Global.LevelDifficulty.Stage2) ? 5 : UnityEngine.Random.Range(2, 6);

                foreach (FloorTile t in pathSmoothAddOn)
                {
                    if (_powerupCounter <= _powerupCounterMax)
                    {
                        // Each returned item is recorded so DespawnAllPowerups can remove it
                        // later.
                        coinsSpawned.Add(t.SetSpawnAllowed(true, true, Global.ObstacleType.Powerup));
                    }

                    _powerupCounter++;
                }
            }
            catch
            {
                return false;
            }
        }

        return true;
    }

    public bool SetMissingItemSpawn()
    {
        if (powerup.isPowerupActive)
        {
            return false;
        }

        _tileYForMissing = 0;
        _tileYForMissing = endTile.mapWorldY - 2;
    
        if (_tileYForMissing > 0)
        {
            try
            {
                // Looks two rows below the end tile in pathSmooth, which may also hold earlier
                // sections' tiles. If no tile sits on that row, SetIsSafe throws on null and the
                // catch returns false.
                _endtileForSpawning = pathSmooth.Where(x => x.mapWorldY == _tileYForMissing).FirstOrDefault();
                _endtileForSpawning.SetIsSafe(true);
                return _endtileForSpawning.SetSpawnAllowed(true, true, Global.ObstacleType.MissingItem) != null;
            }
            catch
            {
                return false;
            }
        }

        return true;
    }

    public void ShowSafePath()
    {
        StopShowSafePath();
        // Started by name so the string-based StopCoroutine can end it; stopping first keeps only
        // one sweep running.
        StartCoroutine("ShowSafePathCo");
    }

    public void StopShowSafePath()
    {
        StopCoroutine("ShowSafePathCo");
        pathIndicator.gameObject.SetActive(false);
    }

    public void DespawnAllPowerups()
    {
        // Each item is removed through its tile when attached, otherwise just deactivated; a
        // failure on one item is swallowed so the rest still run, and the list is emptied
        // afterwards.
        foreach (FloorTileSpawnItem item in coinsSpawned)
        {
            try
            {
                if (item != null)
                {
                    if (item.attachedTile != null)
                    {
                        item.attachedTile.DespawnObstacle(false, true, true);
                    }
                    else
                    {
                        item.gameObject.SetActive(false);
                    }
                }
            }
            catch
            {
                
            }
        }

        coinsSpawned.Clear();
    }

    IEnumerator ShowSafePathCo()
    {
        // No sweep during the first-time journey, teamwork or after the player dies, and the
        // coroutine then ends without restarting.
        if (Global.ActivePlayer.enableFirstTimeUserJourney ||
            TeamworkPower.instance.isTeamworkActive || !Global.ActivePlayer.alive)
        {
        }
        else
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            if (pathSmooth.Count > 0)
            {
                _pathForVisualIndication.Clear();
                // Only tiles above the player's current row, lowest first; each active one glows
                // in turn, 0.15 seconds apart.
                _pathForVisualIndication.AddRange(pathSmooth.OrderBy(x => x.mapWorldY)
                    .Where(x => x.mapWorldY > Global.ActivePlayer.currentTile.mapWorldY));
                
                foreach (FloorTile t in _pathForVisualIndication)
                {
                    if (t.gameObject.activeSelf)
                    {
                        t.EnableTileGlowEffect();
                      
                        yield return new WaitForSeconds(0.15f);
                    }
                }
                
                pathIndicator.gameObject.SetActive(false);
            }
            
            // Restarts the sweep, so it loops until StopShowSafePath runs or a skip condition
            // holds.
            ShowSafePath();
        }
    }

    /// <summary>
    /// Skips the first two tiles of the newest path, then gives each free tile other than endTile
    /// an 80 percent chance. The counter rises only on success, so after four smashables (counter 2
    /// to 5) no branch matches and the rest are skipped.
    /// </summary>
    public void SpawnSmashable()
    {
        _SmashEndTile = endTile;
        _smashableCounter = 0;
        foreach (FloorTile t in pathSmoothAddOn)
        {
            if (_smashableCounter <= 5 && _smashableCounter > 1)
            {
                if (t != _SmashEndTile && t.tileSpawner.currentSpawnedItemFromPool == null)
                {
                    if (Random.Range(0, 100) < 80)
                    {
                        if (t.SetSpawnAllowed(true, true, Global.ObstacleType.Smashable))
                        {
                            _smashableCounter++;
                        }
                    }
                }
            }
            else if (_smashableCounter <= 1)
            {
                _smashableCounter++;
            }
        }
    }
}

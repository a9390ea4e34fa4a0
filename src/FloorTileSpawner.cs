/*
 * Spawns pooled obstacle, boundary, powerup and pickup items onto the floor tile this component
 * belongs to, then clears them again. Spawn picks a candidate list from the tile's type and
 * obstacle type, filtered by the current theme and difficulty. spawnAndPlaceElement then runs a
 * chain of checks: a chance roll, a radius exclusion, a footprint of neighbouring tiles, column
 * height clearance and required safe tiles below. Only when every check passes does SpawnChosen
 * take an instance from the SpawnPool and mark each claimed tile with isUsedBySpawn and
 * isUsedBySpawnRef. ResetSpawning undoes that marking. Awake must have resolved the manager
 * singletons and the pool before Spawn is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PathologicalGames;

public class FloorTileSpawner : MonoBehaviour
{
    /// <summary>
    /// Singleton references resolved in Awake; every tile query and path-side decision goes through
    /// them.
    /// </summary>
    TileAdjusterManager _tileAdjuster;
    FloorTileManager _tileManager;
    public SpriteOrderManager spriteOrderManager;
    /// <summary>
    /// The tile this spawner places items on; its type, obstacleType and side decide which
    /// candidate list is used.
    /// </summary>
    public FloorTile tile;
    public SpawnPool pool;
    MissingItemManager _missingItemManager;

    [Header("----------------")]
    public Transform currentSpawnedRef;
    /// <summary>
    /// The candidate chosen from the lists, which is the prefab passed to the pool and not the live
    /// instance; it is also what the radius check of neighbouring spawners compares against
    /// notAllowedInRadius.
    /// </summary>
    public FloorTileSpawnItem currentSpawnedItem;
    /// <summary>
    /// The FloorTileSpawnItem component on the live instance, returned by Spawn; null when nothing
    /// is spawned here.
    /// </summary>
    public FloorTileSpawnItem currentSpawnedItemFromPool;

    [Header("----------------")]
    public FloorTileSpawnItem GateLeftUp;
    public FloorTileSpawnItem GateRightUp;
    public FloorTileSpawnItem GateLeftDown;
    public FloorTileSpawnItem GateRightDown;

    public FloorTileSpawnItem Wall;

    [Header("----------------")]
    public List<FloorTileSpawnItem> powerups = new List<FloorTileSpawnItem> ();

    [Header("----------------")]
    public List<FloorTileSpawnItem> barriersOnLeft = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> barriersOnRight = new List<FloorTileSpawnItem>();

    [Header("----------------")]
    public List<FloorTileSpawnItem> teamworkIconLeft = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> teamworkIconRight = new List<FloorTileSpawnItem>();

    [Header("----------------")]
    public List<FloorTileSpawnItem> stageBoundry = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> boundryOnLeft = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> boundryOnRight = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> boundryOnLeftObstacle = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> boundryOnRightObstacle = new List<FloorTileSpawnItem>();

    [Header("----------------")]
    public List<FloorTileSpawnItem> safePath = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> obstacle = new List<FloorTileSpawnItem>();

    [Header("----------------")]
    public List<FloorTileSpawnItem> dynamicObstacle = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> dynamicObstacleLeft = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> dynamicObstacleRight = new List<FloorTileSpawnItem>();

    [Header("----------------")]
    public List<FloorTileSpawnItem> smallBoundryOnLeft = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> smallBoundryOnRight = new List<FloorTileSpawnItem>();

    [Header("----------------")]
    public List<FloorTileSpawnItem> notAllowedInRadius = new List<FloorTileSpawnItem>();

    [Header("----------------")]
    public List<FloorTileSpawnItem> smashableOnLeft = new List<FloorTileSpawnItem>();
    public List<FloorTileSpawnItem> smashableOnRight = new List<FloorTileSpawnItem>();

    [Header("----------------")]
    public List<FloorTile> SurroundingTiles = new List<FloorTile>();
    /// <summary>
    /// Extra claimed tiles; it is cleared at each footprint check and only setDynamicTiles appends
    /// to it.
    /// </summary>
    public List<FloorTile> TilesUsed = new List<FloorTile>();
    public List<FloorTile> TilesSafeForHeightCheck = new List<FloorTile>();
    public List<FloorTile> TileCountForHeightCheck = new List<FloorTile>();

    Vector3 _zPosSpawned = new Vector3 ();

    List<FloorTile> upCheck = new List<FloorTile>();
    List<FloorTile> downCheck = new List<FloorTile>();
    List<FloorTile> leftCheck = new List<FloorTile>();
    List<FloorTile> rightCheck = new List<FloorTile>();
    /// <summary>
    /// Safe tiles below the item that share its instance; ResetSpawning resets their spawners
    /// before its own.
    /// </summary>
    public List<FloorTile> safeTileCheckForLose = new List<FloorTile>();
    bool _checkTileHeight;
    FloorTileSpawnItem _tryingToSpawn;
    List<FloorTileSpawnItem> _listChosenForSpawning = new List<FloorTileSpawnItem>();

    FloorTile _tempTile;
    /// <summary>
    /// Safe tiles collected by setSafeTiles and setDynamicTiles; cleared at the start of each
    /// placement attempt and handed to the tile as its lose tiles.
    /// </summary>
    List<FloorTile> _tempTileListDynamic = new List<FloorTile> ();

    // Use this for initialization
    void Awake ()
    {
        if (_tileManager == null)
            _tileManager = FloorTileManager.instance;

        if (_tileAdjuster == null)
            _tileAdjuster = TileAdjusterManager.instance;

        if (_missingItemManager == null)
            _missingItemManager = MissingItemManager.instance;

        // GameObject.Find returns null when no active object named "pool_level" exists, in which
        // case GetComponent throws here.
        if (pool == null)
            pool = GameObject.Find("pool_level").GetComponent<SpawnPool> ();
    }

    void OnDisable()
    {
    }

    public FloorTileSpawnItem Spawn()
    {
        // Transition themes spawn nothing at all.
        if (Global.theme == Global.Theme.CityToPark || Global.theme == Global.Theme.ParkToCity)
        {
            return null;
        }

        // A new placement is attempted only when no neighbour has claimed this tile and nothing is
        // spawned here yet; otherwise the method returns whatever currentSpawnedItemFromPool
        // already holds, which may be an instance shared through SpawnChosen.
        if (!tile.isUsedBySpawn && currentSpawnedRef == null)
        {
            // The tile is still referenced by an instance even though its used flag is clear, so
            // nothing is placed.
            if (tile.isUsedBySpawnRef != null)
            {
                return null;
            }

            _tryingToSpawn = null;

            switch (tile.type)
            {
                // Stage boundary tiles get no item.
                case Global.FloorTileType.StageBoundry:
                    break;
                case Global.FloorTileType.Boundry:
                    switch (tile.obstacleType)
                    {
                        case Global.ObstacleType.Static:
                            if (tile.isOnLeftSide)
                            {
                                GetAndSetSpawning(boundryOnLeft);
                            }
                            else
                            {
                                GetAndSetSpawning(boundryOnRight);
                            }
                            break;

                        case Global.ObstacleType.DynamicBoundry:
                            if (tile.isOnLeftSide)
                            {
                                GetAndSetSpawning(dynamicObstacleLeft);
                            }
                            else
                            {
                                GetAndSetSpawning(dynamicObstacleRight);
                            }
                            break;

                        case Global.ObstacleType.StaticBoundrySmall:
                            if (tile.isOnLeftSide)
                            {
                                GetAndSetSpawning(boundryOnLeftObstacle);
                            }
                            else
                            {
                                GetAndSetSpawning(boundryOnRightObstacle);
                            }

                            break;

                    }
                    break;

                case Global.FloorTileType.Safe:

                    switch (tile.obstacleType)
                    {
                        case Global.ObstacleType.Static:
                            // Static obstacles are kept off tiles flagged as safe.
                            if (tile.isSafe)
                            {
                                return null;
                            }
                            GetAndSetSpawning(obstacle);
                            break;

                        case Global.ObstacleType.Dynamic:
                            GetAndSetSpawning(dynamicObstacle);
                            break;

                        case Global.ObstacleType.Smashable:
                            if (tile.pathDirection == Global.SafePathType.Left)
                            {
                                GetAndSetSpawning(smashableOnLeft);
                            }
                            else
                            {
                                GetAndSetSpawning(smashableOnRight);
                            }
                            break;

                        case Global.ObstacleType.Powerup:
                            GetAndSetSpawning(powerups);
                            break;

                        case Global.ObstacleType.Barrier:
                            // Barriers and teamwork icons go on the side opposite the current
                            // path: a Right path takes the left-side list. These use the
                            // theme-only filter and take the first match instead of a random pick;
                            // an empty list yields null, which spawnAndPlaceElement treats as
                            // "nothing chosen".
                            if (_tileAdjuster.pathType == Global.SafePathType.Right)
                            {
                                spawnAndPlaceElement(getFilteredListSimple(barriersOnLeft).FirstOrDefault());
                            }
                            else
                            {
                                spawnAndPlaceElement(getFilteredListSimple(barriersOnRight).FirstOrDefault());
                            }
                            break;

                        case Global.ObstacleType.TeamworkPowerup:
                            if (_tileAdjuster.pathType == Global.SafePathType.Right)
                            {
                                spawnAndPlaceElement(getFilteredListSimple(teamworkIconLeft).FirstOrDefault());
                            }
                            else
                            {
                                spawnAndPlaceElement(getFilteredListSimple(teamworkIconRight).FirstOrDefault());
                            }
                            break;

                        case Global.ObstacleType.MissingItem:
                            // ChooseItem may return null, in which case the tile stays empty.
                            _tryingToSpawn = _missingItemManager.ChooseItem();

                            if (_tryingToSpawn != null)
                            {
                                spawnAndPlaceElement(_tryingToSpawn);

                                // The glow is switched on only when the item really spawned and
                                // its tile claim took effect, since any check inside
                                // spawnAndPlaceElement can leave currentSpawnedItemFromPool null.
                                if (currentSpawnedItemFromPool != null)
                                {
                                    if (tile.isUsedBySpawnRef != null)
                                    {
                                        if (tile.isUsedBySpawn)
                                        {
                                            tile.EnableTileGlowEffectStatic(true);
                                        }
                                    }
                                }
                            }

                            break;

                    }

                    break;
            }
        }

        return currentSpawnedItemFromPool;
    }

    /// <summary>
    /// Filters by theme and difficulty and places one random match; an empty filtered list places
    /// nothing and leaves currentSpawnedItem as it was.
    /// </summary>
    void GetAndSetSpawning(List<FloorTileSpawnItem> list)
    {
        _listChosenForSpawning = getFilteredList(list);

        if (_listChosenForSpawning.Count > 0)
        {
            spawnAndPlaceElement(_listChosenForSpawning.PickRandom());
        }
    }

    /// <summary>
    /// Fallback used when a boundary item fails its height check. DefaultIfEmpty turns an empty
    /// filtered list into a one-element sequence holding null, so the pick yields null instead of
    /// choosing from nothing.
    /// </summary>
    FloorTileSpawnItem getSmallBoundry()
    {
        if(tile.isOnLeftSide)
        {
            return getFilteredList(smallBoundryOnLeft).DefaultIfEmpty().PickRandom();
        }
        else
        {
            return getFilteredList(smallBoundryOnRight).DefaultIfEmpty().PickRandom();
        }
    }

    /// <summary>
    /// An item qualifies when it matches the theme through typeOfTheme, altTypeOfTheme or
    /// enableAllThemes, and its forMinDifficulty is at most Global.difficulty or forAllDifficulty
    /// is set. For example, an item with a minimum of 3 is skipped at difficulty 2 unless
    /// forAllDifficulty is true.
    /// </summary>
    List<FloorTileSpawnItem> getFilteredList(List<FloorTileSpawnItem> list)
    {
        return list.Where(x => (x.typeOfTheme == Global.theme || x.altTypeOfTheme == Global.theme || x.enableAllThemes) && (x.forMinDifficulty <= Global.difficulty || x.forAllDifficulty)).ToList();
    }

    /// <summary>
    /// Same theme test as getFilteredList with no difficulty limit.
    /// </summary>
    List<FloorTileSpawnItem> getFilteredListSimple(List<FloorTileSpawnItem> list)
    {
        return list.Where(x => (x.typeOfTheme == Global.theme || x.altTypeOfTheme == Global.theme || x.enableAllThemes)).ToList();
    }


    /// <summary>
    /// Resets only while the pool still reports the instance as spawned.
    /// </summary>
    public void despawnExisting()
    {
        if (currentSpawnedRef != null)
        {
            if (pool.IsSpawned(currentSpawnedRef))
            {
                ResetSpawning();
            }
        }
    }

    /// <summary>
    /// Like despawnExisting, but it removes only items whose makesPlayerLose flag is set and leaves
    /// harmless items in place.
    /// </summary>
    public void despawnExistingObstacleOnly()
    {
        if (currentSpawnedItem != null)
        {
            if (pool.IsSpawned(currentSpawnedRef))
            {
                if(currentSpawnedItem.makesPlayerLose)
                {
                    ResetSpawning();
                }
            }
        }
    }

    /// <summary>
    /// Releases this tile's item and every tile flag SpawnChosen set. The attached safe tiles are
    /// reset first; their spawners hold the same currentSpawnedRef, so the first of those calls
    /// despawns the shared instance, and later calls find it no longer spawned and take the
    /// SetActive(false) branch.
    /// </summary>
    public void ResetSpawning()
    {

        if (safeTileCheckForLose.Count > 0)
        {
            foreach (FloorTile safeTile in safeTileCheckForLose)
            {
                safeTile.tileSpawner.ResetSpawning();
            }
            // Cleared after the loop instead of inside it, because changing a list during foreach
            // throws.
            safeTileCheckForLose.Clear();
        }

        if (currentSpawnedRef != null)
        {
            if (pool.IsSpawned(currentSpawnedRef))
            {
                pool.Despawn(currentSpawnedRef);
            }
            else
            {
                currentSpawnedRef.gameObject.SetActive(false);
            }
        }

        tile.EnableTileGlowEffectStatic(false);
        tile.setThemeColor(true);

        currentSpawnedRef = null;
        currentSpawnedItem = null;
        currentSpawnedItemFromPool = null;

        tile.spawnAllowed = false;
        tile.makesPlayerLose = false;

        tile.isUsedBySpawn = false;
        tile.isUsedBySpawnRef = null;

        // Safe tiles may have been raised by SpawnChosen, so they are lowered again.
        if (tile.type == Global.FloorTileType.Safe)
        {
            tile.SetElevatedTile(false, true);
        }
    }

    /// <summary>
    /// Clears another tile's spawner state through this spawner's pool. Unlike the parameterless
    /// overload, it does not turn off that tile's glow or touch its safeTileCheckForLose list.
    /// </summary>
    public void ResetSpawning(FloorTile t)
    {
        if (t.tileSpawner.currentSpawnedRef != null)
        {
            if (pool.IsSpawned(t.tileSpawner.currentSpawnedRef))
            {
                pool.Despawn(t.tileSpawner.currentSpawnedRef);
            }
            else
            {
                t.tileSpawner.currentSpawnedRef.gameObject.SetActive(false);
            }
        }

        t.setThemeColor(true);

        t.tileSpawner.currentSpawnedRef = null;
        t.tileSpawner.currentSpawnedItem = null;
        t.tileSpawner.currentSpawnedItemFromPool = null;

        t.spawnAllowed = false;
        t.makesPlayerLose = false;

        t.isUsedBySpawn = false;
        t.isUsedBySpawnRef = null;

        if (t.type == Global.FloorTileType.Safe)
        {
            t.SetElevatedTile(false, true);
        }
    }

    /// <summary>
    /// Runs the placement checks in order: chance roll, radius exclusion, footprint, height, safe
    /// tiles below, dynamic lose tiles, then SpawnChosen. Any check that fails leaves
    /// currentSpawnedItem null, except a failed setSafeTiles, which only clears the safe list.
    /// </summary>
    void spawnAndPlaceElement(FloorTileSpawnItem chosenItem)
    {
        if (chosenItem == null)
        {
            currentSpawnedItem = null;
            return;
        }

        if (currentSpawnedRef == null)
        {
            // Scratch lists from an earlier attempt are cleared so their tiles are not claimed
            // again.
            TilesSafeForHeightCheck.Clear();
            TileCountForHeightCheck.Clear();
            _tempTileListDynamic.Clear();
            currentSpawnedItem = null;
            currentSpawnedItem = chosenItem;

            // The integer Random.Range excludes its upper bound, so the roll is 0 to 100. A chance
            // of 100 always passes, and a chance of 30 passes on 31 of the 101 possible rolls.
            if (currentSpawnedItem.percentageChangeToSpawn >= Random.Range(0, 101))
            {
                _checkTileHeight = false;

                if (chosenItem.enableRadiusCheck)
                {
                    // Looks at tiles within 12 of this one in the full tile set and gives up if
                    // any of them holds an item listed in notAllowedInRadius.
                    foreach (FloorTile tt in _tileManager.GetSurroundingTiles(_tileManager.tiles, tile, 12f, true))
                    {
                        if (tt.tileSpawner.currentSpawnedItemFromPool != null)
                        {
                            if (notAllowedInRadius.Contains(tt.tileSpawner.currentSpawnedItem))
                            {
                                currentSpawnedItem = null;
                                return;
                            }
                        }
                    }
                }

                // The footprint check also sets isUsedBySpawn on the tiles it accepts, before the
                // height and safe-tile checks run.
                if (checkAndSetTileRequired(currentSpawnedItem))
                {
                    _checkTileHeight = checkTilesHeight(currentSpawnedItem, true);

                    if (_checkTileHeight)
                    {
                        if (setSafeTiles(chosenItem))
                        {
                            setDynamicTiles(currentSpawnedItem);

                            SpawnChosen(chosenItem);
                        }
                        else
                        {
                            // Emptied so a later ResetSpawning does not reset tiles this failed
                            // attempt never attached.
                            safeTileCheckForLose.Clear();
                        }
                    }
                    else 
                    {
                        currentSpawnedItem = null;

                        if (!_checkTileHeight && currentSpawnedItem == null)
                        {
                            // The footprint claimed above is released because the item will not be
                            // placed.
                            foreach (FloorTile t in SurroundingTiles)
                            {
                                ResetSpawning(t);
                            }

                            // Boundary items fall back to a small boundary piece, which only has
                            // to pass the footprint check and skips the height and safe-tile
                            // checks.
                            if (chosenItem.typeToSpawnOn == Global.FloorTileType.Boundry)
                            {
                                currentSpawnedItem = getSmallBoundry();
                                if (currentSpawnedItem != null && checkAndSetTileRequired(currentSpawnedItem))
                                {
                                    SpawnChosen(currentSpawnedItem);
                                }
                                else
                                {
                                    currentSpawnedItem = null;
                                }
                            }
                        }
                    }
                }
                else 
                {
                    currentSpawnedItem = null;
                }
            }
        }
    }

    /// <summary>
    /// Spawns the chosen prefab at this tile and links it to every claimed tile. SetTile runs
    /// before TileAdjustments so the instance knows its tile before it adjusts to it.
    /// </summary>
    public void SpawnChosen(FloorTileSpawnItem chosen)
    {
        currentSpawnedRef = pool.Spawn(chosen.transform, transform.position, Quaternion.identity);
        // The position is set again after pool.Spawn so the instance sits exactly on this tile.
        currentSpawnedRef.position = transform.position;

        // Setting the reference on the tile blocks any later Spawn here until a ResetSpawning
        // clears it.
        tile.isUsedBySpawnRef = currentSpawnedRef;

        currentSpawnedItemFromPool = currentSpawnedRef.GetComponent<FloorTileSpawnItem>();
        currentSpawnedItemFromPool.SetTile(tile);
        currentSpawnedItemFromPool.TileAdjustments();

        tile.makesPlayerLose = currentSpawnedItemFromPool.makesPlayerLose;

        foreach (FloorTile t in SurroundingTiles)
        {
            if (t != null)
            {
                // Neighbours point at the same instance, so their own Spawn calls find them
                // claimed and place nothing.
                t.isUsedBySpawn = true;
                t.isUsedBySpawnRef = currentSpawnedRef;
            }
        }

        foreach (FloorTile t in TilesUsed)
        {
            if (t != null)
            {
                t.isUsedBySpawn = true;
                t.isUsedBySpawnRef = currentSpawnedRef;
            }
        }

        // The safe tiles below take over this spawner's references, so they count as losing tiles
        // and can reach the shared instance when reset. Each is raised or not according to the
        // item's setElevatedTile flag.
        if (chosen.setExtraSafeTileAsLose)
        {
            foreach (FloorTile t in safeTileCheckForLose)
            {
                t.tileSpawner.currentSpawnedRef = currentSpawnedRef;
                t.tileSpawner.currentSpawnedItem = currentSpawnedItem;
                t.tileSpawner.currentSpawnedItemFromPool = currentSpawnedItemFromPool;

                t.spawnAllowed = true;
                t.makesPlayerLose = true;

                t.isUsedBySpawn = true;
                t.isUsedBySpawnRef = currentSpawnedRef;

                t.SetElevatedTile(currentSpawnedItem.setElevatedTile, true);
            }
        }

        // Sorting runs last, once the instance is in its final place.
        UpdateSorting();
    }

    public void UpdateSorting()
    {
        if (currentSpawnedRef != null)
        {
            // Sorting order is set only when an instance exists.
            spriteOrderManager.SetSpawnedOrderZ(tile, currentSpawnedRef, 0);
        }
    }

    /// <summary>
    /// Decides whether enough free tiles of this tile's type surround it for the item's footprint,
    /// and marks the accepted tiles as used. The block modes build a fixed shape from the tiles
    /// found by GetSurroundingTilesUp within 2.25; the general mode uses a radius and a direction.
    /// A null neighbour added to a block makes the count lambda throw, and the empty catch turns
    /// that into a false result.
    /// </summary>
    bool checkAndSetTileRequired(FloorTileSpawnItem tileToCheck)
    {
        _tempTile = null;

        SurroundingTiles.Clear();
        TilesUsed.Clear();

        if (tileToCheck.checkForBlock_4)
        {
            SurroundingTiles = _tileManager.GetSurroundingTilesUp(_tileManager.tilesAddOnNew, tile, 2.25f, true).Where(x => x.type == tile.type && !tile.isUsedBySpawn).ToList();

            try
            {
                // Block of 4 needs at least four free tiles of the same type.
                if (SurroundingTiles.Where(x => x.type == tile.type && !x.isUsedBySpawn).Count() >= 4)
                {
                    SetUsedTiles(SurroundingTiles);
                    return true;
                }
            }
            catch { }

            return false;
        }
        else if (tileToCheck.checkForBlock_6)
        {
            SurroundingTiles = _tileManager.GetSurroundingTilesUp(_tileManager.tilesAddOnNew, tile, 2.25f, true).Where(x => x.type == tile.type && !tile.isUsedBySpawn).ToList();
            
            // Blocks of 6 and 9 start from exactly four tiles and grow from the topmost one by
            // mapY toward the centre side: a left-side tile adds its right neighbour and the tile
            // above.
            if (SurroundingTiles.Where(x => x.type == tile.type).Count() == 4)
            {
                _tempTile = SurroundingTiles.OrderByDescending(x => x.mapY).FirstOrDefault(); // top most
                if (tile.isOnLeftSide)
                {
                    SurroundingTiles.Add(_tileManager.getRightTileWorld(_tileManager.tilesAddOnNew, _tempTile));
                    SurroundingTiles.Add(_tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, _tempTile, 1));
                }
                else
                {
                    SurroundingTiles.Add(_tileManager.getLeftTileWorld(_tileManager.tilesAddOnNew, _tempTile));
                    SurroundingTiles.Add(_tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, _tempTile));
                }

                try
                {
                    if (SurroundingTiles.Where(x => x.type == tile.type && !x.isUsedBySpawn).Count() >= 6)
                    {
                        SetUsedTiles(SurroundingTiles);
                        return true;
                    }
                }
                catch { }
            }

            return false;
        }
        else if (tileToCheck.checkForBlock_9)
        {
            SurroundingTiles = _tileManager.GetSurroundingTilesUp(_tileManager.tilesAddOnNew, tile, 2.25f, true).Where(x => x.type == tile.type && !tile.isUsedBySpawn).ToList();

            if (SurroundingTiles.Where(x => x.type == tile.type).Count() == 4)
            {
                _tempTile = SurroundingTiles.OrderByDescending(x => x.mapY).FirstOrDefault(); // top most
                if (tile.isOnLeftSide)
                {
                    SurroundingTiles.Add(_tileManager.getRightTileWorld(_tileManager.tilesAddOnNew, _tempTile));
                    SurroundingTiles.Add(_tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, _tempTile, 1));

                    // For 9, the shape also steps to the left of the top tile and adds the two
                    // tiles stacked above that neighbour.
                    _tempTile = _tileManager.getLeftTileWorld(_tileManager.tilesAddOnNew, _tempTile);
                    SurroundingTiles.Add(_tempTile);
                    _tempTile = _tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, _tempTile, 1);
                    SurroundingTiles.Add(_tempTile);
                    SurroundingTiles.Add(_tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, _tempTile, 1));
                }
                else
                {
                    SurroundingTiles.Add(_tileManager.getLeftTileWorld(_tileManager.tilesAddOnNew, _tempTile));
                    SurroundingTiles.Add(_tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, _tempTile));
                    _tempTile = _tileManager.getRightTileWorld(_tileManager.tilesAddOnNew, _tempTile);
                    SurroundingTiles.Add(_tempTile);
                    _tempTile = _tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, _tempTile);
                    SurroundingTiles.Add(_tempTile);
                    SurroundingTiles.Add(_tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, _tempTile));
                }

                try
                {
                    if (SurroundingTiles.Where(x => x.type == tile.type && !x.isUsedBySpawn).Count() >= 9)
                    {
                        SetUsedTiles(SurroundingTiles);
                        return true;
                    }
                }
                catch { }
            }

            return false;
        }
        else
        {
            // Items needing one tile or less have no footprint. SurroundingTiles stays empty, so
            // only this tile is linked by SpawnChosen.
            if (tileToCheck.tilesRequired <= 1)
            {
                return true;
            }

            if (!tileToCheck.checkVertical && !tileToCheck.checkHorizontal)
            {
                return true;
            }

            // The general mode tries vertical first, then left, then right, and accepts the first
            // direction with enough free tiles. For example, with tilesRequired 3 and four nearby
            // tiles of which only two are at or above this row, the vertical test fails and the
            // left test runs next.
            SetSurroundingTiles(tileToCheck.maxDistanceForSurroundingTiles);
            if (tileToCheck.tilesRequired <= SurroundingTiles.Count())
            {
                if (tileToCheck.checkVertical)
                {
                    upCheck.Clear();
                    upCheck = SurroundingTiles.Where(x => x.mapY >= tile.mapY && !x.isUsedBySpawn).ToList();
                    if (tileToCheck.tilesRequired <= upCheck.Count())
                    {
                        SetUsedTiles(upCheck);
                        return true;
                    }
                }

                if (tileToCheck.checkHorizontal)
                {
                    leftCheck.Clear();
                    leftCheck = SurroundingTiles.Where(x => x.mapX <= tile.mapX && !x.isUsedBySpawn).ToList();
                    if (tileToCheck.tilesRequired <= leftCheck.Count())
                    {
                        SetUsedTiles(leftCheck);
                        return true;
                    }

                    rightCheck.Clear();
                    rightCheck = SurroundingTiles.Where(x => x.mapX >= tile.mapX && !x.isUsedBySpawn).ToList();
                    if (tileToCheck.tilesRequired <= rightCheck.Count())
                    {
                        SetUsedTiles(rightCheck);
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Finds the safe tiles directly below that the item needs and queues them for the lose
    /// marking. Each candidate must exist, be of type Safe, not be flagged isSafe and not already
    /// be used. Any rejection returns false before the tiles are marked, and the caller then
    /// empties the list.
    /// </summary>
    bool setSafeTiles(FloorTileSpawnItem tileToCheck)
    {

        safeTileCheckForLose.Clear();

        if (tileToCheck.haveSafeTileBottomRight)
        {
           _tempTile = null;
            if (tileToCheck.enableSimpleTileCheck)
            {
                // The simple lookup's offset depends on row parity: even rows use 0 and odd rows
                // use 1 for bottom right, and the bottom-left case below does the reverse with -1
                // and 0. The world lookup uses fixed offsets of -1 and 0.
                _tempTile = _tileManager.getTileBelowSimple(_tileManager.safeTiles, tile, tile.mapY % 2 == 0 ? 0 : 1);
            }
            else
            {
                _tempTile = _tileManager.getTileBelowWorld(_tileManager.safeTilesAddOnNew, tile, -1);
            }

            if (_tempTile == null)
            {
                return false;
            }

            if (_tempTile.type != Global.FloorTileType.Safe)
            {
                return false;
            }

            if (_tempTile.isSafe)
            {
                return false;
            }

            if (_tempTile.isUsedBySpawn)
            {
                return false;
            }

            safeTileCheckForLose.Add(_tempTile);
            addToDynamicList(_tempTile);
        }

        if (tileToCheck.haveSafeTileBottomLeft)
        {
            _tempTile = null;
            if (tileToCheck.enableSimpleTileCheck)
            {
                _tempTile = _tileManager.getTileBelowSimple(_tileManager.safeTiles, tile, tile.mapY % 2 != 0 ? 0 : -1);
            }
            else
            {
                _tempTile = _tileManager.getTileBelowWorld(_tileManager.safeTilesAddOnNew, tile, 0);
            }

            if (_tempTile == null)
            {
                return false;
            }

            if (_tempTile.type != Global.FloorTileType.Safe)
            {
                return false;
            }

            if (_tempTile.isSafe)
            {
                return false;
            }

            if (_tempTile.isUsedBySpawn)
            {
                return false;
            }

            safeTileCheckForLose.Add(_tempTile);
            addToDynamicList(_tempTile);
        }

        SetUsedTiles(safeTileCheckForLose);
        return true;
    }

    /// <summary>
    /// Adds the item's optional lose tiles around this tile (bottom right, bottom left, top right,
    /// top left, self) to the dynamic list. The list is passed to the tile and added to TilesUsed,
    /// so SpawnChosen claims those tiles as well.
    /// </summary>
    void setDynamicTiles(FloorTileSpawnItem tileToCheck)
    {
        if (tileToCheck.dynamicLoseTileBottomRight)
        {
            addToDynamicList(_tileManager.getTileBelowWorld(_tileManager.tilesAddOnNew, tile, -1));
        }

        if (tileToCheck.dynamicLoseTileBottomLeft)
        {
            addToDynamicList(_tileManager.getTileBelowWorld(_tileManager.tilesAddOnNew, tile, 0));
        }

        if (tileToCheck.dynamicLoseTileTopRight)
        {
            addToDynamicList(_tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, tile, 1));
        }

        if (tileToCheck.dynamicLoseTileTopLeft)
        {
            addToDynamicList(_tileManager.getTileAboveWorld(_tileManager.tilesAddOnNew, tile, 0));
        }

        if (tileToCheck.dynamicLoseTileSelf)
        {
            addToDynamicList(tile);
        }

        if (_tempTileListDynamic.Count > 0)
        {
            tile.SetMakePlayerLoseTiles(_tempTileListDynamic);
            TilesUsed.AddRange(_tempTileListDynamic);
        }
    }

    /// <summary>
    /// Only existing Safe-type tiles become lose tiles; nulls and other types are dropped.
    /// </summary>
    void addToDynamicList(FloorTile tTile)
    {
        if (tTile != null && tTile.type == Global.FloorTileType.Safe)
        {
            _tempTileListDynamic.Add(tTile);
        }
    }

    /// <summary>
    /// Replaces SurroundingTiles with the same-type tiles within maxDistance of this tile.
    /// </summary>
    public void SetSurroundingTiles(float maxDistance)
    {
        SurroundingTiles.Clear();
        SurroundingTiles = _tileManager.GetSurroundingTiles(_tileManager.tilesAddOnNew, tile, maxDistance, true).Where(x => x.type == tile.type && !tile.isUsedBySpawn).ToList();
    }

    /// <summary>
    /// Marks the tiles as used without linking them to an instance; SpawnChosen sets the reference
    /// later.
    /// </summary>
    void SetUsedTiles(List<FloorTile> list)
    {
        foreach (FloorTile t in list)
        {
            t.isUsedBySpawn = true;
        }
    }

    /// <summary>
    /// Tall items need free column space above. Heights of 2 or less always pass. Otherwise the
    /// column at or above this tile must have more tiles than the height, and the safe tiles found
    /// in that column within 7 times the height must stay below half the height. The restrictive
    /// mode also rejects 1 or 2 safe tiles, so with height 4 only a count of 0 passes.
    /// </summary>
    bool checkTilesHeight(FloorTileSpawnItem tileToCheck, bool checkMoreRestrictive = false)
    {
        if (tileToCheck.heightInTiles <= 2)
        {
            return true;
        }

        TileCountForHeightCheck.Clear();
        TileCountForHeightCheck = _tileManager.tilesAddOnNew.Where(x => x.mapX == tile.mapX && x.mapWorldY >= tile.mapWorldY).ToList();

        if (TileCountForHeightCheck.Count() <= tileToCheck.heightInTiles)
        {
            return false;
        }

        TilesSafeForHeightCheck.Clear();
        TilesSafeForHeightCheck = _tileManager.GetSurroundingTiles(_tileManager.safeTilesAddOnNew, tile, 7f * tileToCheck.heightInTiles, true).Where(x => x.mapX == tile.mapX && x.mapWorldY >= tile.mapWorldY).ToList();
        if (TilesSafeForHeightCheck.Count() >= tileToCheck.heightInTiles / 2)
        {
            return false;
        }

        if (checkMoreRestrictive)
        {
            if (TilesSafeForHeightCheck.Count() > 0 && TilesSafeForHeightCheck.Count() <= 2)
            {
                return false;
            }
        }


        return true;
    }

    /// <summary>
    /// Paints every tile in the list with one random colour so a group of tiles shows up together.
    /// </summary>
    void testTilesByColour(List<FloorTile> list)
    {
        Color c = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));

        foreach (FloorTile t in list)
        {
            t.OverrideColor(c);
        }
    }
}

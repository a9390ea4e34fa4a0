/*
 * Keeps the level's floor tiles in two lists, a main list and an add-on list, and rebuilds a
 * safe-only copy of each on every update. Coordinate lookups scan a list in order and return the
 * first match, or null. The neighbour getters offset the coordinates, and for above and below they
 * shift x by one when mapY is even. The distance queries compare squared distances against
 * maxDistance, so maxDistance is itself squared. All GetSurroundingTiles variants fill one shared
 * list, so each call overwrites the previous result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class FloorTileManager : MonoBehaviour {
    /// <summary>
    /// Only the first Awake sets this.
    /// </summary>
    public static FloorTileManager instance;

    public List<FloorTile> tiles = new List<FloorTile>();
    public List<FloorTile> tilesAddOnNew = new List<FloorTile>();

    public List<FloorTile> safeTiles = new List<FloorTile>();
    public List<FloorTile> safeTilesAddOnNew = new List<FloorTile>();

    /// <summary>
    /// A reused buffer returned by the surrounding-tile queries; a caller that keeps it will see it
    /// change on the next query.
    /// </summary>
    List<FloorTile> _surroundingTiles = new List<FloorTile>();

    FloorTile _bestTarget;
    float _closestDistanceSqr;
    float _dSqrToTarget;
    Vector2 _directionToTarget = Vector2.zero;


    #region Awake

    void Awake() {
        if(instance == null) {
            instance = this;
        }

        Application.targetFrameRate = 60;
    }

    #endregion


    #region Updates

    /// <summary>
    /// With replace the list is cleared first; otherwise tiles are appended without a duplicate
    /// check. Either way safeTiles is rebuilt.
    /// </summary>
    public void UpdateTiles(List<FloorTile> update, bool replace = false) {
        if(replace) {
            tiles.Clear();
            tiles.AddRange(update);
        } else {
            tiles.AddRange(update);
        }
        UpdateSafeTiles();
    }

    public void UpdateTilesAddOn(List<FloorTile> update, bool replace = false) {
        if(replace) {
            tilesAddOnNew.Clear();
            tilesAddOnNew.AddRange(update);
        } else {
            tilesAddOnNew.AddRange(update);
        }
        UpdateSafeTilesAddOn();
    }

    public void UpdateSafeTiles() {
        safeTiles.Clear();
        // A new list is assigned after the old one is cleared, so anyone still holding the old
        // safeTiles reference sees an empty list.
        safeTiles = tiles.Where(x => x.type == Global.FloorTileType.Safe).ToList();
    }

    public void UpdateSafeTilesAddOn() {
        safeTilesAddOnNew.Clear();
        safeTilesAddOnNew = tilesAddOnNew.Where(x => x.type == Global.FloorTileType.Safe).ToList();
    }

    #endregion

    #region get add-on tiles

    public FloorTile GetAddOnTileByMapIndex(int x, int y) {
        return tilesAddOnNew.Where(z => z.mapX == x && z.mapY == y).FirstOrDefault();
    }

    #endregion


    #region getters

    public FloorTile GetTileByMapIndex(List<FloorTile> list, int x, int y) {
        // Returns the first tile in list order with matching map coordinates, or null when none
        // matches.
        return list.Where(z => z.mapX == x && z.mapY == y).FirstOrDefault();

    }
    public FloorTile GetTileByWorldMapIndex(List<FloorTile> list, int x, int y) {
        return list.Where(z => z.mapWorldX == x && z.mapWorldY == y).FirstOrDefault();
    }
    public FloorTile GetTileByWorldMapIndex(int x, int y) {
        return tiles.Where(z => z.mapWorldX == x && z.mapWorldY == y).FirstOrDefault();
    }

    public FloorTile getTileBelow(List<FloorTile> list, FloorTile point, int xAdjust = 0) {
        if(point == null) {
            return null;
        }
        // Even rows shift x right by one: mapX 3, mapY 4 looks for (4,3), while mapY 5 looks for
        // (3,4). xAdjust is added on top.
        return GetTileByMapIndex(list, point.mapX + (point.mapY % 2 == 0 ? 1 : 0) + xAdjust, point.mapY - 1);
    }

    public FloorTile getTileBelowWorld(List<FloorTile> list, FloorTile point, int xAdjust = 0) {
        if(point == null) {
            return null;
        }
        // Uses world coordinates, but the row parity is taken from mapY.
        return GetTileByWorldMapIndex(list, point.mapWorldX + (point.mapY % 2 == 0 ? 1 : 0) + xAdjust, point.mapWorldY - 1);
    }

    public FloorTile getTileBelowSimple(List<FloorTile> list, FloorTile point, int xAdjust = 0) {
        if(point == null) {
            return null;
        }
        // Unlike getTileBelowWorld, this lookup applies no parity shift.
        return GetTileByWorldMapIndex(list, point.mapWorldX + xAdjust, point.mapWorldY - 1);
    }

    public FloorTile getTileAbove(List<FloorTile> list, FloorTile point, int xAdjust = 0) {
        if(point == null) {
            return null;
        }
        // Even rows shift x left by one: mapX 3, mapY 4 looks for (2,5), while mapY 5 looks for
        // (3,5).
        return GetTileByMapIndex(list, point.mapX + (point.mapY % 2 == 0 ? -1 : 0) + xAdjust, point.mapY + 1);
    }

    public FloorTile getTileAboveWorld(List<FloorTile> list, FloorTile point, int xAdjust = 0) {
        if(point == null) {
            return null;
        }
        return GetTileByWorldMapIndex(list, point.mapWorldX + (point.mapY % 2 == 0 ? -1 : 0) + xAdjust, point.mapWorldY + 1);
    }

    public FloorTile getLeftTile(List<FloorTile> list, FloorTile point, int xAdjust = 0) {
        if(point == null) {
            return null;
        }
        return GetTileByMapIndex(list, point.mapX - 1 + xAdjust, point.mapY);
    }

    public FloorTile getLeftTileWorld(List<FloorTile> list, FloorTile point, int xAdjust = 0) {
        if(point == null) {
            return null;
        }
        return GetTileByWorldMapIndex(list, point.mapWorldX - 1 + xAdjust, point.mapWorldY);
    }

    public FloorTile getRightTile(List<FloorTile> list, FloorTile point, int xAdjust = 0) {
        if(point == null) {
            return null;
        }
        return GetTileByMapIndex(list, point.mapX + 1 + xAdjust, point.mapY);
    }

    public FloorTile getRightTileWorld(List<FloorTile> list, FloorTile point, int xAdjust = 0) {
        if(point == null) {
            return null;
        }
        return GetTileByWorldMapIndex(list, point.mapWorldX + 1 + xAdjust, point.mapWorldY);
    }

    /// <summary>
    /// Returns the nearest tile to fromPos within squared distance maxDistance; a value of 4 means
    /// within 2 units. Strict less-than keeps the earlier tile on ties. Returns null when no tile
    /// is in range.
    /// </summary>
    FloorTile GetTile(Vector2 fromPos, float maxDistance, bool ignoreMaxDistance = false) {
        _bestTarget = null;
        _closestDistanceSqr = Mathf.Infinity;
        _directionToTarget = Vector2.zero;
        _dSqrToTarget = 0;
        foreach (FloorTile potentialTarget in tiles) {
            _directionToTarget = (Vector2)potentialTarget.transform.position - fromPos;
            _dSqrToTarget = _directionToTarget.sqrMagnitude;

            if(_dSqrToTarget < _closestDistanceSqr) {
                if(_dSqrToTarget <= maxDistance || ignoreMaxDistance) {
                    _closestDistanceSqr = _dSqrToTarget;
                    _bestTarget = potentialTarget;
                }
            }
        }

        return _bestTarget;
    }

    /// <summary>
    /// Searches the main tiles list. The default 6.6 is squared, about 2.57 units. Self is excluded
    /// by reference unless includeSelf is set.
    /// </summary>
    public List<FloorTile> GetSurroundingTiles(FloorTile tile, float maxDistance = 6.6f, bool includeSelf = false) {
        _surroundingTiles.Clear();
        _bestTarget = null;
        _directionToTarget = Vector2.zero;
        _dSqrToTarget = 0;

        foreach(FloorTile target in tiles) {
            _directionToTarget = (Vector2)target.transform.position - (Vector2)tile.transform.position;
            _dSqrToTarget = _directionToTarget.sqrMagnitude;

            if(_dSqrToTarget <= maxDistance) {
                _bestTarget = target;
                if(includeSelf || target != tile) {
                    _surroundingTiles.Add(_bestTarget);
                }
            }
        }

        return _surroundingTiles;
    }

    public List<FloorTile> GetSurroundingTiles(List<FloorTile> list, FloorTile tile, float maxDistance = 6.6f, bool includeSelf = false) {
        _surroundingTiles.Clear();
        _bestTarget = null;
        _directionToTarget = Vector2.zero;
        _dSqrToTarget = 0;

        foreach(FloorTile target in list) {
            _directionToTarget = (Vector2)target.transform.position - (Vector2)tile.transform.position;
            _dSqrToTarget = _directionToTarget.sqrMagnitude;

            if(_dSqrToTarget <= maxDistance) {
                _bestTarget = target;
                if(includeSelf || target != tile) {
                    _surroundingTiles.Add(_bestTarget);
                }
            }
        }

        return _surroundingTiles;
    }

    public List<FloorTile> GetSurroundingTilesUp(List<FloorTile> list, FloorTile tile, float maxDistance = 6.6f, bool includeSelf = false) {
        _surroundingTiles.Clear();
        _bestTarget = null;
        _directionToTarget = Vector2.zero;
        _dSqrToTarget = 0;

        foreach(FloorTile target in list) {
            // Only tiles at or above the given tile's y position are considered.
            if(target.transform.position.y >= tile.transform.position.y) {
                _directionToTarget = (Vector2)target.transform.position - (Vector2)tile.transform.position;
                _dSqrToTarget = _directionToTarget.sqrMagnitude;

                if(_dSqrToTarget <= maxDistance) {
                    _bestTarget = target;
                    if(includeSelf || target != tile) {
                        _surroundingTiles.Add(_bestTarget);
                    }
                }
            }
        }

        return _surroundingTiles;
    }

    #endregion

}

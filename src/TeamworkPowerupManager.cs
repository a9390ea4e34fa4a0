/*
 * Turns part of a newly generated section into a teamwork powerup: a run of safe tiles becomes a
 * barrier and tiles around it become activation tiles. TryTeamworkPowerup decides whether the
 * current section qualifies and, on success, empties the working lists; PlacePowerup then picks
 * the barrier tiles and chains into PlaceActiviationTiles. ReApply later re-marks tiles that
 * spawning has not claimed, and LastCheck removes every recorded tile if any safe barrier or
 * activation tile is still unclaimed. The lists are shared between these coroutines, so they must
 * run in this order on the same section.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;

public class TeamworkPowerupManager : MonoBehaviour
{
	/// <summary>
	/// Map row (mapY) where a Right path's barrier starts; a Center path starts one row higher.
	/// </summary>
	private const int _yTileOffset = 2;

	/// <summary>
	/// Set in Awake, so it points at the most recently awakened instance.
	/// </summary>
	public static TeamworkPowerupManager instance;
	public TileAdjusterManager adjuster;
	private TileAdjusterActions _actions;
	private FloorTileManager _tileManager;

	private List<FloorTile> _tiles = new List<FloorTile>();
	private List<FloorTile> _tilesForBarrier = new List<FloorTile>();
	private List<FloorTile> _tilesForActivation = new List<FloorTile>();

	private int spawnCounter = 8;

	//preset variables outside loops
	private FloorTile _startTile;
	private FloorTile _tempTile;
	private int _counter;

	/// <summary>
	/// Counts attempts since the last success; TryTeamworkPowerup resets it to zero only when it
	/// returns true.
	/// </summary>
	public int counterPowerupSpawnAttempts;


	//checks
	private List<FloorTile> _allTilesUsed = new List<FloorTile>();

	/// <summary>
	/// Extreme safe tiles among those used, recomputed by setBarrier and reset to null at the start
	/// of PlacePowerup.
	/// </summary>
	public FloorTile LeftMost;
	public FloorTile RightMost;

	void Awake()
	{
		instance = this;	
	}

	/// <summary>
	/// adjuster must already be assigned, because _actions is read from adjuster.actions.
	/// </summary>
	void OnEnable()
	{
		if (_tileManager == null)
		{
			_tileManager = FloorTileManager.instance;
		}

		if(_actions == null)
		{
			_actions = adjuster.actions;
		}
	}


	public bool TryTeamworkPowerup()
	{
		if(Global.difficulty == Global.LevelDifficulty.Stage5)
		{
			return false;
		}

		counterPowerupSpawnAttempts++;

		// The previous section must be at least 3 wide, the current one at most 8, and the section
		// height must fit the width plus 2 rows; for example, width 5 needs heightSection of at
		// least 7.
		if (_actions.adjuster.safePathWidthPrevious >= 3 && adjuster.safePathWidth <= 8 && adjuster.safePathWidth + 2 <= adjuster.heightSection)
		{
			if(Global.theme == Global.Theme.Park || Global.theme == Global.Theme.City)
			{
				if(adjuster.pathType == Global.SafePathType.Center || adjuster.pathType == Global.SafePathType.Right)
				{
					if(VillainManager.instance.villainIsActive == false)
					{
						// Lists are cleared only on success, so a new placement starts empty while
						// a failed attempt keeps the previous lists.
						clearAll();
						counterPowerupSpawnAttempts = 0;
						return true;	
					}
				}
			}
		}
		return false;
	}

	public IEnumerator PlacePowerup()
	{
		_allTilesUsed.Clear();

		LeftMost = null;
		RightMost = null;

		// AddRange appends, so this depends on clearAll having run in TryTeamworkPowerup first.
		_tiles.AddRange(_tileManager.safeTilesAddOnNew);

		if(adjuster.pathType == Global.SafePathType.Right)
		{
			// Right path: start from the rightmost safe tile on row 2 and step up safePathWidth
			// times with offset 0, giving up to safePathWidth + 1 barrier tiles; a missing tile is
			// not added.
			_startTile = _tiles.OrderByDescending(x => x.mapX).Where(x => x.mapY == (_yTileOffset) && x.type == Global.FloorTileType.Safe).FirstOrDefault();
			_tempTile = _startTile;

			if(_startTile != null)
			{
				_counter = 0;
				_tilesForBarrier.Add(_startTile);

				for(int i = 0; i < adjuster.safePathWidth; i++)
				{
					_tempTile = _tileManager.getTileAbove(_tiles, _tempTile, 0);

					if(_tempTile != null)
					{
						_tilesForBarrier.Add(_tempTile);
						_counter++;
					}
				}

				setBarrier();  
			}
		}
		else if(adjuster.pathType == Global.SafePathType.Center)
		{
			// Center path: start from the leftmost safe tile on row 3 and step up with offset 1.
			_startTile = _tiles.OrderBy(x => x.mapX).Where(x => x.mapY == (_yTileOffset + 1) && x.type == Global.FloorTileType.Safe).FirstOrDefault();
			_tempTile = _startTile;
			if(_startTile != null)
			{
				_counter = 0;
				_tilesForBarrier.Add(_startTile);
				for(int i = 0; i < adjuster.safePathWidth; i++)
				{
					_tempTile = _tileManager.getTileAbove(_tiles, _tempTile, 1);

					if(_tempTile != null)
					{
						_tilesForBarrier.Add(_tempTile);
						_counter++;
					}
				}

				setBarrier();
			}
		}

		// Waits one fixed update and the end of the frame after the barrier is set before the
		// activation tiles are chosen.
		yield return new WaitForFixedUpdate();
		yield return new WaitForEndOfFrame();

		yield return StartCoroutine(PlaceActiviationTiles());

	}

	private IEnumerator PlaceActiviationTiles()
	{
		if(adjuster.pathType == Global.SafePathType.Right)
		{
			// The anchor below the start tile is searched in the full tile list, with offset -1
			// for Right and 0 for Center.
			_tempTile = _tileManager.getTileBelowWorld(_tileManager.tiles, _startTile, -1);
		}
		else
		{
			_tempTile = _tileManager.getTileBelowWorld(_tileManager.tiles, _startTile, 0);
		}
		addActivation(_tempTile);

		// Without an anchor tile, setActivation is never called and no activation tile is marked.
		if(_tempTile != null)
		{
			if(adjuster.pathType == Global.SafePathType.Right)
			{
				addActivation(_tileManager.getTileBelowWorld(_tileManager.safeTiles, _tempTile, 0));
				addActivation(_tileManager.getRightTileWorld(_tileManager.safeTiles, _tempTile, 0));

				_tempTile = _tileManager.getLeftTileWorld(_tileManager.safeTiles, _tempTile, 0);
				addActivation(_tempTile);
			}
			else
			{
				_tempTile = _tileManager.getRightTileWorld(_tileManager.safeTiles, _tempTile, 0);
				addActivation(_tempTile);
				addActivation(_tileManager.getLeftTileWorld(_tileManager.safeTiles, _tempTile, 0));
				addActivation(_tileManager.getTileBelowWorld(_tileManager.tiles, _tempTile, -2));
			}
			// Each barrier tile also gets one neighbour from _tiles as an activation tile: its
			// left neighbour on a Right path, its right neighbour otherwise.
			foreach(FloorTile t in _tilesForBarrier)
			{
				if(adjuster.pathType == Global.SafePathType.Right)
				{
					addActivation(_tileManager.getLeftTile(_tiles, t, 0));	
				}
				else
				{
					addActivation(_tileManager.getRightTile(_tiles, t, 0));
				}
			}
			setActivation();
		}
		yield return null;
	}

	/// <summary>
	/// Null tiles are ignored; duplicates are not filtered, so the same tile can be added twice.
	/// </summary>
	private void addActivation(FloorTile tile)
	{
		if(tile != null)
		{
			_tilesForActivation.Add(tile);
		}
	}

	/// <summary>
	/// Barrier tiles are recorded in _allTilesUsed so that DespawnAll can remove them later. On a
	/// Center path, ties on mapX break toward the lower mapY for LeftMost and the higher for
	/// RightMost; on other paths the tie-breaks are reversed.
	/// </summary>
	private void setBarrier()
	{
		_allTilesUsed.AddRange(_tilesForBarrier);
		foreach(FloorTile t in _tilesForBarrier)
		{
		    t.SetTeamworkPowerupBarrier();
		}

		if(adjuster.pathType == Global.SafePathType.Center)
		{
			LeftMost = _allTilesUsed.Where(x => x.type == Global.FloorTileType.Safe).OrderBy(x => x.mapX).ThenBy(x => x.mapY).FirstOrDefault();
			RightMost = _allTilesUsed.Where(x => x.type == Global.FloorTileType.Safe).OrderByDescending(x => x.mapX).ThenByDescending(x => x.mapY).FirstOrDefault();

			try{
			}
			catch
			{

			}

		}
		else
		{
			LeftMost = _allTilesUsed.Where(x => x.type == Global.FloorTileType.Safe).OrderBy(x => x.mapX).ThenByDescending(x => x.mapY).FirstOrDefault();
			RightMost = _allTilesUsed.Where(x => x.type == Global.FloorTileType.Safe).OrderByDescending(x => x.mapX).ThenBy(x => x.mapY).FirstOrDefault();

			try{
			}
			catch
			{
			
			}
		}
	}

	private void setActivation()
	{
		// Activation tiles are recorded as well, so DespawnAll covers both groups.
		_allTilesUsed.AddRange(_tilesForActivation);
		foreach(FloorTile t in _tilesForActivation)
		{
		    t.SetActivateTeamworkPowerup();
		}
	}

	/// <summary>
	/// After one frame end and two fixed updates, this re-marks every safe barrier and activation
	/// tile that spawning has not claimed and allows the matching Barrier or TeamworkPowerup spawn
	/// on it.
	/// </summary>
	public IEnumerator ReApply()
	{

		yield return new WaitForEndOfFrame();
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();

		foreach(FloorTile t in _tilesForBarrier.Where(x => x.type == Global.FloorTileType.Safe))
		{
			if(t.isUsedBySpawn == false)
			{
				t.SetTeamworkPowerupBarrier();
				t.SetSpawnAllowed(true,true, Global.ObstacleType.Barrier, true, false);
			}
		}

		foreach(FloorTile t in _tilesForActivation.Where(x => x.type == Global.FloorTileType.Safe))
		{
			if(t.isUsedBySpawn == false)
			{
				t.SetActivateTeamworkPowerup();
				t.SetSpawnAllowed(true,true, Global.ObstacleType.TeamworkPowerup, true, false);
			}
		}
	}

	public IEnumerator LastCheck()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForFixedUpdate();
		// If any safe tile in either list is still unclaimed after ReApply, the whole powerup is
		// removed rather than left partial.
		if(_tilesForBarrier.Where(x => x.type == Global.FloorTileType.Safe && x.isUsedBySpawn == false).Count() > 0 ||
		   _tilesForActivation.Where(x => x.type == Global.FloorTileType.Safe && x.isUsedBySpawn == false).Count() > 0)
		{
		    DespawnAll();
		}

	}

	/// <summary>
	/// Null entries are skipped, and the list is cleared afterwards, so a second call does nothing.
	/// </summary>
	public void DespawnAll()
	{
		foreach(FloorTile t in _allTilesUsed)
		{
			if(t != null)
			{
				t.ForceDespawn(false, false, false, true);	
			}
		}
		_allTilesUsed.Clear();
	}

	private IEnumerator delayedCall(Action callback)
	{
		yield return new WaitForFixedUpdate();
		callback();
	}

	/// <summary>
	/// _allTilesUsed, LeftMost and RightMost are left untouched here; PlacePowerup resets them.
	/// </summary>
	private void clearAll()
	{
		_tempTile = null;
		_tiles.Clear();
		_tilesForBarrier.Clear();
		_tilesForActivation.Clear();

	}


}

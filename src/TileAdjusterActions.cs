/*
 * Drives endless level generation from player moves. Before a move, it checks villain proximity
 * and starts GenerateNew once the top of the path nears the top of the camera view. After a move,
 * it despawns tiles the player has passed one fixed update later and removes them from the tile
 * manager, path and breadcrumb lists. GenerateNew is guarded by generationBusy: it picks
 * difficulty, path type, width and section size, builds the section and its path, then fills it
 * with a teamwork powerup, a villain or ordinary obstacles. Counters keep a gap between special
 * sections. _player is set only in CheckTilesOnMoveFinish and is read by AdjustLevelDifficulty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;

public class TileAdjusterActions : MonoBehaviour 
{
	//scripts
	public LevelProgression levelProgression;
	public PathFind pathFind;
	private FloorTileManager _tileManager;
    public TileAdjusterManager adjuster;
	public TeamworkPowerupManager teamworkPowerup;
	public TeamworkPower teamwork;
	public VillainManager villainManager;

	public SpawnPool pool;

	public TileObstaclePlacements obstaclePlacements;
	private Player _player;
	private Player _playerOriginal;
	public SpriteOrderManager spriteOrderManager;

	public Camera cam;
	private CameraControl camControl;

	public TextMesh debug; 

	//preset variables
	private List<FloorTile> _allTilesRef = new List<FloorTile>();
	private Vector3 _posCheck = new Vector3();
	private Vector3 _posCheckDespawn = new Vector3();
	private Vector3 _posAdjust = new Vector3();
	
	/// <summary>
	/// Reset in Awake and OnEnable; level progression and special sections start only after more
	/// than 10 sections.
	/// </summary>
	public int countSectionsGenerated;
	/// <summary>
	/// Minimum number of ordinary sections between specials. It starts at 8 and grows by 1 after
	/// each special while it is at most 14, so it stops at 15.
	/// </summary>
	private int _gapBetweenSpecialSpawns = 8;
	public bool isSpecialSectionActive;
	/// <summary>
	/// Incremented for each ordinary section and reset to 0 after a special one.
	/// </summary>
	private int _gapBetweenSpecialSpawnsCounter;
	/// <summary>
	/// Set after a teamwork section and cleared after a villain section, so two teamwork sections
	/// never follow each other directly.
	/// </summary>
	private bool _teamworkSpecialSpawnedLast;
	//temp variables
	private FloorTile _tempTileLeft;
	private FloorTile _tempTileRight;
	private int _tempInt;
	private List<FloorTile> _tempTileList = new List<FloorTile>();
	/// <summary>
	/// Stays true from the moment GenerateNew starts work until it finishes, so queued calls wait
	/// in its loop.
	/// </summary>
	private bool generationBusy;

	void Awake()
	{
		countSectionsGenerated = 0;
		// cam and adjuster must be assigned before Awake runs.
		camControl = cam.GetComponent<CameraControl>();
		pool = adjuster.pool;
	}

	void OnEnable()
	{
		countSectionsGenerated = 0;
		if(_tileManager == null)
		{
			_tileManager = FloorTileManager.instance;
		}
	}

	public void CheckTilesOnBeforeMove()
	{
		villainManager.CheckIfPlayerIsClose();
		CheckToGenerateNew();
	}

	public void CheckTilesOnMoveFinish()
	{
		// A copy is iterated because despawned tiles are later removed from _tileManager.tiles.
		_allTilesRef.Clear();
		_allTilesRef.AddRange(_tileManager.tiles);

		_player = Global.ActivePlayer;

		// Cached once; its TileBreadcrumb is cleaned up when tiles despawn.
		if(_playerOriginal == null)
		{
			_playerOriginal = teamwork.originalPlayer;
		}

		foreach(FloorTile t in _allTilesRef)
		{
			if(t.CheckToDespawn(_player.transform.position.y))
			{
				despawnAndClearFromUsage(t);
			}
		}
		spriteOrderManager.UpdatePlayerOrderZ();
		obstaclePlacements.checkToDisableBelowPlayerYObstacles();
	}

	private void despawnAndClearFromUsage(FloorTile tile)
	{
		StartCoroutine(despawnAndClearFromUsageCo(tile));
	}

	private IEnumerator despawnAndClearFromUsageCo(FloorTile t)
	{
		// Despawning waits a fixed update; the IsSpawned check means a tile queued on several
		// moves is despawned and removed only once.
		yield return new WaitForFixedUpdate();
		if (pool.IsSpawned(t.transform))
		{
			pool.Despawn(t.transform);
			removeFromList(_tileManager.tiles, t);
			removeFromList(_tileManager.safeTiles, t);
			removeFromList(_tileManager.tilesAddOnNew, t);
			removeFromList(_tileManager.safeTilesAddOnNew, t);		
			removeFromList(pathFind.pathSmooth, t);
			removeFromList(_playerOriginal.TileBreadcrumb, t);
		}
	}

	private void CheckToGenerateNew()
	{
		_posCheck = camControl.TopInView;
		// Generates when the path top lies less than 3 units above the top of the view; for
		// example, a view top of 10 and a path at 12.5 gives 9.5 < 10, so a section is generated.
		if(adjuster.pathLeft.transform.position.y-3 < _posCheck.y && generationBusy == false)
		{
            StartCoroutine(GenerateNew());
		}
	}

	public IEnumerator GenerateNew()
	{
		// Serialises generations: a second call waits here until the current one clears the flag.
		while(this.generationBusy == true)
		{
			yield return null;
		}
		generationBusy = true;
		_posCheck = camControl.TopInView;
		if (countSectionsGenerated > 10)
		{
		    levelProgression.AddCountAndApply();
		}

		yield return StartCoroutine(AdjustLevelDifficulty());

		//reposition start and section according to the previous path ends.
		_posAdjust = adjuster.transform.position;
		
		// The new start sits half a tile right of the old start and half a tile above the previous
		// path end.
		_posAdjust.x = adjuster.start.position.x + (adjuster.tileWidth/2);
		_posAdjust.y = adjuster.pathLeft.transform.position.y + (adjuster.tileHeight/2);

		adjuster.start.transform.position = _posAdjust;
		adjuster.start.position = new Vector3(_posAdjust.x,_posAdjust.y,0);

		//Generate new path
		yield return adjuster.AddNewSection();
		
		// Tags every new tile with this section's path type.
		foreach(FloorTile t in _tileManager.tilesAddOnNew)
		{
		    t.pathDirection = adjuster.pathType;
		}
		
		yield return pathFind.SetPath();

		yield return AdjustCustomCo();

		yield return new WaitForFixedUpdate();

		// The conditions are checked left to right, so TryTeamworkPowerup runs (counting an
		// attempt and clearing its lists on success) before the gap and repeat checks are tested.
		if(countSectionsGenerated > 10 && teamworkPowerup.TryTeamworkPowerup() == true && _gapBetweenSpecialSpawnsCounter >= _gapBetweenSpecialSpawns && this._teamworkSpecialSpawnedLast == false)
		{
			// Obstacles on the new safe tiles are cleared before the special content is placed.
			foreach(FloorTile t in _tileManager.safeTilesAddOnNew)
			{
				t.DespawnObstacle(false, true);
				t.tileSpawner.ResetSpawning();
			}
			_teamworkSpecialSpawnedLast = true;
			yield return StartCoroutine(obstaclePlacements.CleanItems()); 
			
			isSpecialSectionActive = true;
			yield return StartCoroutine(teamworkPowerup.PlacePowerup());

			if(_gapBetweenSpecialSpawns <= 14)
			{
				_gapBetweenSpecialSpawns+=1;
			}

			_gapBetweenSpecialSpawnsCounter = 0;

			pathFind.SortSmoothPath();

			yield return StartCoroutine(teamworkPowerup.ReApply());

			yield return StartCoroutine(teamworkPowerup.LastCheck());

			yield return spriteOrderManager.UpdateOrderZ();
			spriteOrderManager.UpdatePlayerOrderZ();
		}
		else if(countSectionsGenerated > 10 && villainManager.TryPlaceVillain() && _gapBetweenSpecialSpawnsCounter >= _gapBetweenSpecialSpawns)
		{

			foreach(FloorTile t in _tileManager.safeTilesAddOnNew)
			{
				t.DespawnObstacle(false, true);
				t.tileSpawner.ResetSpawning();
			}
			// Clearing the flag lets the next special section be a teamwork one again.
			_teamworkSpecialSpawnedLast = false;
			yield return StartCoroutine(obstaclePlacements.CleanItems()); 

			isSpecialSectionActive = true;
			villainManager.SpawnVillain();
			yield return new WaitForFixedUpdate();
			if(_gapBetweenSpecialSpawns <= 14)
			{
				_gapBetweenSpecialSpawns+=1;
			}
			_gapBetweenSpecialSpawnsCounter = 0;

			pathFind.SortSmoothPath();

			yield return spriteOrderManager.UpdateOrderZ();
			spriteOrderManager.UpdatePlayerOrderZ();
		}
		else
		{
			// Ordinary section: it counts toward the gap needed before the next special.
			_gapBetweenSpecialSpawnsCounter+=1;

			yield return StartCoroutine(obstaclePlacements.PlaceObstacles());

			yield return new WaitForFixedUpdate();
			yield return spriteOrderManager.UpdateOrderZ();
			spriteOrderManager.UpdatePlayerOrderZ();
			
			yield return new WaitForFixedUpdate();

			pathFind.SortSmoothPath();

			pathFind.ClearSafePath();

			
			pathFind.ClearEndTile();

			// Powerup and missing-item spawns are skipped in the section right after a special
			// one; the flag is then cleared so the next section gets them.
			if (this.isSpecialSectionActive == false)
			{
				if (countSectionsGenerated > 0)
				{
					pathFind.SetPowerupSpawn();
					pathFind.SetMissingItemSpawn();
				}
				yield return new WaitForFixedUpdate();
			}

			this.isSpecialSectionActive = false;
		}

		// Every branch ends here, before the section count increases and generationBusy is
		// released.
		yield return StartCoroutine(obstaclePlacements.CleanItems());
		this.countSectionsGenerated += 1;
		yield return new WaitForFixedUpdate();
		generationBusy = false;
	}

	public void SetStartPath()
	{
		pathFind.SetPath();
	}

	private void removeFromList(List<FloorTile> list, FloorTile t)
	{
		try
		{
			// List.Remove returns false when the tile is absent, so tiles missing from some lists
			// are tolerated.
			list.Remove(t);
		}
		catch
		{
		    Debug.Log("Error check");
		}
	}

	private void removeFromList(List<TileAdjusterPoint> list, TileAdjusterPoint t)
	{
		if(list.Contains(t))
		{
		    list.Remove(t);
		}
	}

	private IEnumerator AdjustLevelDifficulty()
	{
		yield return new WaitForFixedUpdate();


		// Example: 850 tiles cleared is not below 800 but is below 1500, so Stage4.
		if(_player.tilesCleared < 5)
		{
			Global.difficulty = Global.LevelDifficulty.Stage1;
		}
		else if (_player.tilesCleared < 200)
		{
			Global.difficulty = Global.LevelDifficulty.Stage2;
		}
		else if (_player.tilesCleared < 800)
		{
			Global.difficulty = Global.LevelDifficulty.Stage3;
		}
		else if (_player.tilesCleared < 1500)
		{
			Global.difficulty = Global.LevelDifficulty.Stage4;
		}
		else 
		{
			Global.difficulty = Global.LevelDifficulty.Stage5;
		}

		// Saved before the width is reassigned below; TryTeamworkPowerup reads it.
		adjuster.safePathWidthPrevious = adjuster.safePathWidth;

		int turnAwayFromEdge = 0;


		if(adjuster.pathDirectionTypeLastUsed == Global.SafePathType.Right)
		{
			// Random.Range(0, 100) > 50 holds for 49 of 100 values, so the first option is
			// slightly less likely.
			adjuster.pathType = Random.Range(0, 100) > 50 ? Global.SafePathType.Center : Global.SafePathType.Right;
		}
		else if(adjuster.pathDirectionTypeLastUsed == Global.SafePathType.Center)
		{
			adjuster.pathType = Random.Range(0, 100) > 50 ? Global.SafePathType.Left : Global.SafePathType.Right;
		}
		else
		{
			adjuster.pathType = RandomEnumValue<Global.SafePathType>();
		}

		if(Global.theme == Global.Theme.CityToPark || Global.theme == Global.Theme.ParkToCity)
		{
			adjuster.pathType = Global.SafePathType.Up;
		}


		// Only Center and Right are recorded, so after Left or Up the earlier Center or Right
		// still steers the next choice.
		if(adjuster.pathType == Global.SafePathType.Center || adjuster.pathType == Global.SafePathType.Right)
		{
			adjuster.pathDirectionTypeLastUsed = adjuster.pathType;
		}

		// Edge override: a left end at mapX 4 or less forces Right, and a right end within 4 of
		// widthSection forces Left. The right check runs second, so it wins if both apply. Either
		// case adds 2 rows to the section height.
		if(adjuster.pathLeft.floortile != null)
		{
			if(adjuster.pathLeft.floortile.mapX <= 4)
			{
				turnAwayFromEdge = 2;
				adjuster.pathType = Global.SafePathType.Right;
			}
		}

		if(adjuster.pathRight.floortile != null)
		{
			if(adjuster.pathRight.floortile.mapX >= adjuster.widthSection-4)
			{
				turnAwayFromEdge = 2;
				adjuster.pathType = Global.SafePathType.Left;
			}
		}


		// Each stage sets path width, camera zoom and section height range; higher stages narrow
		// the path and zoom out.
		switch (Global.difficulty)
		{			
		    case Global.LevelDifficulty.Stage1:
		        adjuster.safePathWidth = 8;	

				camControl.SmoothZoomTo(6f, true);

				setSectionSize(6,8,turnAwayFromEdge);
                break;
			
			case Global.LevelDifficulty.Stage2:
		        adjuster.safePathWidth = 7;	

				camControl.SmoothZoomTo(8f, true);

				setSectionSize(6,8,turnAwayFromEdge);
			break;
			case Global.LevelDifficulty.Stage3:
		        adjuster.safePathWidth = 5;	

				camControl.SmoothZoomTo(8.4f, true);

				setSectionSize(4,8,turnAwayFromEdge);
			break;

			case Global.LevelDifficulty.Stage4:
		        adjuster.safePathWidth = 4;	

				camControl.SmoothZoomTo(8.6f, true);

				setSectionSize(4,6,turnAwayFromEdge);
			break;

			case Global.LevelDifficulty.Stage5:
		        // A width of 2 or less resets to 4; otherwise it is drawn from 2 to 6, or shrinks
		        // by one during theme transitions.
		        adjuster.safePathWidth = adjuster.safePathWidth <= 2 ? 4 : setSafePathWidth(2, 6);	

				camControl.SmoothZoomTo(8.8f, true);

				if(adjuster.safePathWidth <= 3)
				{
					setSectionSize(4,6,turnAwayFromEdge);
				}
				else
				{
					setSectionSize(6,8,turnAwayFromEdge);
				}

			break;


		}
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so the +1 makes rangeEnd reachable.
	/// During transitions the width instead drops by 1, clamped to 2..10.
	/// </summary>
	private int setSafePathWidth(int rangeStart, int rangeEnd)
	{
		if(Global.theme == Global.Theme.CityToPark || Global.theme == Global.Theme.ParkToCity)
		{
			return Mathf.Clamp(adjuster.safePathWidth-1,2,10);
		}

		return Random.Range(rangeStart, rangeEnd + 1);
	
	}

	/// <summary>
	/// Height is a random value in the range plus minimum; for example, (4, 6, 2) gives 6 to 8.
	/// Transition themes always use height 2 and ignore minimum.
	/// </summary>
	private void setSectionSize(int rangeStart, int rangeEnd, int minimum = 0)
	{
		if(Global.theme == Global.Theme.CityToPark || Global.theme == Global.Theme.ParkToCity)
		{
			adjuster.setSectionSize(adjuster.widthSection, 2);
		}
		else
		{
			int max = Random.Range(rangeStart, rangeEnd + 1);
			adjuster.setSectionSize(adjuster.widthSection, max+minimum);
		}

	}


	private Coroutine AdjustCustomCo()
	{
		return StartCoroutine(setWallsForPreTheme());
	}

	private IEnumerator setWallsForPreTheme()
	{
		yield return new WaitForFixedUpdate();
		if(Global.theme == Global.Theme.CityToPark || Global.theme == Global.Theme.ParkToCity)
		{

			if(Global.theme == Global.Theme.CityToPark)
			{
				// CityToPark walls off the first row and ParkToCity walls off the last row, using
				// only the non-safe tiles.
				_tempTileList.AddRange(_tileManager.tilesAddOnNew.Where(x => x.mapY == 0 && x.type != Global.FloorTileType.Safe));
			}
			else
			{
				_tempInt = _tileManager.tilesAddOnNew.Max(x => x.mapY);
				
				_tempTileList.AddRange(_tileManager.tilesAddOnNew.Where(x => x.mapY == _tempInt && !(x.type == Global.FloorTileType.Safe)));
			}

			// The gate tiles are the non-safe tiles closest to the path on each side: the highest
			// mapX on the left and the lowest on the right.
			_tempTileLeft = _tempTileList.Where(x => x.isOnLeftSide).OrderByDescending(x => x.mapX).FirstOrDefault();
			_tempTileRight = _tempTileList.Where(x => !x.isOnLeftSide).OrderBy(x => x.mapX).FirstOrDefault();
			
			if(Global.theme == Global.Theme.CityToPark)
			{
				_tempTileLeft.SpawnGateDown();
				_tempTileRight.SpawnGateDown();
			}
			else
			{
				_tempTileLeft.SpawnGateUp();
				_tempTileRight.SpawnGateUp();
			}

			foreach(FloorTile t in _tempTileList)
			{
			    t.SpawnWall();
			}

			_tempTileList.Clear();
			_tempTileLeft = null;
			_tempTileRight = null;
		}
	}



	static T RandomEnumValue<T> ()
	{
		var v = System.Enum.GetValues (typeof (T));
		// A new System.Random is created on each call, and every enum value is equally likely.
		return (T) v.GetValue (new System.Random ().Next(v.Length));
	}
	
	/// <summary>
	/// Odd values are rounded up; for example, 5 becomes 6 and -3 becomes -2.
	/// </summary>
	private int nearestEven(int to)
	{
		return to % 2 == 0 ?  to : to + 1;
	}
		
}

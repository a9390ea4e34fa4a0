/*
 * Places obstacles on floor tiles for each section and removes items that break placement rules.
 * PlaceObstacles takes free safe add-on tiles and spawns static and then dynamic items, with
 * spacing and chance set by difficulty. PlaceBoundryItems fills boundary tiles with both spacing
 * and chance ignored. PlaceItemsCo keeps _count, _allSpawned and _tempSpawnedOnePerSectionList in
 * fields, so runs must not overlap; both callers wait for each run. Repeats of an item whose
 * consecutiveAllowed is false are removed after each run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class TileObstaclePlacements : MonoBehaviour {
	
	public static TileObstaclePlacements instance;
	private FloorTileManager 							_tileManager;

	public FTGameplay firsttime;

	private List<FloorTileSpawnItem>					_tempSpawnedOnePerSectionList = new List<FloorTileSpawnItem> ();
	private List<FloorTileSpawnItem>					_allSpawned = new List<FloorTileSpawnItem>();
	private List<FloorTile>								_tilesForObstacles = new List<FloorTile>();
	public List<FloorTileSpawnItem>						obstaclesSpawned = new List<FloorTileSpawnItem>();
	/// <summary>
	/// checkToDisableBelowPlayerYObstacles loops over a copy so it can remove entries from this
	/// list during the loop.
	/// </summary>
	public List<FloorTileSpawnItem>						obstaclesToDisableBelowPlayerY = new List<FloorTileSpawnItem>();
	private List<FloorTileSpawnItem>					_obstaclesToDisableBelowPlayerY = new List<FloorTileSpawnItem>();
	public TileAdjusterManager 							adjuster;

	private Player 										_player;

	private FloorTileSpawnItem							_currentItemSpawnedRef;

	/// <summary>
	/// A tile is considered only when its index in the list is a multiple of tileInterater (1 means
	/// every tile); spawnChangeOf100 is the percent chance per considered tile.
	/// </summary>
	int tileInterater = 1;
	int spawnChangeOf100 = 10;
	int _count;

	void Awake () {
		instance = this;
	}

	void OnEnable () {
		if(_tileManager == null) {
		_tileManager = FloorTileManager.instance;
		}
	}

	/// <summary>
	/// Does nothing during first-time gameplay. Disables items at or below the player's world row,
	/// except those in the player's own column.
	/// </summary>
	public void checkToDisableBelowPlayerYObstacles () {
		if(firsttime.FirstTimeActive) return;
		_obstaclesToDisableBelowPlayerY.Clear();
		_obstaclesToDisableBelowPlayerY.AddRange(obstaclesToDisableBelowPlayerY);
		_player = Global.ActivePlayer;
		
		foreach(FloorTileSpawnItem s in _obstaclesToDisableBelowPlayerY) {
			if(s.attachedTile != null && s.attachedTile.mapX != _player.currentTile.mapX && s.attachedTile.mapWorldY <= _player.currentTile.mapWorldY) {
				s.attachedTile.DespawnObstacle(false, false, true);
				s.gameObject.SetActive(false);
				obstaclesToDisableBelowPlayerY.Remove(s);
			}
		}
	}

	/// <summary>
	/// Random.Range with ints excludes the maximum: Stage1 gives 4 to 6, Stage2 4 to 5, Stage3 3 to
	/// 4, Stage4 1 to 3. Any other difficulty keeps the previous values.
	/// </summary>
	private void AdjustSpawnDifficulty () {
		switch(Global.difficulty) {
			case Global.LevelDifficulty.Stage1: {
				tileInterater = UnityEngine.Random.Range(4,7);
				spawnChangeOf100 = 10;
				break;
			}
			case Global.LevelDifficulty.Stage2: {
				tileInterater = UnityEngine.Random.Range(4,6);
				spawnChangeOf100 = 30;
				break;
			}
			case Global.LevelDifficulty.Stage3: {
				tileInterater = UnityEngine.Random.Range(3,5);
				spawnChangeOf100 = 60;
				break;
			}
			case Global.LevelDifficulty.Stage4: {
				tileInterater = UnityEngine.Random.Range(1,4);
				spawnChangeOf100 = 80;
				break;
			}
			case Global.LevelDifficulty.Stage5: {
				tileInterater = 1;
				spawnChangeOf100 = 100;
				break;
			}
		}
	}

	public IEnumerator PlaceObstacles () {
		obstaclesSpawned.Clear();
		AdjustSpawnDifficulty();
		_tilesForObstacles.Clear();
		// Special sections get no regular obstacles; the bottom two rows and reserved tiles are
		// left out.
		if(!adjuster.actions.isSpecialSectionActive) {
			_tilesForObstacles = _tileManager.safeTilesAddOnNew.Where(x => x.mapY >= 2 && x.isUsedBySpawn == false && x.isUsedBySpawnRef == null).ToList();
			yield return StartCoroutine (PlaceItemsCo(_tilesForObstacles, Global.ObstacleType.Static));
			yield return StartCoroutine (PlaceItemsCo(_tilesForObstacles, Global.ObstacleType.Dynamic));
		}
	}

	public void PlaceItems (List<FloorTile> list, Global.ObstacleType type, bool ignoreChance = false, bool ignoreIterator = false) {
		StartCoroutine (PlaceItemsCo(list, type, ignoreChance, ignoreIterator));
	}

	/// <summary>
	/// The Static pass always runs. A normal section then adds DynamicBoundry and
	/// StaticBoundrySmall, while a special section runs Static a second time.
	/// </summary>
	public IEnumerator PlaceBoundryItems (List<FloorTile> list) {
		yield return PlaceItemsCo (list, Global.ObstacleType.Static, true, true);
		yield return new WaitForFixedUpdate();
		if(!adjuster.actions.isSpecialSectionActive) {
			yield return PlaceItemsCo (list, Global.ObstacleType.DynamicBoundry, true, true);
			yield return PlaceItemsCo (list, Global.ObstacleType.StaticBoundrySmall, true, true);
		}
		else {
			yield return PlaceItemsCo (list, Global.ObstacleType.Static, true, true);
		}
	}

	/// <summary>
	/// _count counts every tile in the list, skipped ones included, so spacing follows list
	/// position. With tileInterater 4, only indices 0, 4, 8 and so on can spawn, and only if the
	/// tile is free and the chance roll passes.
	/// </summary>
	private IEnumerator PlaceItemsCo (List<FloorTile> list, Global.ObstacleType type, bool ignoreChance = false, bool ignoreIterator = false) {
		_count = 0;
		_tempSpawnedOnePerSectionList.Clear();
		_allSpawned.Clear();
		foreach(FloorTile t in list) {
			if(t.isUsedBySpawn == false && t.isUsedBySpawnRef == null && t.isSafe == false && t.tileSpawner.currentSpawnedRef == null && t.tileSpawner.currentSpawnedItemFromPool == null) {
				if(ignoreIterator || tileInterater == 1 || _count % tileInterater == 0) {
					if(ignoreChance || UnityEngine.Random.Range(0, 100) < spawnChangeOf100 ) {
						_currentItemSpawnedRef = null;
						_currentItemSpawnedRef = t.SetSpawnAllowed(true, true, type, false, false);
						
						if(_currentItemSpawnedRef != null) {
							_allSpawned.Add(_currentItemSpawnedRef);
							// The first item with a given friendlyName stays; later copies spawned
							// in this run are flagged for removal.
							if(!_currentItemSpawnedRef.consecutiveAllowed && _allSpawned.Where(x => x.friendlyName == _currentItemSpawnedRef.friendlyName).Count() > 1) {
								_tempSpawnedOnePerSectionList.Add(_currentItemSpawnedRef);
							}
						}
					}
				}
			}
			_count++;
		}
		yield return StartCoroutine(removeNonConsecutiveCo());
		yield return new WaitForFixedUpdate();
	}

	public IEnumerator CleanItems () {
		yield return StartCoroutine(removeBrokenLinkedObstacles (obstaclesSpawned));
		yield return new WaitForFixedUpdate();
	}
	
	/// <summary>
	/// Waits a fixed update, then despawns each flagged item. If its tile is Safe, the tile is also
	/// force-despawned and SetElevatedTile(false, true) is called.
	/// </summary>
	private IEnumerator removeNonConsecutiveCo () {
		yield return new WaitForFixedUpdate();
	foreach(FloorTileSpawnItem s in _tempSpawnedOnePerSectionList) {
			if(s.attachedTile != null && s.attachedTile.tileSpawner != null) {
				if(s.attachedTile.type == Global.FloorTileType.Safe) {
					s.attachedTile.ForceDespawn(false, false, false, false);
						s.attachedTile.SetElevatedTile(false, true);
				}
				s.attachedTile.DespawnObstacle(false, true, false);
			}
		}
	}

	/// <summary>
	/// Only items marked allowedForCleanUp are checked. An item is disabled if its tile lost its
	/// isUsedBySpawnRef, or if the tile's spawner now holds an item with a different friendlyName.
	/// </summary>
	private IEnumerator removeBrokenLinkedObstacles (List<FloorTileSpawnItem> list) {
		yield return new WaitForFixedUpdate();
		foreach(FloorTileSpawnItem s in list) {
			if(s.allowedForCleanUp && s.attachedTile != null) {
				if(s.attachedTile.isUsedBySpawnRef == null) {
					if(s.attachedTile.type == Global.FloorTileType.Safe) {
						s.attachedTile.tileSpawner.ResetSpawning();
						s.attachedTile.SetElevatedTile(false, true);
					}
					s.gameObject.SetActive(false);
				}
				if(s.attachedTile.isUsedBySpawnRef != null && !s.attachedTile.isUsedBySpawnRef.gameObject.activeInHierarchy && s.attachedTile.type == Global.FloorTileType.Safe) {
					s.attachedTile.SetElevatedTile(false, true);
				}
				if(s.attachedTile.tileSpawner.currentSpawnedItemFromPool != null && s.friendlyName != s.attachedTile.tileSpawner.currentSpawnedItemFromPool.friendlyName) {
					s.attachedTile.tileSpawner.ResetSpawning();
					s.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Picks one of the values from Enum.GetValues at random, using a new System.Random on each
	/// call.
	/// </summary>
	public static T RandomEnumValue<T> ()
	{
		var v = Enum.GetValues (typeof (T));
		return (T) v.GetValue (new System.Random().Next(v.Length));
	}
}

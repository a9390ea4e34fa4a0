/*
 * Controls one grid tile of the scrolling floor: whether it can be walked on, its flat or raised
 * look, its theme and highlight colours, its glow effects, and the single obstacle its
 * FloorTileSpawner places on it. Callers first claim a tile with SetSpawnAllowed. ApplySpawn then
 * asks the spawner for an item, and for Safe tiles it also records that item in
 * TileObstaclePlacements. The despawn methods hand removal back to the spawner and restore theme
 * colours. SetType, setThemeColor and OverrideColor share the cached _color, _colorSide and
 * _ColorOverride, so an override colour stays until a forced recolour or a despawn clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using static Global;
using Assets._Project.Code.Scripts.GamePlaySound;

public class FloorTile : MonoBehaviour {
	public FloorTileType type;
	public ObstacleType obstacleType;

	[Header("----------------")]
	public Global.Theme tileTheme;

	[Header("----------------")]
	public GameObject effectGlow;

	public GameObject effectTileGlow;

	public GameObject effectTileGlowStatic;

	public GameObject effectDespawn;

	[Header("----------------")]
	public SpriteRenderer normal;
	public SpriteRenderer topSprite;
	public SpriteRenderer sides;
	
	public Sprite tileNormal;
	public Sprite tileGrass;

	public bool spawnAllowed;
	public bool isUsedBySpawn;

	public Transform isUsedBySpawnRef;

	[Header("----------------")]
	public Color ColorNormal = new Color();
	public Color ColorBoundry = new Color();
	public Color ColorStageBoundry = new Color();
	public Color ColorHighlight = new Color();
    public Color ColorSide = new Color();

	/// <summary>
	/// Colour the flat sprite is meant to show; Highlight flashes only while the sprite still shows
	/// exactly this colour.
	/// </summary>
	private Color _color;
	private Color _colorSide;

	private Color _highlightColor;

	public bool isWalkable = true;
	public bool isOnLeftSide = true;

	public int mapX;
	public int mapY;
	public int mapWorldX;
	public int mapWorldY;

	public bool isSafe;

	public SafePathType pathDirection = SafePathType.Up;

	public bool isElevated = false;


	/// <summary>
	/// Set by OverrideColor; while true, unforced setThemeColor calls keep _color instead of
	/// choosing it by tile type.
	/// </summary>
	private bool _ColorOverride = false;

	public FloorTileSpawner tileSpawner;

	private FloorTileManager _tileManager;

	/// <summary>
	/// Negative offset used by CheckToDespawn: a tile counts as left behind once it is more than 15
	/// units below the player.
	/// </summary>
	private float _distanceLimitFromPlayer = -15f;

	/// <summary>
	/// Item the spawner returned for this tile; ApplySpawn spawns only while this is null, so each
	/// claim yields at most one item.
	/// </summary>
	private FloorTileSpawnItem _spawned;


	/// <summary>
	/// False until apply has run once, which makes the first SetType apply even when the type is
	/// unchanged.
	/// </summary>
	private bool _initialSet = false;
	private bool _initialSetHighlight = false;

	// used when an obstacle despawns, to ensure it doesnt rely on its default theme
	private Theme _prevTheme = Theme.Park;
	/// <summary>
	/// Hero whose highlight colour is cached; setHighlightColor reparses only when the hero
	/// changes.
	/// </summary>
	private Global.Hero _prevHero = Global.Hero.Catboy;
	private TileObstaclePlacements _placements;

	public bool makesPlayerLose = false;

	public bool customSpawnAllowed = true;

	public bool TeamworkPowerupBarrier;
	public bool TeamworkPowerupToActivate;
    public bool TeamworkPowerupFinishTile;

	/// <summary>
	/// Tiles that SetMakePlayerLose flags together; filled by SetMakePlayerLoseTiles and emptied on
	/// despawn.
	/// </summary>
	public List<FloorTile> dynamicTiles = new List<FloorTile>();

	/// <summary>
	/// Caches the spawner and the two singletons, then forces an initial Safe setup; SetType runs
	/// apply here because _initialSet is still false.
	/// </summary>
	void Awake()
	{
		tileSpawner = GetComponent<FloorTileSpawner>();

		if(_tileManager == null) 
		{
			_tileManager = FloorTileManager.instance;
		}

		if(_placements== null)
		{
			_placements = TileObstaclePlacements.instance;
		}

        SetType(FloorTileType.Safe);
	}

	/// <summary>
	/// Drops the item reference and resets the spawner on every enable, so a reused tile starts
	/// with no claimed obstacle.
	/// </summary>
	void OnEnable() {
        _spawned = null;

		tileSpawner.ResetSpawning();
	}

	/// <summary>
	/// Clears the per-use claim flags; apply() runs without a theme pass, so it only refreshes
	/// walkability and elevation when no colour has been set.
	/// </summary>
	void OnSpawned() 
	{
		_spawned = null;
		spawnAllowed = false;
		isUsedBySpawn = false;
		makesPlayerLose = false;

		if(_color == Color.clear)
		{
			apply();
		}

	}

	/// <summary>
	/// Returns the tile to a plain Safe state: obstacle removed, effects off, elevation and grass
	/// sprite undone, and teamwork marks and custom-spawn permission reset. ForceDespawn runs
	/// before the override flag is cleared here, so it can still see the flag and recolour.
	/// </summary>
	void OnDespawned()
	{
		isSafe = false;
		ForceDespawn();
		_ColorOverride = false;
		spawnAllowed = false;
        TeamworkPowerupToActivate = false;
		TeamworkPowerupBarrier = false;
		TeamworkPowerupFinishTile = false;
		effectTileGlowStatic.SetActive(false);

		if(isElevated) SetElevatedTile(false);

		isUsedBySpawnRef = null;

		effectGlow.SetActive(false);

		SetType(FloorTileType.Safe);

		customSpawnAllowed = true;

		dynamicTiles.Clear();

		//despawn grass effects
		if(topSprite.sprite != tileNormal)
		{
			topSprite.sprite = tileNormal;
		}
	}

	/// <summary>
	/// Claims the tile for an obstacle of the given type. forceSpawn first wipes any earlier claim
	/// so the guards below pass; otherwise a tile that is already claimed or used by a spawn
	/// returns null unchanged. With v false nothing is claimed. An item is returned only when v and
	/// autoSpawn are both true and ApplySpawn produces one.
	/// </summary>
	public FloorTileSpawnItem SetSpawnAllowed(bool v, bool autoSpawn = false, ObstacleType type = ObstacleType.Static, bool forceSpawn = false, bool doApply = false)
	{
		if(forceSpawn == true)
		{
			tileSpawner.ResetSpawning();
			spawnAllowed = false;
			isUsedBySpawn = false;
			obstacleType = type;
			_spawned = null;
		}

		if (isUsedBySpawn)
		{
            return null;
		}

		if (spawnAllowed) return null;

		if (v == true)
		{
			spawnAllowed = v;

            obstacleType = type;

			if(doApply)
			{
				apply();
			}

			if(autoSpawn == true)
			{
				return ApplySpawn();
			}
		}

		return null;
	}

	/// <summary>
	/// Spawns the claimed obstacle at most once and returns it; teamwork tiles always get null.
	/// </summary>
	public FloorTileSpawnItem ApplySpawn()
	{
		// return if teamwork tile
		if(TeamworkPowerupBarrier || TeamworkPowerupToActivate)
		{
			// barrier already spawned
			return null;
		}
		
		if(spawnAllowed == true && _spawned == null)
		{
			_spawned = tileSpawner.Spawn();
		}

		// If the spawner yields nothing, the claim is released so the tile can be claimed again.
		if(_spawned == null)
		{
			tileSpawner.ResetSpawning();
			spawnAllowed = false;
			isUsedBySpawn = false;
		}

		// Only obstacles on Safe tiles are recorded in the shared placement list.
		if(_spawned != null && type == FloorTileType.Safe)
		{
			_placements.obstaclesSpawned.Add(_spawned);
		}

		return _spawned;
	}

	/// <summary>
	/// Sets walkability from the type. Both boundary types become raised and unwalkable, while Safe
	/// only becomes walkable and does not lower a raised tile. With applyTheme it recolours first.
	/// </summary>
	void apply(bool applyTheme = false)
	{
		if(applyTheme) setThemeColor();

		switch(type)
		{
		case FloorTileType.StageBoundry:
			isWalkable = false;
			SetElevatedTile(true);
			break;
		case FloorTileType.Boundry:
			isWalkable = false;
			SetElevatedTile(true);
			break;
		case FloorTileType.Safe:
			isWalkable = true;
			break;
		}

		_initialSet = true;
	}

	public void setThemeColor(bool forced = false)
	{
		// The palette is reparsed only when the theme has changed since the last call or when
		// forced. _prevTheme starts as Park, so the first unforced call under a park theme keeps
		// the Inspector colours. Themes not listed keep the current palette.
		if (forced || _prevTheme != tileTheme)
		{
			switch (tileTheme)
			{
				case Theme.City:

					ColorUtility.TryParseHtmlString("#c0b7e5", out ColorBoundry);
					ColorUtility.TryParseHtmlString("#384ca0", out ColorNormal);
					
					ColorUtility.TryParseHtmlString("#726bbb", out ColorSide);
					
					break;
				case Theme.Park:
				case Theme.CityToPark:
				case Theme.ParkToCity:

					ColorUtility.TryParseHtmlString("#344e46", out ColorBoundry);
					ColorUtility.TryParseHtmlString("#579f7c", out ColorNormal);
					
					ColorUtility.TryParseHtmlString("#926c61", out ColorSide);

					break;
				default:
					break;
			}

			_prevTheme = tileTheme;
		}

		// An override colour survives unforced calls; either way normal.color is written below, so
		// it shows the override when one is set.
		if (forced || !_ColorOverride)
		{
			switch(type)
			{
			// The stage boundary colour is never parsed here and comes only from the Inspector.
			case FloorTileType.StageBoundry:
				_color = ColorStageBoundry;
				_colorSide = ColorSide;
				break;
			case FloorTileType.Boundry:
				_color = ColorBoundry;
				_colorSide = ColorSide;
				break;
			case FloorTileType.Safe:
				_color = ColorNormal;
				_colorSide = ColorSide;
				break;
			}
		}

		normal.color = _color;
	}

	/// <summary>
	/// Reads the global theme on every call, but reapplies walkability and colours only on a type
	/// change or the first call.
	/// </summary>
	public void SetType(FloorTileType newType)
	{
		tileTheme = Global.theme;
		
		setThemeColor();

		if(newType != type || _initialSet == false)
		{
			type = newType;
			
			apply(true);
		}		
	}

	/// <summary>
	/// Example: a tile at y 10 with the player at y 26 gives -16, which is below -15, so this
	/// returns true; with the player at y 24 it gives -14 and returns false.
	/// </summary>
	public bool CheckToDespawn(float playerY)
	{
		return transform.position.y - playerY < _distanceLimitFromPlayer;
	}

	/// <summary>
	/// Marks the colour as overridden so theme passes keep it. A raised tile with its top visible
	/// gets the colour on its top and sides; otherwise the flat sprite gets it.
	/// </summary>
	public void OverrideColor(Color c)
	{
		_ColorOverride = true;

		_color = c;

		if(isElevated && topSprite.gameObject.activeSelf)
		{
			sides.color = _color;
			topSprite.color = _color;
			return;
		}

		normal.color = _color;
	}

	/// <summary>
	/// Swaps the flat sprite for the raised top and sides. By default the raised tile takes the
	/// boundary palette; with forceBoundryColor false it keeps the cached colours. Park-based
	/// themes give the top a grass sprite, which lowering does not undo; OnDespawned restores it.
	/// </summary>
	public void SetElevatedTile(bool enable = true, bool forceBoundryColor = true)
	{
		isElevated = enable;

		normal.gameObject.SetActive(!enable);
		sides.gameObject.SetActive(enable);
		topSprite.gameObject.SetActive(enable);

		if(enable == true)
		{
			if(forceBoundryColor)
			{
				_color = ColorBoundry;
				_colorSide = ColorSide;
			}
			
			sides.color = _colorSide;
			topSprite.color = _color;
			
			//change the boundry tile if theme is park
			if (tileTheme == Theme.Park || tileTheme == Theme.CityToPark || tileTheme == Theme.ParkToCity)
			{
				topSprite.sprite = tileGrass;
			}
		}
	}

	/// <summary>
	/// Marks the tile as part of the safe path. With despawnObstacle, only an obstacle that is not
	/// safe-path friendly is affected: it is removed and the tile lowered unless it despawns itself
	/// on disable, and in both cases the theme colours are forced back.
	/// </summary>
	public void SetIsSafe(bool despawnObstacle)
	{
		if(TeamworkPowerupBarrier || TeamworkPowerupToActivate)
		{
			// barrier already spawned
			return;
		}
		
		isSafe = true;

		if(despawnObstacle)
		{
            //check if obstacle is safepath friendly
            if(tileSpawner.currentSpawnedItem != null && tileSpawner.currentSpawnedItem.isSafePathFriendly == false)
            {
				if(tileSpawner.currentSpawnedItem.despawnOnlyOnDisable == false)
				{
					_spawned = null;
					tileSpawner.despawnExisting();

					SetElevatedTile(false, true);
				}

                _ColorOverride = false;
                setThemeColor(true);
			}

		}
	}

	/// <summary>
	/// Removes the tile's obstacle, or only its obstacle part with despawnObstacleOnly, after
	/// restoring theme colours and clearing any override. A Dynamic obstacle is removed fully when
	/// includeDynamicObstacles is set, even if only the obstacle part was asked for.
	/// </summary>
	public void ForceDespawn(
		bool despawnObstacleOnly = false, 
		bool includeDynamicObstacles = false, 
		bool enableGlow = false,
		bool enableDespawnEffect = false
	)
	{
		//must be called first
		if(_ColorOverride)
		{
			setThemeColor(true);
		}

		_ColorOverride = false;		

		if(enableGlow) EnableGlowEffect();

		if(enableDespawnEffect) 
		{
			EnableDespawnEffect();
		}
		
		effectTileGlowStatic.SetActive(false);

		if(despawnObstacleOnly)
		{
			tileSpawner.despawnExistingObstacleOnly();
		}
		else
		{
			_spawned = null;
			tileSpawner.despawnExisting();
		}

		if(includeDynamicObstacles == true && obstacleType == ObstacleType.Dynamic)
		{
			_spawned = null;
			tileSpawner.despawnExisting();
		}
	}

	/// <summary>
	/// Works like ForceDespawn, but by default reruns apply and leaves an item flagged
	/// despawnOnlyOnDisable in place; with no current item it still tells the spawner to clear.
	/// </summary>
	public void DespawnObstacle(bool enableGlow = false, bool doApplyTheme = true, bool enableDespawnEffect = false)
	{
		if(_ColorOverride)
		{
			setThemeColor(true);
		}

		_ColorOverride = false;		

		if(enableGlow) EnableGlowEffect();
		
		if(enableDespawnEffect) EnableDespawnEffect();
		
		effectTileGlowStatic.SetActive(false);
		
		if(doApplyTheme)
		{
			apply();
		}

		// despawn only if the obstacle will not despawn on its own on disable(for example, fan)
		// NO DOUBLE DESPAWNING
		if(tileSpawner.currentSpawnedItem != null)
		{
			if(tileSpawner.currentSpawnedItem.despawnOnlyOnDisable == false)
			{
				_spawned = null;
				tileSpawner.despawnExisting();
			}
		} else
		{
			_spawned = null;
			tileSpawner.despawnExisting();
		}
	}

	/// <summary>
	/// Flashes the hero's highlight colour, then tweens back to _color over one second. The flash
	/// is skipped unless the sprite shows exactly _color, so a call while the tween is still
	/// running does nothing.
	/// </summary>
	public void Highlight()
	{
		setHighlightColor();

		if(_color == normal.color)
		{
			normal.color = _highlightColor;
			LeanTween.color(normal.gameObject, _color, 1);
		}		
	}

	private void setHighlightColor()
	{
		// The colour is parsed once per hero change; any other hero gets the same colour as
		// Catboy.
		if (_prevHero != Global.hero || !_initialSetHighlight)
		{
			switch (Global.hero)
			{
				case Global.Hero.Catboy:
					ColorUtility.TryParseHtmlString("#78D1EEFF", out ColorHighlight);
					break;

				case Global.Hero.Owlette:
					ColorUtility.TryParseHtmlString("#c71c28FF", out ColorHighlight);
					break;

				case Global.Hero.Gekko:
					ColorUtility.TryParseHtmlString("#2f8237FF", out ColorHighlight);
					break;

				default:
					ColorUtility.TryParseHtmlString("#78D1EEFF", out ColorHighlight);
					break;
			}

			_prevHero = Global.hero;
			_highlightColor = ColorHighlight;
			_initialSetHighlight = true;
		}
	}

	/// <summary>
	/// Glow shows only on tiles that a spawn has referenced through isUsedBySpawnRef.
	/// </summary>
	public void EnableGlowEffect()
	{
		if (isUsedBySpawnRef != null)
		{
			effectGlow.SetActive(true);
		}
	}

	public void EnableTileGlowEffect()
	{
		effectTileGlow.SetActive(true);
	}

	public void EnableTileGlowEffectStatic(bool v = true)
	{
        effectTileGlowStatic.SetActive(v);
	}

	public void EnableDespawnEffect()
	{
	}

	public void SetMakePlayerLoseTiles(List<FloorTile> tiles)
	{
		dynamicTiles.Clear();
		dynamicTiles.AddRange(tiles);
	}

	/// <summary>
	/// Enabling flags every tile in the group and kills the active player if it is standing on one
	/// of them; disabling clears the flags. An empty group does nothing.
	/// </summary>
	public void SetMakePlayerLose(bool enable)
	{
		if(dynamicTiles.Count > 0)
		{
			if(enable)
			{
				foreach(var t in dynamicTiles)
				{
					t.makesPlayerLose = true;

					if(Global.ActivePlayer.currentTile == t)
					{
						Global.ActivePlayer.SetAlive(false);
					}
				}

				return;
			}

			foreach(var t in dynamicTiles)
			{
				t.makesPlayerLose = false;
			}
		}
	}

	//for dynamic spawn only
	public void SpawnGateUp()
	{
		// Each custom spawn uses up customSpawnAllowed, so a tile gets one gate or wall until
		// OnDespawned resets the flag; the gate side follows isOnLeftSide.
		if(customSpawnAllowed == false) return;

		tileSpawner.SpawnChosen(isOnLeftSide ? tileSpawner.GateLeftUp : tileSpawner.GateRightUp);
		customSpawnAllowed = false;
	}

	//for dynamic spawn only
	public void SpawnGateDown()
	{
		if(customSpawnAllowed == false) return;

		tileSpawner.SpawnChosen(isOnLeftSide ? tileSpawner.GateLeftDown : tileSpawner.GateRightDown);
		customSpawnAllowed = false;

	}

	//for dynamic spawn only
	public void SpawnWall()
	{
		if(customSpawnAllowed == false) return;

		tileSpawner.SpawnChosen(tileSpawner.Wall);
		customSpawnAllowed = false;
	}

	//for teamwork powerup spawn only
	public void SetActivateTeamworkPowerup()
	{
		//only change safe tiles, should be already not be trampled upon(safety check)
		if(type == FloorTileType.Safe)
		{
			// Forces a fresh TeamworkPowerup claim and spawn, then sets the flags. The order
			// matters because ApplySpawn refuses once TeamworkPowerupToActivate is set, and
			// isUsedBySpawn then blocks any later unforced claim.
			tileSpawner.ResetSpawning();
			SetSpawnAllowed(true, true, type: ObstacleType.TeamworkPowerup, forceSpawn: true);
			TeamworkPowerupToActivate = true;
			isUsedBySpawn = true;
		}
	}

	//for teamwork powerup spawn only
	public void SetTeamworkPowerupBarrier()
	{
		//only change safe tiles, should be already not be trampled upon(safety check)
		if(type == FloorTileType.Safe)
		{
			// Same order as above with a Barrier spawn; the tile is then raised in the boundary
			// palette and made unwalkable.
			tileSpawner.ResetSpawning();
			SetSpawnAllowed(true, true, type: ObstacleType.Barrier, forceSpawn: true);
			TeamworkPowerupBarrier = true;
			isUsedBySpawn = true;
			SetElevatedTile(true, true);
			isWalkable = false;
		}
	}
}

/*
 * Builds the level from pooled isometric floor tiles one section at a time and marks a winding
 * safe path through each section. Each section is a grid of tiles; two columns of
 * TileAdjusterPoints mark the path's left and right edges. setPointPath then shifts those columns
 * sideways by pathType, setBoundries makes every tile outside them a boundary, and the boundary
 * tiles go to TileObstaclePlacements. Start runs this once; AddNewSection repeats it and starts
 * the new edges from the previous section's pathLeft tile so the path continues. The order
 * matters: points must be linked through pointBelow before setPointPath moves them, and boundaries
 * must be set before setPathStart reads the top row's Safe tiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class TileAdjusterManager : MonoBehaviour {

	/// <summary>
	/// Only the first Awake sets this; a later instance leaves it unchanged.
	/// </summary>
	public static TileAdjusterManager instance;

	private FloorTileManager 				_tileManager;
	public Player 							player;
	public TileAdjusterActions				actions;

	public Transform 						floortileFromPool;
	private RectTransform 					_floortileFromPool;
	public Camera 							cam;
	public PathologicalGames.SpawnPool 		pool;

	public List<FloorTile> 					tileSection = new List<FloorTile> ();

	public TileObstaclePlacements			_obstaclePlacements;

	public TilePoint 						pathLeft;//top left boundry point
	public TilePoint						pathRight;//top right boundry tile

	private FloorTile						_spawned;
	public float 							tileWidth;
	public float 							tileHeight;
	private int 							gridSizeXPadding = 3;
	public Transform 						start;
	public Transform 						end;
	
	//safe pathway variables
	[Range(2,8)]
	public int 								safePathWidth = 2;
	public int 								safePathWidthPrevious = 2;
	public List<TileAdjusterPoint> 			safepathLeft = new List<TileAdjusterPoint>();
	public List<TileAdjusterPoint> 			safepathRight = new List<TileAdjusterPoint>();
	public Global.SafePathType 				pathType = Global.SafePathType.Right;
	public Global.SafePathType 				pathDirectionTypeLastUsed = Global.SafePathType.Right;

	/// <summary>
	/// Rounded up to even; the loops are inclusive, so a section has widthSection + 1 columns and
	/// heightSection + 1 rows (19 becomes 20, giving 21).
	/// </summary>
	public int 								widthSection = 20;
	public int 								heightSection = 20;
	public int 								_currentTileSectionCount;
	/// <summary>
	/// World row where the next section starts, one past the highest mapWorldY generated so far.
	/// </summary>
	private int 							lastTileMapY;
	private TileAdjusterPoint 				_pointForPath;
	
	private List<FloorTile>					_boundryList = new List<FloorTile>();
	private CameraControl 					_camControl;
	private FloorTile						_extraLeftRight;
	
	private Vector3							_tmpV;

	void Awake () {
		if(instance == null) {
			instance = this;
		}
		widthSection = nearestEven(widthSection);
		heightSection = nearestEven(heightSection);
		_floortileFromPool = floortileFromPool.gameObject.GetComponent<RectTransform>();
		// Tile size comes from the pooled prefab's RectTransform and drives setIsometricPosition
		// and setGenerateStartPosition.
		tileWidth = _floortileFromPool.rect.size.x ;
		tileHeight = _floortileFromPool.rect.size.y ;
		_currentTileSectionCount = 0;

		_camControl = cam.GetComponent<CameraControl>();
	}

	void OnEnable () {
		if(_tileManager == null) {
			// Start and AddNewSection use this, so FloorTileManager.instance must already be set
			// when this object is enabled.
			_tileManager = FloorTileManager.instance;
		}
	}
	/// <summary>
	/// Affects only sections generated after the call.
	/// </summary>
	public void setSectionSize (int width, int height) {
		widthSection = nearestEven(width);
		heightSection = nearestEven(height);
	}
	void Start () {
		setGenerateStartPosition();
		// Not awaited, but with isFirstSet true the coroutine never yields, so the whole grid
		// exists before the next line runs.
		StartCoroutine(generateTilesForSection(true));
		_tileManager.UpdateTiles (tileSection, true);
		_tileManager.UpdateTilesAddOn (tileSection, true);

		placePointLinesStart();
		getAndSetPathTilesBelowValue();
		setPointPath();
		setBoundries ();
		setPathStart();

		_tileManager.UpdateSafeTiles ();
		_tileManager.UpdateSafeTilesAddOn ();

		StartCoroutine(setPathTilesSpawnableAndUpdateOrderCo ());

		actions.SetStartPath ();	
	}

	public IEnumerator AddNewSection () {

		// Awaited because later sections may pause between rows.
		yield return StartCoroutine(generateTilesForSection ());
		_tileManager.UpdateTiles (tileSection, false);
		_tileManager.UpdateTilesAddOn (tileSection, true);

		placePointLines();
		getAndSetPathTilesBelowValue();
		setPointPath();
		setBoundries ();
		setPathStart();

		_tileManager.UpdateSafeTiles ();
		_tileManager.UpdateSafeTilesAddOn ();

		yield return StartCoroutine(setPathTilesSpawnableAndUpdateOrderCo ());
	}

	/// <summary>
	/// Fills rows bottom to top. mapX and mapY are local to the section, and mapWorldY adds
	/// lastTileMapY. Once three sections exist, each row spawned above the camera's top edge waits
	/// one fixed update, which spreads the work over frames.
	/// </summary>
	private IEnumerator generateTilesForSection (bool isFirstSet = false) {
		tileSection.Clear();
		_spawned = null;
		for(int height = 0; height <= heightSection; height++) {
				for(int width = 0; width <= widthSection; width++) {
				_spawned = spawnTile();
				_spawned.pathDirection = Global.SafePathType.Up;
				_spawned.mapX = width;
				_spawned.mapWorldX = width;
				_spawned.mapY = height;
				_spawned.mapWorldY = height + lastTileMapY;
				_spawned.transform.position = setIsometricPosition (width, height, tileWidth, tileHeight, start.position); 
				tileSection.Add(_spawned);
			}
			if(!isFirstSet && _currentTileSectionCount >= 3 &&_spawned != null) {
				if(_spawned.transform.position.y > _camControl.TopInView.y) {
					yield return new WaitForFixedUpdate();
				}
			}
		}
		_currentTileSectionCount++;
		
	// For example, heightSection 20 from lastTileMapY 0 gives rows 0 to 20, so the next section
	// starts at 21.
	lastTileMapY = tileSection.Max (x => x.mapWorldY) + 1;
	}

	private void setPathStart () {
	// pathLeft and pathRight become the leftmost and rightmost Safe tiles of the top row, and
	// placePointLines reads pathLeft in the next section.
	int maxY = tileSection.Max (x => x.mapY);

		pathLeft.UpdateByTile(tileSection.Where(x => x.mapY == maxY && x.type == Global.FloorTileType.Safe).OrderBy(x => x.mapX ).FirstOrDefault ());
		pathRight.UpdateByTile(tileSection.Where(x => x.mapY == maxY && x.type == Global.FloorTileType.Safe).OrderByDescending(x => x.mapX ).FirstOrDefault ());
		// end moves to the bottom row's rightmost tile.
		end.position = tileSection.Where(x => x.mapY == 0 && x.mapX == tileSection.Max(y => y.mapX)).FirstOrDefault().transform.position;
	}

	/// <summary>
	/// First section only: the left edge is column 0 and the right edge is column safePathWidth in
	/// every row.
	/// </summary>
	void placePointLinesStart () {
		for(int i = 0; i <= heightSection; i++) {
			_pointForPath = null;
			_pointForPath = spawnTileAdjusterPoint();
			_pointForPath.floortile = tileSection.Where(x => x.mapY == i && x.mapX == 0).FirstOrDefault();
			_pointForPath.UpdatePosition();
			safepathLeft.Add(_pointForPath);
			
			_pointForPath = null;
			_pointForPath = spawnTileAdjusterPoint();
			_pointForPath.floortile = tileSection.Where(x => x.mapY == i && x.mapX == 0 + safePathWidth).FirstOrDefault();
			_pointForPath.UpdatePosition();
			safepathRight.Add(_pointForPath);


		}
	}

	/// <summary>
	/// The old points are despawned and new ones start one column left of pathLeft. With
	/// pathLeft.mapX 7 and width 2, the edges go in columns 6 and 8, leaving column 7 safe.
	/// </summary>
	void placePointLines () {
		DespawnAndClear(safepathLeft);
		DespawnAndClear(safepathRight);

		for(int i = 0; i <= heightSection; i++) {
			_pointForPath = null;
			_pointForPath = spawnTileAdjusterPoint();
			_pointForPath.floortile = tileSection.Where(x => x.mapY == i && x.mapX == pathLeft.floortile.mapX - 1).FirstOrDefault();
			_pointForPath.UpdatePosition();
			safepathLeft.Add(_pointForPath);
			
			_pointForPath = null;
			_pointForPath = spawnTileAdjusterPoint();
			_pointForPath.floortile = tileSection.Where(x => x.mapY == i && x.mapX == pathLeft.floortile.mapX - 1 + safePathWidth).FirstOrDefault();
			_pointForPath.UpdatePosition();
			safepathRight.Add(_pointForPath);
		}
	}
	
	/// <summary>
	/// Each point links to the point one row below; the row 0 point gets no pointBelow here.
	/// TileAdjusterPoint.UpdateTile uses this link when it has no tile to move to.
	/// </summary>
	void getAndSetPathTilesBelowValue () {
		int count = 0;
		foreach(TileAdjusterPoint aPathPoint in safepathLeft) {
			if(count > 0) {
				aPathPoint.pointBelow = safepathLeft[count - 1];
			}
			count++;
		}
		count = 0;
		foreach(TileAdjusterPoint aPathPoint in safepathRight) {
			if(count > 0) {
				aPathPoint.pointBelow = safepathRight[count - 1];
			}
			count++;
		}
	}

	/// <summary>
	/// Waits a frame end and a fixed update before reading tiles. It then collects each edge tile
	/// plus its outer neighbour from tilesAddOnNew, sorts them bottom to top and hands them to
	/// PlaceBoundryItems.
	/// </summary>
	private IEnumerator setPathTilesSpawnableAndUpdateOrderCo () {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForFixedUpdate ();
		_boundryList.Clear();
		_extraLeftRight = null;
		foreach(TileAdjusterPoint aPathPoint in safepathLeft) {
			_boundryList.Add(aPathPoint.floortile);
			_extraLeftRight = _tileManager.getLeftTile(_tileManager.tilesAddOnNew, aPathPoint.floortile, -1);
			if(_extraLeftRight != null) {
				_boundryList.Add(_extraLeftRight);
			}
		}
	_extraLeftRight = null;
		foreach(TileAdjusterPoint aPathPoint in safepathRight) {
			_boundryList.Add(aPathPoint.floortile);
			_extraLeftRight = _tileManager.getRightTile(_tileManager.tilesAddOnNew, aPathPoint.floortile, 1);
			if(_extraLeftRight != null) {
				_boundryList.Add(_extraLeftRight);
			}
		}

		_boundryList = _boundryList.OrderBy(x => x.mapY).ToList();
		yield return StartCoroutine(_obstaclePlacements.PlaceBoundryItems(_boundryList));
	}

	/// <summary>
	/// One edge is shifted by an offset that grows every pathGap points, and the other edge is then
	/// placed safePathWidth away in the same row. With 21 points, pathPointCount is 10 and pathGap
	/// is 2, so the offset rises at counts 2, 4 and onward up to 20, reaching 10.
	/// </summary>
	private void setPointPath () {
		int pathPointCount = safepathLeft.Count() / 2; //the amount of points to skip before updating the offset variables
		int count = 0; //iterater
		int adjustGapOffset = 0; //spacer offse
		int pathGap = safepathLeft.Count() / pathPointCount; //calculated to get the gap between pathPointCount in total count of safepathLeft
		switch(pathType) {
			case Global.SafePathType.Left: {
				foreach(TileAdjusterPoint apt in safepathLeft) {
					apt.UpdateTile(apt.floortile.mapX - adjustGapOffset, apt.floortile.mapY);
					if(count % pathGap == 0 && count != 0) {
						adjustGapOffset++;	
					}
					count++;
				}
				
				foreach(TileAdjusterPoint apt in safepathRight) {
					TileAdjusterPoint p = apt;
					// The matching left point is found by row, so the two edges stay safePathWidth
					// apart in every row.
					p.UpdateTile(safepathLeft.Where(x => x.floortile.mapY == p.floortile.mapY).FirstOrDefault().floortile.mapX + safePathWidth, p.floortile.mapY);
				}
				break;
			}
			case Global.SafePathType.Right: {
				foreach(TileAdjusterPoint apt in safepathRight) {
					// The conditional adds 1 on even rows and the trailing -1 cancels it, so the
					// net change is 0 on even rows and -1 on odd rows.
					apt.UpdateTile(apt.floortile.mapX + adjustGapOffset + ((apt.floortile.mapY % 2 == 0) ? 1 : 0) - 1, apt.floortile.mapY);
					if(count % pathGap == 0 && count != 0) {
						adjustGapOffset++;	
					}
					count++;
				}
				
				foreach(TileAdjusterPoint apt in safepathLeft) {
					TileAdjusterPoint p = apt;
					p.UpdateTile(safepathRight.Where(x => x.floortile.mapY == p.floortile.mapY).FirstOrDefault().floortile.mapX - safePathWidth, p.floortile.mapY);
				}
				break;
			}
			// Any other pathType leaves the points where they were placed.
			default: {
				break;
			}
		}

	}

	/// <summary>
	/// Every tile is reset to Safe first. Then tiles at or left of the left point, and at or right
	/// of the right point, become Boundry in each row, and only columns strictly between stay Safe.
	/// </summary>
	private void setBoundries () {
		foreach(FloorTile ft in tileSection) {
			ft.SetType(Global.FloorTileType.Safe);
		}
		//safepathLeft
		foreach(TileAdjusterPoint p in safepathLeft) {
			foreach(FloorTile ftLeft in tileSection.Where(x => x.mapX <= p.floortile.mapX && x.mapY == p.floortile.mapY) ) {
				ftLeft.isOnLeftSide = true;
				ftLeft.SetType(Global.FloorTileType.Boundry);
			}
		}
		//safepathRight
		foreach(TileAdjusterPoint p in safepathRight) {
			foreach(FloorTile ftRight in tileSection.Where(x => x.mapX >= p.floortile.mapX && x.mapY == p.floortile.mapY) ) {
				ftRight.isOnLeftSide = false;
				ftRight.SetType(Global.FloorTileType.Boundry);
			}
		}
	}

	private FloorTile spawnTile () {
		return pool.Spawn(floortileFromPool.name, start.position, Quaternion.identity).GetComponent<FloorTile>() ;
	}

	private TileAdjusterPoint spawnTileAdjusterPoint () {
		return pool.Spawn("TileAdjusterPoint", Vector2.zero, Quaternion.identity).GetComponent<TileAdjusterPoint>() ;
	}

	/// <summary>
	/// Odd rows shift half a tile right, and each row rises half a tile height, so the rows
	/// interlock. With width 100 and height 50, column 2 of row 3 moves by x 250 and y 75.
	/// </summary>
	private Vector3 setIsometricPosition (int widthIterator, int heightIterator, float width, float height, Vector3 pos) {
		pos.x += (widthIterator * width) + ((heightIterator % 2 == 0) ? 0 : (width / 2));
		pos.y += (heightIterator * height) / 2;
		return pos;
	}

	/// <summary>
	/// Generation starts two tiles left of and half a tile below the camera's bottom-left viewport
	/// corner.
	/// </summary>
	private void setGenerateStartPosition () {
		_tmpV = cam.ViewportToWorldPoint (new Vector3 (0, 0, 0));
		_tmpV.x -= tileWidth * 2;
		_tmpV.y -= tileHeight / 2;
		_tmpV.z = 0;
		start.position = _tmpV; 
	}

	/// <summary>
	/// Odd values round up: 7 becomes 8.
	/// </summary>
	private int nearestEven (int to) {
		return (to % 2 == 0) ? to : to + 1;
	}

	private void DespawnAndClear (List<TileAdjusterPoint> list) {
		foreach(TileAdjusterPoint apt in list) {
			// Points despawn after 0.1 seconds, but the list is cleared at once.
			pool.Despawn(apt.transform, 0.1f);
		}
		
		list.Clear();
	}
}

/*
 * Moves a player between floor tiles and decides whether it survives each landing. MoveLeft and
 * MoveRight tween it to a precomputed diagonal neighbour, and the tween's completion calls
 * SetForMove. SetForMove refreshes the safe tile list, resolves the current tile, recomputes both
 * neighbours and then runs the lose, powerup, missing-item and teamwork checks in that order. A
 * press made during a tween is buffered in a flag and replayed after landing. Input stays locked
 * until the intro auto-move calls RunIntroComplete. Losing saves highscores to PlayerPrefs and
 * loads the end screen three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrileMex;
using UnityEngine;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.GamePlaySound;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to wake; later instances leave it pointing at the first.
    /// </summary>
    public static Player instance;

    public GameObject trail;
    public TextMesh pathCount;
    public GameObject pathCountContainer;

    public TextMesh missingItemCount;
    public GameObject missingItemContainer;

    public bool enableFirstTimeUserJourney = false;

	public CameraShake camShake;
    public GameObject loseModal;
    public Powerup powerup;

    [Header("----------------")]
    float _maxTileDistance = 1f;

    [Header("----------------")]

    public FTGameplay firstTime;
    public PlayerVisuals playerVisuals;
    public FloorTileManager tileManager;
    public TileAdjusterManager tileAdjusterManager;

    /// <summary>
    /// Latched on losing so that later lose, pickup and teamwork checks return early and SetAlive
    /// cannot run its lose sequence twice.
    /// </summary>
    bool _isDead = false;

    [Header("----------------")]
    public bool enableDynamicMoveSpeed;
    /// <summary>
    /// Buffered input: set when a move is pressed mid-tween and consumed by SetForMove.
    /// </summary>
    public bool hasMoveLeftBeenPressedAgain = false;
    public bool hasMoveRightBeenPressedAgain = false;

    /// <summary>
    /// Top tile of the intro path, chosen once in SetNextTile and used as the camera target.
    /// </summary>
    public FloorTile startTargetTile;
    public FloorTile currentTile;
    public FloorTile leftTile;
    public FloorTile rightTile;
    

    [Header("----------------")]
    public List<FloorTile> TileBreadcrumb = new List<FloorTile>();
    /// <summary>
    /// Refreshed from tileManager before each tile update; GetTile only searches this list.
    /// </summary>
    List<FloorTile> SafeTiles = new List<FloorTile>();
    [Header("----------------")]
    public CounterUI pathCounterUI;
    public CounterUI missingCounterUI;
    public GameObject powerupExtra;
    public AudioMetaData onPowerUpAudio;

    // first time stuff
    int _incorrectLeftMoveCount = 0;
    int _incorrectRightMoveCount = 0;
    /// <summary>
    /// Three consecutive presses toward a missing neighbour trigger the hint to go the other way.
    /// </summary>
    int _incorrectMoveMax = 3;
    /// <summary>
    /// Input stays blocked until RunIntroComplete clears this after the intro auto-move.
    /// </summary>
    bool _runInBusy = true;

    /// <summary>
    /// Resets per-run stats, loads stored highscores into PlayerStats and forces the first theme
    /// and difficulty stage.
    /// </summary>
    void Awake() 
	{
		if (instance == null) {
			instance = this;
		}
		
		tilesCleared = 0;
		alive = true;
		_isDead = false;

		PlayerStats.MaxPowerupsToCollect = 8;
		PlayerStats.PowerupsCollected = 0;
		PlayerStats.MissingItemsCollectedNew = 0;
		PlayerStats.MissingItemsCollectedTotal = 0;
		// The "highscore" and "mihigh" keys are written back in SetAlive when the player loses.
		PlayerStats.UpdatePathCountHighscore(PlayerPrefs.GetInt("highscore", 0));
		PlayerStats.UpdateMissingItemHighscore(PlayerPrefs.GetInt("mihigh", 0));

		missingItemCount.text = PlayerStats.MissingItemsCollectedTotal.ToString();

		Global.theme = Global.Theme.City;
		Global.difficulty = Global.LevelDifficulty.Stage1;

        disableMove = false;
        MoveSpeed = 0.15f;
        _incorrectLeftMoveCount = 0;
        _incorrectRightMoveCount = 0;
        trail.SetActive(true);
	}

    /// <summary>
    /// The waits push the first tile lookup past one physics step and the end of the first frame.
    /// Only the active player then resolves its tile, with ignoreMaxDistance true so the nearest
    /// safe tile is accepted at any distance.
    /// </summary>
    IEnumerator Start() 
	{
        yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();

		UpdatePathCount(0);
		missingCounterUI.OnUpdateText();

		if (Global.ActivePlayer == this) {	
            SetSafeTiles();
            SetTileUpdate(true);
            IsMoving = false;
		}
    }

    /// <summary>
    /// Runs on every accepted move, and on a tutorial-mode miss, clearing both miss counters and
    /// both tutorial direction flags.
    /// </summary>
    void ResetIncorrectCounter()
    {
        _incorrectLeftMoveCount = 0;
        _incorrectRightMoveCount = 0;
        
        firstTime.busyShouldMoveRight = false;
        firstTime.busyShouldMoveLeft = false;
    }

    /// <summary>
    /// The early returns drop input while the intro runs, during the tutorial when left is not the
    /// expected direction, while movement is disabled, during a powerup or teamwork, and after
    /// death.
    /// </summary>
    public void MoveLeft()
    {
        if (_runInBusy) return;

        // on first time tab

        if (firstTime.StillBusy && !firstTime.busyShouldMoveLeft) return;

        if (disableMove) return;
        if (powerup.isPowerupActive) return;
        if (TeamworkPower.instance.isTeamworkActive) return;
        if (!alive) return;
        
        // remember

        if (IsMoving) {

            // The press is stored rather than dropped; SetForMove replays it after landing.
            hasMoveLeftBeenPressedAgain = true;
            return;
        }

        // A null leftTile means SetTileUpdate found no safe tile up and to the left.
        if (leftTile) { // move till hole found

            ResetIncorrectCounter();

            if (enableFirstTimeUserJourney) {
                // In tutorial mode, a left move is refused when right is expected and left is not.
                if (!firstTime.busyShouldMoveLeft && firstTime.busyShouldMoveRight) return;
                firstTime.busyShouldMoveLeft = false;
            }

            MoveTo(leftTile, LeanTweenType.linear);

        } else {

            if (enableFirstTimeUserJourney) {
                
                ResetIncorrectCounter();

                if (firstTime.FromHelpScreen) {
                    if (!firstTime.busyShouldMoveLeft && firstTime.busyShouldMoveRight) return;
                    firstTime.busyShouldMoveLeft = false;
                }

            } else {
                
                // Outside tutorial mode, each press with no tile counts as a miss. On the third
                // consecutive miss the right-move hint shows, and it shows again on each further
                // miss until an accepted move resets the count.
                _incorrectLeftMoveCount = _incorrectLeftMoveCount + 1;

                if (_incorrectLeftMoveCount >= _incorrectMoveMax) {
                    firstTime.showMoveRight();
                }
            }
        }
    }

    /// <summary>
    /// Mirrors MoveLeft, except the tutorial gate refuses right whenever left is expected.
    /// </summary>
    public void MoveRight()
    {
        if (_runInBusy) return;

        // on first time tab

        if (firstTime.StillBusy && firstTime.busyShouldMoveLeft) return;
        
        if (disableMove) return;
        if (powerup.isPowerupActive) return;
        if (TeamworkPower.instance.isTeamworkActive) return;
        if (!alive) return;
        
        // remember
        if (IsMoving) {
            hasMoveRightBeenPressedAgain = true;
            return;
        }

        if (rightTile) { // move till hole found

            ResetIncorrectCounter();

            if (enableFirstTimeUserJourney) {                
                if (firstTime.busyShouldMoveLeft) return;
                firstTime.busyShouldMoveRight = false;
            }

            MoveTo(rightTile, LeanTweenType.linear);
        } else {

            if (enableFirstTimeUserJourney) {
                
                ResetIncorrectCounter();

                if (firstTime.FromHelpScreen) {
                    if (firstTime.busyShouldMoveLeft) return;
                    firstTime.busyShouldMoveRight = false;
                }

            } else {
                _incorrectRightMoveCount = _incorrectRightMoveCount + 1;
                if (_incorrectRightMoveCount >= _incorrectMoveMax) {
                    firstTime.showMoveLeft();
                }
            }
        }
    }

    /// <summary>
    /// Only the active player moves. Facing comes from comparing target and current x. With
    /// dontTween the arrival is instant and SetForMove runs synchronously instead of as the tween
    /// callback.
    /// </summary>
    public void MoveTo(FloorTile targetTile, LeanTweenType easing = LeanTweenType.linear, bool dontTween = false, bool dontSetLeftRight = false)
    {
        if (this != Global.ActivePlayer) return;

        // MoveToPreviousTile sets dontSetLeftRight so the fall-back after losing does not flip
        // facing, bump the run count or start the run animation.
        if (!dontSetLeftRight) {
            if (targetTile.transform.position.x < currentTile.transform.position.x) {
                playerVisuals.SetMovingLeft();
            } else {
                playerVisuals.SetMovingRight();
            }
            playerVisuals.IncreaseRunCount();
            playerVisuals.SetMoving(true);
        }

        IsMoving = true;
        _PosPlayer = targetTile.transform.position;
        // The player's own z is kept so that only x and y follow the tile.
        _PosPlayer.z = transform.position.z;

        if (!dontTween) {
            LeanTween
            .move(this.gameObject, _PosPlayer, MoveSpeed)
            .setEase(easing)
            .setOnComplete(SetForMove);
        } else {
            transform.position = _PosPlayer;
            SetForMove();
        }
    }

    /// <summary>
    /// Teleports without calling SetForMove, so IsMoving stays true until SetForMove or
    /// SetForMoveStart runs.
    /// </summary>
    public void MoveToStatic(FloorTile targetTile)
    {
        if (targetTile != null) {
            playerVisuals.SetMoving(true);
            IsMoving = true;
            _PosPlayer = targetTile.transform.position;
            _PosPlayer.z = transform.position.z;
            transform.position = _PosPlayer;
        }
    }

    public void SetForMoveStart()
    {
        StartCoroutine(SetForMoveStartCo());
    }

    /// <summary>
    /// Like SetForMove, but it counts no tile and replays no buffered input. It waits an end of
    /// frame plus two fixed updates first, and it looks up tiles with the distance cap applied.
    /// </summary>
    IEnumerator SetForMoveStartCo() 
	{
        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        tileAdjusterManager.actions.CheckTilesOnBeforeMove();
        SetSafeTiles();
        SetTileUpdate(false);
        IsMoving = false;
        SpriteOrderManager.instance.UpdatePlayerOrderZ(null);
    }

    /// <summary>
    /// The tween completion callback. A cleared tile is counted only while alive and outside
    /// tutorial mode.
    /// </summary>
    public void SetForMove()
    {
        if (alive && !enableFirstTimeUserJourney) {
            tilesCleared++;
            UpdatePathCount(tilesCleared);
        }

        tileAdjusterManager.actions.CheckTilesOnBeforeMove();
        SetSafeTiles();
        SetTileUpdate(false);
        IsMoving = false;
        playerVisuals.SetMoving(false);

        // Left wins if both presses were buffered. Both flags are cleared after the replay call,
        // which also discards any flag set during that call.
        if (hasMoveLeftBeenPressedAgain) {
            MoveLeft();
        } else if (hasMoveRightBeenPressedAgain) {
            MoveRight();
        }

        hasMoveRightBeenPressedAgain = false;
        hasMoveLeftBeenPressedAgain = false;
    }

    /// <summary>
    /// Updates the on-screen text and PlayerStats.PathCount, which SetAlive decrements before
    /// saving the highscore.
    /// </summary>
    void UpdatePathCount(int count) 
	{
		pathCount.text = count.ToString();
		PlayerStats.PathCount = count;

		pathCounterUI.OnUpdateText();

		UITween.pulseQuick(pathCountContainer, () => {
		});
    }

    void SetSafeTiles()
    {
        // Copies the manager's list reference, so later changes to that list are seen here.
        SafeTiles = tileManager.safeTiles;
    }

    /// <summary>
    /// The order matters: the current tile is resolved first, then the breadcrumb is recorded, the
    /// position snapped and the neighbours computed. CheckForLose comes after that because it reads
    /// leftTile and rightTile.
    /// </summary>
    void SetTileUpdate(bool ignoreMaxDistance)
    {
        SetNextTile(ignoreMaxDistance);

        if (currentTile != null) {
            TileBreadcrumb.Add(currentTile);
            currentTile.Highlight();
            transform.position = currentTile.transform.position;
            // Example: from a tile at (3,5), left looks near (2,6) and right near (4,6), and each
            // is accepted only within squared distance 1 of that point.
            leftTile = GetTile(new Vector2(currentTile.transform.position.x - _maxTileDistance, currentTile.transform.position.y + _maxTileDistance), SafeTiles);
            rightTile = GetTile(new Vector2(currentTile.transform.position.x + _maxTileDistance, currentTile.transform.position.y + _maxTileDistance), SafeTiles);
        }

        tileAdjusterManager.actions.CheckTilesOnMoveFinish();
        CheckForLose();
        CheckForPickup();
        CheckForMissingItemPickup();
        CheckForTeamwork();
    }
    
    /// <summary>
    /// Runs only for the active player. On the very first call it takes the intro path tiles at
    /// rows 8 and 0 and starts the auto-move, passing 7 and false, with a callback that hands the
    /// camera back and unlocks input.
    /// </summary>
    void SetNextTile(bool ignoreMaxDistance)
    {
        if (this == Global.ActivePlayer)  {
            if (currentTile == null && startTargetTile == null) {

                startTargetTile = powerup.pathFind.pathSmooth
                .Where(x => x.mapWorldY == 8)
                .FirstOrDefault();

                currentTile = 
                powerup.pathFind.pathSmooth
                .Where(x => x.mapWorldY == 0)
                .FirstOrDefault();

                if (currentTile != null) {
                    CameraControl.instance.target = startTargetTile.transform;
                    powerup.AutoMove(() => {
                        CameraControl.instance.getActivePlayerTarget = true;
                        RunIntroComplete();
                    }, 7, false);
                }

            } else {
                // After the first call, the current tile is the safe tile nearest the player's
                // position.
                currentTile = GetTile(transform.position, SafeTiles, ignoreMaxDistance);
            }


            if (currentTile == null) {
                if (currentTile == null || ignoreMaxDistance) {
                    // First fallback is the centre of the section by map index, using integer
                    // division: width 10 and height 6 give mapX 5, mapY 3.
                    currentTile = getTileByMapIndex(SafeTiles, tileAdjusterManager.widthSection / 2, tileAdjusterManager.heightSection / 2);
                } else {
                    currentTile = GetTile(transform.position, SafeTiles, ignoreMaxDistance);
                }

                // last resort, pick the first tile
                if (SafeTiles.Count > 0 && currentTile == null) {
                    currentTile = SafeTiles[0];
                }
            }
        }
    }

    /// <summary>
    /// Invoked from the auto-move callback; it unlocks input and switches the tutorial off for this
    /// run.
    /// </summary>
    void RunIntroComplete() {
        _runInBusy = false;
        if (enableFirstTimeUserJourney) {
            firstTime.EnableFirstTime(false);
        }
    }

    /// <summary>
    /// During a powerup or teamwork, Gekko breaks a breakable item and skips every lose check. Any
    /// active powerup also skips them. Otherwise the player loses on a deadly tile with an active
    /// spawn, on an active deadly item, or with no neighbour in either direction unless a teamwork
    /// item sits on the tile. Several SetAlive calls may run, but the lose sequence runs only once.
    /// </summary>
    void CheckForLose() {
        if (_isDead) return;
        // gekko can smash through spikes
        if (currentTile != null && Global.hero == Global.Hero.Gekko) {
            if (TeamworkPower.instance.isTeamworkActive || powerup.isPowerupActive) {
                // target to smash for gekko (new)
                if (currentTile.tileSpawner.currentSpawnedItemFromPool != null && currentTile.tileSpawner.currentSpawnedItemFromPool.breakable) {
                    currentTile.tileSpawner.currentSpawnedItemFromPool.DoBreak();
                    return;
                }
            }
        }

        if (powerup.isPowerupActive) return;
        
        // no safe path, indicator
        if (currentTile != null) {
            if (currentTile.makesPlayerLose 
                && currentTile.isUsedBySpawnRef != null 
                && currentTile.isUsedBySpawnRef.gameObject.activeInHierarchy) {
                SetAlive(false);
            }            

            if (currentTile.tileSpawner.currentSpawnedRef != null
                && currentTile.tileSpawner.currentSpawnedItem != null
                && currentTile.tileSpawner.currentSpawnedItem.makesPlayerLose
                && currentTile.tileSpawner.currentSpawnedItem.gameObject.activeInHierarchy) {
                SetAlive(false);
            }

            if (currentTile != null) {
                if (currentTile.tileSpawner.currentSpawnedRef != null && currentTile.tileSpawner.currentSpawnedItem != null) {
                    // if has item on top

                    if (!currentTile.tileSpawner.currentSpawnedItem.isTeamwork) {
                        // but could be a powerup, just check if no safe path
                        if (leftTile == null && rightTile == null) {
                            SetAlive(false);
                        }
                    }
                } else {
                    // normal check, no safe path, then loose
                    if (leftTile == null && rightTile == null) {
                        SetAlive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects a powerup item on the landing tile. When AddToPowerup reports the set complete, the
    /// activation sequence starts.
    /// </summary>
    void CheckForPickup() 
	{
        if (_isDead) return;
        if (powerup.isPowerupActive) return;
        if (TeamworkPower.instance.isTeamworkActive) return;

        if (alive) {
            if (currentTile != null
                && currentTile.tileSpawner.currentSpawnedRef != null
                && currentTile.tileSpawner.currentSpawnedItem != null
                && currentTile.tileSpawner.currentSpawnedItem.isPowerup) {
                sound.PlayPowerupCollected();
                currentTile.DespawnObstacle(true, false, false);

                // The tutorial countdown starts only when the tutorial was not opened from the
                // help screen.
                if (firstTime.FirstTimeActive && !firstTime.FromHelpScreen) {
                    firstTime.EnableCountDown();
                }

                if (powerup.AddToPowerup()) {
                    // powerup win
                    StartCoroutine(activateSequenceForPowerup());
                }
            }
        }
    }

    /// <summary>
    /// Input is disabled across the two waits. Before activating, it clears the villain, teamwork
    /// pickups and remaining powerups, and it resets the collected count.
    /// </summary>
    IEnumerator activateSequenceForPowerup()
    {
        disableMove = true;
        sound.PlayPowerupActivate();
        powerupExtra.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        SlowMotion.instance.enableSlowMo(0.1f);
        yield return new WaitForSeconds(0.1f);
        disableMove = false;
        VillainManager.instance.DespawnVillain();
        TeamworkPowerupManager.instance.DespawnAll();
        PathFind.instance.DespawnAllPowerups();
        if (Global.hero == Global.Hero.Gekko) {
            PathFind.instance.SpawnSmashable();
        }
        sound.PlayPowerupTheme();
        powerup.ActivatePowerup();
        PlayerStats.PowerupsCollected = 0;
        sound.PlayPowerupActivate(2);
    }

    /// <summary>
    /// Recognises a missing item by the pooled item's flag. The counter text is read after
    /// ApplyFound, so it shows whatever total that call leaves.
    /// </summary>
    void CheckForMissingItemPickup() 
	{
        if (_isDead) return;

        if (alive) {
            if (currentTile != null) {
                if (currentTile.tileSpawner.currentSpawnedRef != null && currentTile.tileSpawner.currentSpawnedItem != null) {
                    if (currentTile.tileSpawner.currentSpawnedItemFromPool != null && currentTile.tileSpawner.currentSpawnedItemFromPool.isMissingItem) {
                        // powerup for finding items
						MissingItemManager.instance.ApplyFound(currentTile.tileSpawner.currentSpawnedItem);
						missingItemCount.text = PlayerStats.MissingItemsCollectedTotal.ToString();
						missingCounterUI.OnUpdateText();
						UITween.pulseQuick(missingItemContainer, () => {
						});
						currentTile.effectTileGlowStatic.SetActive(false);
						currentTile.tileSpawner.currentSpawnedRef.gameObject.SetActive(false);
						currentTile.ForceDespawn();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Landing on a teamwork item starts teamwork; this runs last, after the pickups.
    /// </summary>
    void CheckForTeamwork() 
	{
        if (_isDead) return;

        if (alive && currentTile != null
            && currentTile.tileSpawner.currentSpawnedRef != null
            && currentTile.tileSpawner.currentSpawnedItem != null
            && currentTile.tileSpawner.currentSpawnedItem.isTeamwork) {
                TeamworkPower.instance.ActivateTeamworkPowerup();
        }
    }

    /// <summary>
    /// Ignored for a non-active player, during a powerup or teamwork, after death and while the
    /// tutorial is active. Only false triggers the lose sequence.
    /// </summary>
    public void SetAlive(bool v) 
	{
        if (this != Global.ActivePlayer) return;
        if (powerup.isPowerupActive) return;
        if (TeamworkPower.instance.isTeamworkActive) return;
        if (_isDead) return;
        if (firstTime.FirstTimeActive) return;

        alive = v;

        // lost
        if (!alive) {
            _isDead = true;
            trail.SetActive(false);
            camShake.ShakeCamera();
            MoveToPreviousTile();
            playerVisuals.anim.SetBool("lose", true);
            
            // Removes the fatal landing, which SetForMove had already counted. Example: 12 tiles
            // counted, so 11 goes into the highscore update.
            PlayerStats.PathCount --;
            // Stores the values returned by the PlayerStats highscore updates under the same keys
            // Awake reads.
            PlayerPrefs.SetInt("highscore", PlayerStats.UpdatePathCountHighscore());
            PlayerPrefs.SetInt("mihigh", PlayerStats.UpdateMissingItemHighscore());
            PlayerPrefs.Save();

            loseModal.SetActive(true);
            LoseEffects.instance.EnableLoseEffects(true);

            sound.PlayLose();

            // The end screen loads three seconds later through a LeanTween delayed call.
            LeanTween.delayedCall(3, () => { SceneManager.Load(SceneManager.Scene.EndScreen); } );
        }
    }

    public int tilesCleared = 0;

    public SoundWrp sound;
    FloorTile _tileFound;

    /// <summary>
    /// Picks the breadcrumb tile with the highest row below the current one. Example: rows 0 to 5
    /// visited and current row 5 gives row 4.
    /// </summary>
    void MoveToPreviousTile() 
	{
        if (currentTile != null) {
            MoveTo(TileBreadcrumb
            .OrderByDescending(x => x.mapWorldY)
            .Where(x => x.mapWorldY < currentTile.mapWorldY)
            .FirstOrDefault(), LeanTweenType.linear, false, true);
        }
    }

    /// <summary>
    /// Returns the closest target to the given position
    /// </summary>
	FloorTile bestTarget;
	float closestDistanceSqr;
	float dSqrToTarget;
    Vector2 directionToTarget = Vector2.zero;
    /// <summary>
    /// A linear scan that keeps the nearest tile, and keeps the first one on a tie. The squared
    /// distance is compared to the cap directly: an offset of (0.5,0.5) gives 0.5 and is accepted,
    /// while (1,1) gives 2 and is rejected unless ignoreMaxDistance is set. An empty list returns
    /// null.
    /// </summary>
    FloorTile GetTile(Vector2 fromPos, List<FloorTile> tiles, bool ignoreMaxDistance = false) 
	{
		#pragma warning disable
		closestDistanceSqr = Mathf.Infinity;
        bestTarget = null;
        directionToTarget = Vector2.zero;
        
        foreach (var tile in tiles) {
            directionToTarget = tile.transform.position - (Vector3)fromPos;
            dSqrToTarget = directionToTarget.sqrMagnitude;
            if (dSqrToTarget < closestDistanceSqr) {
                if (ignoreMaxDistance || dSqrToTarget <= _maxTileDistance) {
                    closestDistanceSqr = dSqrToTarget;
                    bestTarget = tile;
                }
            }
        }

        return bestTarget;
    }

    /// <summary>
    /// Returns the first tile with matching map coordinates, or null.
    /// </summary>
    FloorTile getTileByMapIndex(List<FloorTile> list, int x, int y) 
	{
        return list.Where(z => z.mapX == x && z.mapY == y).FirstOrDefault();
    }

	/// <summary>
	/// Tween duration passed to LeanTween.move. PlayerVisuals.IncreaseRunCount overwrites it when
	/// dynamic move speed is on.
	/// </summary>
	public float MoveSpeed = 0.15f;
    public bool alive = true;
    public bool disableMove = false;
    public bool IsMoving = false;
    Vector3 _PosPlayer;
}

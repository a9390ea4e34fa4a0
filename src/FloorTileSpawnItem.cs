/*
 * Configures a spawned obstacle each time SetTile gives it a floor tile. SetTile attaches the tile
 * and can mark it elevated, and it registers the obstacle for disabling below the player. It also
 * resets the break animation. It starts two optional coroutines: a Stage4/Stage5 countdown that
 * despawns the tile's obstacle, and a one-shot sound that plays when the obstacle enters the
 * camera view. Both coroutines wait by restarting themselves by name every 0.2 s until the
 * obstacle is in view. OnDespawn stops both coroutines. Singleton references are resolved in both
 * Awake and Start.
 */
using System;
using System.Collections;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;

public class FloorTileSpawnItem : MonoBehaviour
{
    [Header("----------------------")] 
    public string friendlyName;
    public bool disableAutoName;
    
    [Header("----------------------")] 
    public bool enableAllThemes;
    public Global.Theme typeOfTheme;
    public bool isPowerup;
    public bool isMissingItem;
    public bool isTeamwork;
    public bool isSafePathFriendly;
    public bool despawnOnlyOnDisable;
    public bool forAllDifficulty = true;
    public Global.LevelDifficulty forMinDifficulty = Global.LevelDifficulty.Stage1;
    public int heightInTiles = 0;
    public bool consecutiveAllowed = false;
    
    [Header("----------------------")] 
    public bool allowedForCleanUp = true;
    public Global.Theme altTypeOfTheme = Global.Theme.None;
    public Global.FloorTileType typeToSpawnOn = Global.FloorTileType.Boundry;
    
    [Header("----------------------")] 
    public bool enableRadiusCheck = false;
    public int tilesRequired = 1;
    public bool checkHorizontal = false;
    public bool checkVertical = true;
    
    [Header("----------------------")] 
    public bool checkForBlock_4 = false;
    public bool checkForBlock_6 = false;
    public bool checkForBlock_9 = false;
    [Header("----------------------")] 
    public bool enableSimpleTileCheck;
    public bool setExtraSafeTileAsLose;
    public bool haveSafeTileBottomRight = false;
    public bool haveSafeTileBottomLeft = false;
    
    [Header("----------------------")] 
    public bool dynamicLoseTileSelf = false;
    [Header("----------------------")] 
    public bool makesPlayerLose = true;
    public bool dynamicLoseTileBottomRight = false;
    public bool dynamicLoseTileBottomLeft = false;
    public bool dynamicLoseTileTopRight = false;
    public bool dynamicLoseTileTopLeft = false;
    
    [Header("----------------------")] 
    public bool enableTimeLimit;
    public TextMesh countDownText;

    [Header("----------------------")] 
    public bool enableAudioInView;
    public AudioMetaData audioMeta;
    
    [Header("----------------------")] 
    public int percentageChangeToSpawn = 50;
    
    [Header("----------------------")] 
    public bool setElevatedTile;
    [Header("----------------------")] 
    public float maxDistanceForSurroundingTiles = 6.6f;
    public bool enableTileAdjustment = false;
    public FloorTile attachedTile;
    public Color overrideTileColor = new Color();
    
    [Header("----------------------")] 
    public bool disableIfBelowPlayerY;
    
    [Header("----------------------")] 
    public Animator anim;
    public bool breakable;
    
    
    private TileObstaclePlacements _placements;
    private CameraControl _camControl;
    private SoundWrp _snd;

    private void Awake()
    {
        if (!disableAutoName)
        {
            // Unity adds "(Clone)" to the names of instantiated objects, so it is stripped; for
            // example, "Rock(Clone)" becomes "Rock".
            friendlyName = gameObject.name.Replace("(Clone)", string.Empty);
        }
        
        init();
    }

    private void Start()
    {
        // init runs a second time here because of its null checks: only the references that were
        // still null in Awake are looked up again.
        init();
    }

    private void init()
    {
        if (_placements == null)
        {
            _placements = TileObstaclePlacements.instance;
        }
        
        if (_camControl == null)
        {
            _camControl = CameraControl.instance;
        }
        
        if (_snd == null)
        {
            _snd = SoundWrp.instance;
        }
    }

    public void SetTile(FloorTile currentTile)
    {
        if (countDownText != null)
        {
            countDownText.text = string.Empty;
        }

        if (disableIfBelowPlayerY)
        {
            // The Contains check stops the same object from being added twice when SetTile is
            // called again on a reused instance.
            if (!_placements.obstaclesToDisableBelowPlayerY.Contains(this))
            {
                _placements.obstaclesToDisableBelowPlayerY.Add(this);
            }
        }
        
        // The field is cleared first, so a null argument leaves no tile attached from an earlier
        // placement.
        attachedTile = null;
        if (currentTile != null)
        {
            attachedTile = currentTile;
            if (setElevatedTile)
            {
                attachedTile.SetElevatedTile(true, true);
            }
        }

        if (breakable && anim != null && attachedTile != null)
        {
            // The break flag is reset so an object that broke before starts out unbroken.
            anim.SetBool("break", false);
        }

        if (countDownText != null)
        {
            countDownText.text = string.Empty;

            if (enableTimeLimit)
            {
                if (Global.difficulty == Global.LevelDifficulty.Stage4 ||
                    Global.difficulty == Global.LevelDifficulty.Stage5)
                {
                    // The coroutine is started by its string name so that OnDespawn can stop it
                    // with StopCoroutine("timer").
                    StartCoroutine("timer");
                }
            }
        }

        if (enableAudioInView)
        {
            // Stopping first keeps repeated SetTile calls from running two visibility checks at
            // once.
            StopCoroutine("InViewCheck");
            StartCoroutine("InViewCheck");
        }
    }

    public void TileAdjustments()
    {
        StartCoroutine(tileAdjustCo());
    }

    IEnumerator tileAdjustCo()
    {
        // The color override is applied only after the next physics step has passed.
        yield return new WaitForFixedUpdate();
        
        if (enableTileAdjustment && attachedTile != null)
        {
            attachedTile.OverrideColor(overrideTileColor);
        }
    }

    public void DoBreak()
    {
        if (breakable && anim != null && attachedTile != null)
        {
            anim.SetBool("break", true);
        }
    }
    
    public void SetAnimDynamicTileAdjustments(bool value)
    {
        // This needs both an animator and an attached tile, but it only forwards the value to the
        // tile's make-player-lose setting.
        if (anim != null && attachedTile != null)
        {
            attachedTile.SetMakePlayerLose(value);
        }
    }

    IEnumerator InViewCheck()
    {
        yield return new WaitForSeconds(0.2f);
        // Once the obstacle is in view the coroutine ends without restarting, so the sound is
        // tried at most once per SetTile. It does not play while a powerup or teamwork power is
        // active or while the same audio is already playing.
        if (_camControl.InView(transform.position))
        {
            if (!Powerup.instance.isPowerupActive &&
                !TeamworkPower.instance.isTeamworkActive &&
                !SoundManager.IsPlaying(audioMeta))
            {
                _snd.Play(audioMeta, null, 0.3f);    
            }
        }
        else
        {
            // A new run is started by name rather than looping, so StopCoroutine("InViewCheck")
            // still ends the chain.
            StartCoroutine("InViewCheck");
        }
    }

    IEnumerator timer()
    {
        yield return new WaitForSeconds(0.2f);
        
        countDownText.text = string.Empty;

        // The countdown starts only after the obstacle is in view. It shows 5 down to 1, one
        // second each, and then despawns, about 5.2 s after the first check if the obstacle is
        // already visible.
        if (_camControl.InView(transform.position))
        {
            countDownText.text = "5";
            yield return new WaitForSeconds(1f);
            countDownText.text = "4";
            yield return new WaitForSeconds(1f);
            countDownText.text = "3";
            yield return new WaitForSeconds(1f);
            countDownText.text = "2";
            yield return new WaitForSeconds(1f);
            countDownText.text = "1";
            yield return new WaitForSeconds(1f);

            if (attachedTile != null)
            {
                attachedTile.DespawnObstacle(true, false, false);
                // The obstacle on the attached tile is despawned, and so is the object held by
                // that tile's spawner.
                attachedTile.tileSpawner.despawnExisting();
            }   
        }
        else
        {
            StartCoroutine("timer");
        }
    }

    private void OnDespawn()
    {
        if (enableTimeLimit)
        {
            // The coroutines restart themselves by name, so stopping them by name halts the whole
            // chain and no countdown or sound runs after despawn.
            StopCoroutine("timer");
        }

        if (enableAudioInView)
        {
            StopCoroutine("InViewCheck");
        }
    }

}

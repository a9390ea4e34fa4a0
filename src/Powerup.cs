/*
 * Moves a hero automatically along the path finder's smoothed path. AddToPowerup counts collected
 * pickups toward a growing threshold. ActivatePowerup and AutoMove copy PathFind.pathSmooth into
 * the shared _pathToAutoMove list and hand it to AutoMoveTo. Its coroutine steps the player tile
 * by tile, turns effects on and off around the run and restores the move speed.
 */
using PrileMex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Project.Code.Scripts.Utils;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Powerup : MonoBehaviour
{
	// styling
	public static Powerup instance;
	public PowerupUIManager powerupUIManager;
	public CameraShake camShake;
	
	//logic
	public bool isPowerupActive = false;
	public Player player;
	public PathFind pathFind;

	public GameObject[] effectsToEnable;
	public MotionBlur effectBlur;
	private int _currentMoveStep;

	List<FloorTile> _pathToAutoMove = new List<FloorTile>();
	private float _prevMoveSpeed = 0.5f;
	private bool _shouldEffectBlurBeUsed = true;

	private FloorTile _playerCurrentTile = new FloorTile();


    private void Awake()
    {
	    
	    if(instance == null)
	    {
		    instance = this;
	    }
	    
	    enableEffects(false);

	    _shouldEffectBlurBeUsed = true;
	    
	    // On some device models or GPUs the motion blur is never toggled; any exception while
	    // reading device info leaves blur enabled.
	    try
	    {
		    if(SystemInfo.deviceModel.ToLower().Contains("nexus") 
		       || SystemInfo.graphicsDeviceName.Replace(" ", String.Empty).ToLower().Contains("adreno420")
		    )
		    {
			    _shouldEffectBlurBeUsed = false;
		    }		    
	    }
	    catch
	    {
		    
	    }
    }

    /// <summary>
    /// Returns true when the count reaches the threshold, which then grows by 4 while it is below
    /// 30: 26 becomes 30 and stops there, while 28 becomes 32.
    /// </summary>
    public bool AddToPowerup()
	{
		PlayerStats.PowerupsCollected++;
		
		powerupUIManager.Activate(PlayerStats.PowerupsCollected); 

		if(PlayerStats.PowerupsCollected >= PlayerStats.MaxPowerupsToCollect)
		{
			if(PlayerStats.MaxPowerupsToCollect < 30) {
				PlayerStats.MaxPowerupsToCollect += 4;
			}
			
			powerupUIManager.SetFull();
			// make powerup appear
			return true;
		}

		return false;
	}

	public void ActivatePowerup()
	{
		if(player != Global.ActivePlayer) return;

		if(!player.alive) return;
		
		if(isPowerupActive == false)
		{
			isPowerupActive = true;

			_pathToAutoMove.Clear();

            _pathToAutoMove.AddRange(pathFind.pathSmooth);

			// Sizes the meter as the number of path tiles at or above the player's row times the
			// value from IncreaseRunCount(true).
			powerupUIManager.SetEmpty(_pathToAutoMove.Where(x => x.mapWorldY >= player.currentTile.mapWorldY).Count() * player.playerVisuals.IncreaseRunCount(true));

			camShake.ShakeCamera();

			AutoMoveTo(_pathToAutoMove, ()=>
			{
				powerupUIManager.Activate(0);
				powerupUIManager.SetNormal();
			});
		}
	}

	public void AutoMove(Action callback = null, int maxMoves = -1, bool enableEffects = true)
	{
		_pathToAutoMove.Clear();

		_pathToAutoMove.AddRange(pathFind.pathSmooth);

		AutoMoveTo(_pathToAutoMove, callback, maxMoves, enableEffects);
	}

	public void AutoMoveTo(List<FloorTile> path, Action callback = null, int maxMoves = -1, bool enableEffects = true, bool ignoreTileY = false)
	{
		if(player != Global.ActivePlayer) return;

		StartCoroutine(autoMoveToCo(path, callback, maxMoves, enableEffects, ignoreTileY));
	}

	private IEnumerator autoMoveToCo(List<FloorTile> path, Action callback = null, int maxMoves = -1, bool enableEffects = true, bool ignoreTileY = false)
	{
		// Speed is saved before the first yield and restored after the run; each step waits the
		// current MoveSpeed.
		_prevMoveSpeed = player.MoveSpeed;

		yield return new WaitForFixedUpdate();
		
		if(enableEffects)
		{
			EnablePowerUpEffects(true);
		}

		_playerCurrentTile = player.currentTile;

		_currentMoveStep = 0;

		// Only tiles strictly above the starting row are visited, unless ignoreTileY is set. With
		// maxMoves 3 the counter reaches 3 after the third move and the loop breaks after the
		// fourth; a value of 0 or less means no limit.
		foreach(FloorTile t in path.Where(x => x.mapWorldY > _playerCurrentTile.mapWorldY || ignoreTileY))
		{
			player.MoveTo(t);

			yield return new WaitForSeconds(player.MoveSpeed);

			if(maxMoves > 0)
			{
				if(_currentMoveStep >= maxMoves)
				{
					break;
				}

				_currentMoveStep++;
			}
		}

		player.MoveSpeed = _prevMoveSpeed;
		isPowerupActive = false;

		if(enableEffects)
		{
			EnablePowerUpEffects(false);
		}

		if(callback != null)
		{
			callback();
		}
	}

	private void EnablePowerUpEffects(bool v)
	{
		enableEffects(v);
	}

	private void enableEffects(bool v)
	{
		GOUtils.set(effectsToEnable, v);
		player.playerVisuals.anim.SetBool("powerup", v);
		if(_shouldEffectBlurBeUsed)
		{
			effectBlur.enabled = v;
		}
	}
}

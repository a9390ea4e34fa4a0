/*
 * Runs the teamwork power-up, in which the player picks one of three heroes to travel the upcoming
 * path. ActivateTeamworkPowerup checks that the original hero is active, alive and not already
 * powered up. It then hides UI, picks a start tile, trims the path from it, places all three
 * helper players there and shows the selection modal. A hero button calls a Select method, which
 * makes that hero active and runs its Powerup.AutoMoveTo; on completion the UI returns and the
 * original hero becomes active again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Project.Code.Scripts.GamePlaySound;
using Assets._Project.Code.Scripts.Utils;
using PrileMex;
using UnityEngine;
using static Global;

public class TeamworkPower : MonoBehaviour 
{
	// styling
	public static TeamworkPower instance;
	
	//logic
	public bool isTeamworkActive;

	// Powerup portion
	public Powerup powerupCatboy;
	public Powerup powerupOwlette;
	public Powerup powerupGekko;
	public PathFind pathFind;
	private FloorTile _StartTile;
	public GameObject HeroSelectionModal;
	
	public Hero originalHero;
	public Player originalPlayer;

	public Assets._Project.Code.Scripts.Utils.GridLayout buttonGrid;
	public GameObject btnCatboy;
	public GameObject btnOwlette;
	public GameObject btnGekko;
	
	public GameObject extraCatboy;
	public GameObject extraOwlette;
	public GameObject extraGekko;

	public CameraShake camShake;
	public List<GameObject> hideOnPowerup;
	
    void Awake() 
    {
        if (instance == null) 
        {
            instance = this;
        }
		
		HeroSelectionModal.SetActive(false);
		
		extraCatboy.SetActive(false);
		extraOwlette.SetActive(false);
		extraGekko.SetActive(false);
	}

	/// <summary>
	/// Captures the hero that is active at start; the activation guards compare against it.
	/// </summary>
	private void Start()
    {
        originalHero = Global.hero;
        originalPlayer = Global.ActivePlayer;
        setFeatures();
	}

    /// <summary>
    /// Path lists shared between activation and run; _pathToAutoMove keeps the trimmed path until
    /// the chosen hero runs it.
    /// </summary>
    List<FloorTile> _TempPathToAutoMove = new List<FloorTile>();
    List<FloorTile> _pathToAutoMove = new List<FloorTile>();
	List<FloorTile> _pathToAutoMoveCatboy = new List<FloorTile>();
	FloorTile _catBoyStartTile;
	FloorTile _catBoySecondTile;
	public void ActivateTeamworkPowerup()
	{
		if(FTGameplay.instance.FirstTimeActive) return;

		if(originalPlayer != Global.ActivePlayer) return;

		if (Global.ActivePlayer.powerup.isPowerupActive) return;

		if(isTeamworkActive) return;

		// this is so we always pick the base player to autoswitch the toggles
		if (Global.hero != originalHero) return;

		if(!Global.ActivePlayer.alive) return;
		
		if(isTeamworkActive == false)
		{
			isTeamworkActive = true;
			SoundWrp.instance.PlayTWScreenAppear();
			
			foreach(var o in hideOnPowerup)
			{
				o.SetActive(false);
			}

			_TempPathToAutoMove.Clear();
            _pathToAutoMove.Clear();

            // Sorted by row so that filtering from the start tile yields tiles in travel order.
            _TempPathToAutoMove.AddRange(pathFind.pathSmooth.OrderBy(x => x.mapWorldY));
            
            try
            {
            
	            // Picks, among tiles marked to activate the teamwork power-up, the one whose row
	            // is nearest the player's. If no tile is marked, Aggregate throws on the empty
	            // sequence and the catch falls back to the lowest path tile.
	            _StartTile = _TempPathToAutoMove
		            .Where(x => x.TeamworkPowerupToActivate)
		            .Aggregate((x, y) => Math.Abs(x.mapWorldY - originalPlayer.currentTile.mapWorldY) < Math.Abs(y.mapWorldY - originalPlayer.currentTile.mapWorldY) ? x : y);
		        
		        if (_StartTile == null)
		        {
		            _StartTile = _TempPathToAutoMove.OrderBy(x => x.mapWorldY).FirstOrDefault(); 
		        }
	        
	            
	            
            }
            catch
            {
	            _StartTile = _TempPathToAutoMove.OrderBy(x => x.mapWorldY).FirstOrDefault();
            }
	        

            // Keeps the start tile and every tile at or above its row.
            _pathToAutoMove.AddRange(_TempPathToAutoMove.Where(x => x.mapWorldY >= _StartTile.mapWorldY));

			CharacterManager.instance.SetPlayerTiles(powerupCatboy.player, _StartTile);
			CharacterManager.instance.SetPlayerTiles(powerupOwlette.player, _StartTile);
			CharacterManager.instance.SetPlayerTiles(powerupGekko.player, _StartTile);

			camShake.ShakeCamera();
			HeroSelectionModal.SetActive(true);

			PathFind.instance.DespawnAllPowerups();
		}
	}

	/// <summary>
	/// Hides the original hero's button and shows its extra object, then adds the other two buttons
	/// to the grid and lays it out.
	/// </summary>
	private void setFeatures()
	{
		if(originalHero == Hero.Catboy)
		{
            btnCatboy.SetActive(false);
            extraCatboy.SetActive(true);
		} else
		if (originalHero == Hero.Owlette)
        {
	        btnOwlette.SetActive(false);
	        extraOwlette.SetActive(true);
		} else
		if (originalHero == Hero.Gekko)
        {
	        btnGekko.SetActive(false);
	        extraGekko.SetActive(true);
        }

        if(originalHero != Hero.Catboy)
        {
            btnCatboy.SetActive(true);
            buttonGrid.items.Add(btnCatboy);
        }

        if(originalHero != Hero.Owlette)
        {
            btnOwlette.SetActive(true);
            buttonGrid.items.Add(btnOwlette);
		}

        if(originalHero != Hero.Gekko)
        {
            btnGekko.SetActive(true);
            buttonGrid.items.Add(btnGekko);
		}

        buttonGrid.ApplyGrid();

	}

	private void OnCompleteTeamworkPowerup()
	{
		StartCoroutine(OnCompleteTeamworkPowerupCo());
	}

	/// <summary>
	/// Waits a frame and a physics step, then restores hidden UI and switches back to the original
	/// hero. isTeamworkActive is cleared last, so new activations stay blocked until then.
	/// </summary>
	private IEnumerator OnCompleteTeamworkPowerupCo()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForFixedUpdate();

		foreach(var o in hideOnPowerup)
		{
			o.SetActive(true);
		}


		camShake.ShakeCamera();

		CharacterManager.instance.SetActivePlayer(originalHero);

		isTeamworkActive = false;
	}

	public void RunTeamworkPowerup()
	{
		StartCoroutine(RunTeamworkPowerupCo());
	}
	
	/// <summary>
	/// Closes the modal and pauses about a second before the chosen hero moves.
	/// </summary>
	private IEnumerator RunTeamworkPowerupCo()
	{
		HeroSelectionModal.SetActive(false);
		yield return new WaitForFixedUpdate();
		yield return new WaitForSeconds(1);
		camShake.ShakeCamera();
		SoundWrp.instance.PlayPowerupActivate(1f);
		
        if(Global.hero == Hero.Catboy)
		{

			// Catboy starts at LeftMost when its row is at or below the player's, otherwise at
			// RightMost, and the other becomes the second tile. Example: LeftMost at row 12 with
			// the player at row 14 gives start LeftMost, second RightMost. The path then continues
			// with tiles at or above the second tile's height, and ignoreTileY keeps them even if
			// they are below the player's row.
			_catBoyStartTile = TeamworkPowerupManager.instance.LeftMost.mapWorldY <= Global.ActivePlayer.currentTile.mapWorldY
				? TeamworkPowerupManager.instance.LeftMost
				: TeamworkPowerupManager.instance.RightMost;
			
			_catBoySecondTile = TeamworkPowerupManager.instance.LeftMost.mapWorldY > Global.ActivePlayer.currentTile.mapWorldY
				? TeamworkPowerupManager.instance.LeftMost
				: TeamworkPowerupManager.instance.RightMost;
			
			_pathToAutoMoveCatboy.Clear();
			_pathToAutoMoveCatboy.Add(_catBoyStartTile);

			foreach (var t in _pathToAutoMove.OrderBy(x => x.mapWorldY))
			{
				if (t.transform.position.y >= _catBoySecondTile.transform.position.y)
				{
					_pathToAutoMoveCatboy.Add(t);
				}
			}
			
			_catBoyStartTile = null;
			_catBoySecondTile = null;

            powerupCatboy.AutoMoveTo(
				_pathToAutoMoveCatboy, 
				OnCompleteTeamworkPowerup, 
				ignoreTileY: true
			);
        } else
        if (Global.hero == Hero.Owlette)
        {
            powerupOwlette.AutoMoveTo(_pathToAutoMove, OnCompleteTeamworkPowerup);
        } else 
        if (Global.hero == Hero.Gekko)
        {
            powerupGekko.AutoMoveTo(_pathToAutoMove, OnCompleteTeamworkPowerup);
		}
	}
	
    /// <summary>
    /// The active player is switched first, and RunTeamworkPowerupCo then chooses its branch from
    /// Global.hero.
    /// </summary>
    public void Select_Catboy()
    {
	    CharacterManager.instance.SetActivePlayer(Hero.Catboy);
        RunTeamworkPowerup();
    }

    public void Select_Owlette()
    {
	    CharacterManager.instance.SetActivePlayer(Hero.Owlette);
        RunTeamworkPowerup();
    }

    public void Select_Gekko()
    {
	    CharacterManager.instance.SetActivePlayer(Hero.Gekko);
        RunTeamworkPowerup();
	}
}

/*
 * Drives the player's animator, facing and direction-change sound from calls made by Player. Each
 * move bumps a run counter that feeds the animator, the camera zoom and, optionally, the move
 * speed. A two-second timer after the last move ends the run, stops the zoom and shows the safe
 * path. A thirty-second timer while standing still opens the pause menu.
 */
using Assets._Project.Code.Scripts.App.Managers;
using System.Collections;
using UnityEngine;

public class PlayerVisuals : MonoBehaviour
{
    Vector3 scaleLeft = new Vector3(-1, 1, 1);
    Vector3 scaleRight = new Vector3(1, 1, 1);

    public Player player;
    public Animator anim;
    public SpriteRenderer body;

    public GameObject characterSwitchFX;

    public const string ANIMKEY_MOVING = "moving";
    public const string ANIMKEY_RUNCOUNT = "runcount";

    int _runcount = 0;
    bool _moving = false;

    private void Awake()
    {
        
    }

    TeamworkPower _teamwork;
    private void Start()
    {
        _teamwork = TeamworkPower.instance;
    }

    /// <summary>
    /// A dry run only recomputes the speed. From the third consecutive move the camera zooms by
    /// runcount/10, so 3 gives 0.3. Dynamic speed is 0.4 on the first move, 0.15 for Catboy or 0.2
    /// for other heroes during a powerup or teamwork, and 0.25 otherwise.
    /// </summary>
    public float IncreaseRunCount(bool isDryRun = false)
    {
        if (!isDryRun) {
            _runcount++;
            anim.SetInteger(ANIMKEY_RUNCOUNT, _runcount);
            if (_runcount > 2) {
                CameraControl.instance.AddRunZoom(_runcount / 10f);
            }
        }

        if (player.enableDynamicMoveSpeed) {

            if (_runcount <= 1 && !player.powerup.isPowerupActive && !_teamwork.isTeamworkActive) {
                player.MoveSpeed = 0.4f;
            } else if (player.powerup.isPowerupActive || _teamwork.isTeamworkActive ) {
                if (Global.hero == Global.Hero.Catboy) {
                    player.MoveSpeed = 0.15f;
                } else {
                    player.MoveSpeed = 0.2f;
                }
            } else {
                player.MoveSpeed = 0.25f;
            }

        }

        if (!isDryRun) {
            // Restarting the coroutine by name means it only completes two seconds after the most
            // recent move.
            StopCoroutine("StopMoveCheck");
            StartCoroutine("StopMoveCheck");
        }

        return player.MoveSpeed;
    }

    /// <summary>
    /// Hides the safe path on every call. The idle timer is stopped when moving starts and started
    /// when it ends.
    /// </summary>
    public void SetMoving(bool v) 
	{
        _moving = v;
		anim.SetBool(ANIMKEY_MOVING, _moving);
        
		PathFind.instance.StopShowSafePath();

        if (v) {
            StopCoroutine("InactiveUserCheck");
        } else {
            StartCoroutine("InactiveUserCheck");
        }
    }

    bool _isMovingLeft = false;
    bool _isMovingRight = false;

    public void SetMovingLeft()
    {
        body.transform.localScale = scaleLeft;
        CheckAudioOnMove(true);
        _isMovingLeft = true;
        _isMovingRight = false;
    }

    public void SetMovingRight()
    {
        body.transform.localScale = scaleRight;
        CheckAudioOnMove(false);
        _isMovingLeft = false;
        _isMovingRight = true;
    }

    /// <summary>
    /// Plays the powerup sound only when the direction reverses during a powerup or teamwork. It is
    /// called before the direction flags change, so the flags still hold the previous direction.
    /// </summary>
    void CheckAudioOnMove(bool isGoingLeft)
    {
        if (player.onPowerUpAudio.clip != null) {
            if (player.powerup.isPowerupActive || _teamwork.isTeamworkActive) {
                if (isGoingLeft) {
                    if (_isMovingRight) {
                        player.sound.Play(player.onPowerUpAudio, pitch:0.3f);
                    }
                } else {
                    if (_isMovingLeft) {
                        player.sound.Play(player.onPowerUpAudio, pitch:0.3f);
                    }
                }
            }
        }
    }

    IEnumerator StopMoveCheck()
    {
        yield return new WaitForSeconds(2);
        anim.SetInteger(ANIMKEY_RUNCOUNT, 0);
        _runcount = 0;
        CameraControl.instance.StopRunZoom();
        // The safe path hint is never shown at Stage5.
        if (Global.difficulty != Global.LevelDifficulty.Stage5) {
            PathFind.instance.ShowSafePath();
        }
    }

    IEnumerator InactiveUserCheck()
    {
        yield return new WaitForSeconds(30);
        if (!_teamwork.isTeamworkActive && !PauseMenu.instance.isShowing) {
            PauseMenu.instance.EnablePauseMenu(true);
        }
    }
}

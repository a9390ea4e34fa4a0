/*
 * Touch control that forwards a press to the currently active hero as a left step, right step or
 * power-up use, chosen by the direction field.
 */
using UnityEngine;

public class MovePlayer : MonoBehaviour {

    public enum Move
    {
        Left,
        Right,
        Powerup
    }

    private Player _player;
    public Move direction;

    private void OnTouchDown(Vector2 pos)
    {
        // Read on each press, so input follows hero switches.
        _player = Global.ActivePlayer;

        switch (direction)
        {
            case Move.Left:
                _player.MoveLeft();
                break;
            case Move.Right:
                _player.MoveRight();
                break;
            case Move.Powerup:
                _player.powerup.ActivatePowerup();
                break;
        }
    }
}

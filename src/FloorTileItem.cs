/*
 * Places an item on a floor tile and moves it between tiles, keeping its sprite draw order current
 * through the SpriteOrderManager. SetCurrentTile snaps the item at once. MoveTo tweens the item
 * there and can flip it to face the direction of travel. The draw order is refreshed after a snap
 * and when a move finishes. When flipping is enabled, currentTile must be set before MoveTo is
 * called.
 */
using UnityEngine;

public class FloorTileItem : MonoBehaviour
{
    public float moveSpeed = 1f;
    public FloorTile currentTile;
    private FloorTile targetTile;
    private Vector3 _pos;
    public SpriteOrderManager spriteOrder;
    public bool enableXFlippingOnMove;
    private bool _isMovingLeft;
    private bool _isMovingRight;
    private Vector3 scaleLeft = new Vector3(-1, 1, 1);
    private Vector3 scaleRight = new Vector3(1, 1, 1);

    private void OnEnable()
    {
        if (spriteOrder == null)
        {
            // If no manager is assigned in the inspector, it falls back to the shared instance
            // each time the object is enabled.
            spriteOrder = SpriteOrderManager.instance;
        }
    }
    
    public void SetCurrentTile(FloorTile tile)
    {
        currentTile = tile;
        _pos = currentTile.transform.position;
        // The item keeps its own z and takes only x and y from the tile, so its depth is not
        // overwritten by the tile's.
        _pos.z = transform.position.z;
        transform.position = _pos;
        spriteOrder.UpdateItemOrderZ(this);
    }

    public void MoveTo(FloorTile tile)
    {
        targetTile = tile;
        _pos = targetTile.transform.position;
        _pos.z = transform.position.z;
        if (enableXFlippingOnMove)
        {
            // Equal x positions take the else branch, so a purely vertical move faces right.
            if (targetTile.transform.position.x < currentTile.transform.position.x)
            {
                SetMovingLeft();
            }
            else
            {
                SetMovingRight();
            }
        }

        // moveSpeed is passed as the tween's time argument. currentTile still holds the old tile
        // until OnCompleteMove runs.
        LeanTween.move(gameObject, _pos, moveSpeed).setEase(LeanTweenType.linear)
            .setOnComplete(OnCompleteMove);
    }

    private void OnCompleteMove()
    {
        currentTile = targetTile;
        spriteOrder.UpdateItemOrderZ(this);
    }

    public void SetMovingLeft()
    {
        transform.localScale = scaleLeft;
        _isMovingLeft = true;
        _isMovingRight = false;
    }

    public void SetMovingRight()
    {
        transform.localScale = scaleRight;
        _isMovingLeft = false;
        _isMovingRight = true;
    }
}

/*
 * Forwards animation on and off calls to the assigned spawn item's dynamic tile adjustments.
 */
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;

public class FloorTileDynamic : MonoBehaviour
{
    
    public FloorTileSpawnItem _item;
    
    public void SetAnimationOn()
    {
        _item.SetAnimDynamicTileAdjustments(true);
    }

    public void SetAnimationOff()
    {
        _item.SetAnimDynamicTileAdjustments(false);
    }
}

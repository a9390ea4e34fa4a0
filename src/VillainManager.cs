/*
 * Spawns one villain at a time from a pool and makes it chase along the pathfinder's smoothed
 * path. TryPlaceVillain allows a spawn only in the Park or default theme on a default or
 * right-hand safe path. SpawnVillain activates a pooled villain on the path's start tile, and
 * CheckIfPlayerIsClose starts the chase once the player nears that tile. moveVillainCo then steps
 * the villain tile by tile and restarts itself until DespawnVillain stops it.
 */
using Assets._Project.Code.Scripts.GamePlaySound;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VillainManager : MonoBehaviour {
    public static VillainManager instance;

    public TileAdjusterManager adjuster;

    PathFind _path;
    TileAdjusterActions _actions;
    FloorTileManager _tileManager;

    Villain _villainUsed;

    int _counterCheck;

    /// <summary>
    /// True from the chase trigger until despawn. It blocks new placements and re-triggering, and
    /// the move loop steps only while it is set.
    /// </summary>
    bool _isBusyVillain;

    FloorTile _startTileForVillain;

    /// <summary>
    /// Cleared only by a successful TryPlaceVillain, so after the first pass every restart takes
    /// the re-anchor branch.
    /// </summary>
    bool _secondRun;

    public bool villainIsActive;

    public List<Villain> villains = new List<Villain>();

    int _spawnCounter = 6;

    public List<FloorTile> villainPath = new List<FloorTile>();

    void Awake ()
    {
        instance = this;
	}

    /// <summary>
    /// Lazily caches the singletons and hides every pooled villain, so re-enabling the manager
    /// resets all villain state.
    /// </summary>
    void OnEnable()
    {
        if (_tileManager == null)
            _tileManager = FloorTileManager.instance;

        if (_actions == null)
            _actions = adjuster.actions;

        if (_path == null)
            _path = PathFind.instance;

        foreach (Villain v in villains)
        {
            v.gameObject.SetActive(false);
        }

        villainIsActive = false;

        _isBusyVillain = false;
    }

    public bool TryPlaceVillain()
    {
        if (villainIsActive)
        {
            return false;
        }

        if (_isBusyVillain)
        {
            return false;
        }

        villainIsActive = false;

        _counterCheck ++;

        if (Global.theme == Global.Theme.Park || Global.theme == Global.Theme._Default)
        {
            if (adjuster.pathType == Global.SafePathType._Default ||
                adjuster.pathType == Global.SafePathType.Right)
            {
                _spawnCounter += 2;

                _counterCheck = 0;
                _secondRun = false;
                _isBusyVillain = false;

                return true;
            }
        }

        // villainIsActive was cleared above, so any other theme or path type returns false.
        return villainIsActive;
    }

    public void SpawnVillain ()
    {
        _startTileForVillain = null;
        _villainUsed = null;

        _villainUsed = villains.PickRandom();
        _villainUsed.gameObject.SetActive(true);

        _startTileForVillain = _path.startTile;

        _villainUsed.TileMover.SetCurrentTile(_startTileForVillain);
        _isBusyVillain = false;

        villainIsActive = true;
    }

    public void CheckIfPlayerIsClose ()
    {
        if (!villainIsActive)
        {
            return;
        }

        if (_isBusyVillain)
        {
            return;
        }

        if(_startTileForVillain == null)
        {
            return;
        }

        // Triggers once the player is within three rows below the villain's start; a start tile at
        // mapWorldY 20 triggers at row 17 or higher.
        if(Global.ActivePlayer.currentTile.mapWorldY >= _startTileForVillain.mapWorldY - 3)
        {
            _isBusyVillain = true;
            // The player stays frozen until the surprise reaction has played.
            Global.ActivePlayer.disableMove = true;

            StartCoroutine("moveVillainCo");
        }
    }

    IEnumerator moveVillainCo ()
    {
        yield return new WaitForEndOfFrame();

        if (_secondRun)
        {
            Global.ActivePlayer.disableMove = false;

            // On later passes, the villain's current tile becomes the new start and the path is
            // copied again. The villain therefore continues from where it stopped, along the
            // newest smoothed path.
            _startTileForVillain = _villainUsed.TileMover.currentTile;
            _villainUsed.TileMover.SetCurrentTile(_startTileForVillain);

            villainPath.Clear();
            villainPath.AddRange(_path.pathSmooth);
        }
        else
        {
            villainPath.Clear();
            villainPath.AddRange(_path.pathSmooth);

            yield return new WaitForEndOfFrame();

            _villainUsed.SetSurprise();
            yield return new WaitForSeconds(0.5f);

            Global.ActivePlayer.disableMove = false;
            _villainUsed.SetRun();
        }

        // Walks only tiles above the start row, lowest first, waiting moveSpeed seconds per tile.
        // If no such tile exists, the pass ends after the frame-end wait and restarts.
        foreach (FloorTile t in villainPath.Where(x => x.mapWorldY > _startTileForVillain.mapWorldY).OrderBy(x => x.mapWorldY))
        {
            if (_isBusyVillain)
            {
                _villainUsed.TileMover.MoveTo(t);
                yield return new WaitForSeconds(_villainUsed.TileMover.moveSpeed);
            }
        }

        _secondRun = true;
        // Started by name, so DespawnVillain's StopCoroutine by name can end the chain.
        StartCoroutine("moveVillainCo");
    }

    public void DespawnVillain()
    {
        StopCoroutine("moveVillainCo");

        villainIsActive = false;
        _isBusyVillain = false;

        if (_villainUsed != null)
        {
            _villainUsed.gameObject.SetActive(false);
        }

        // Also releases the player in case the despawn happens during the surprise freeze.
        Global.ActivePlayer.disableMove = false;

        _startTileForVillain = null;
        _villainUsed = null;
    }
}

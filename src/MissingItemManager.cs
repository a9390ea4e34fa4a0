/*
 * Decides which collectible, if any, a newly generated section spawns, and marks items found when
 * they are collected. ChooseItem returns nothing during the first-time flow and for the first two
 * sections. While at most five items are found, even sections get a random unfound item. After
 * that, sections up to the fifth and every third section get an item, usually an already found
 * one, with a chance at an unfound one after five found-item spawns in a row.
 */
using Assets._Project.Code.Scripts.GamePlaySound;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MissingItemManager : MonoBehaviour
{
    public static MissingItemManager instance;
    public TileAdjusterManager adjuster;
    public List<MissingItem> items = new List<MissingItem>();
    MissingItem _previousItemChosen;
    MissingItem _tmp;
    /// <summary>
    /// Counts found-item spawns since an unfound item was last offered in the late-game branch.
    /// </summary>
    int _foundCounterSpawned;
    MissingItem _missingItem;

    void Awake()
    {
        instance = this;
        _foundCounterSpawned = 0;
    }

    public FloorTileSpawnItem ChooseItem()
    {
        if (FTGameplay.instance.FirstTimeActive)
        {
            return null;
        }

        if (adjuster.actions.countSectionsGenerated < 2)
        {
            return null;
        }

        // Example: with three items found, sections 2, 4 and 6 return an unfound item and odd
        // sections return null.
        if (getTotalItemsFound() <= 5)
        {
            if (adjuster.actions.countSectionsGenerated % 2 == 0)
            {
                return getUnfoundItem().spawnerItem;
            }
        }
        else
        {
            // Example: with six found, sections 2 to 5 spawn an item, then 6, 9, 12 and so on.
            if (adjuster.actions.countSectionsGenerated <= 5 || (adjuster.actions.countSectionsGenerated % 3) == 0)
            {
                if (_foundCounterSpawned >= 5 && getTotalItemsFound() < items.Count)
                {
                    // The integer Range gives 1 to 99, so 49 of 99 values pass; on a miss the
                    // counter keeps rising and the roll repeats next time.
                    if (Random.Range(1, 100) < 50)
                    {
                        _foundCounterSpawned = 0;
                        return getUnfoundItem().spawnerItem;
                    }
                }

                _foundCounterSpawned++;
                _tmp = getFoundItem();
                _tmp.GetFoundStatus();
                return _tmp.spawnerItem;
            }
        }

        return null;
    }

    public bool ApplyFound(FloorTileSpawnItem item)
    {
        // Spawn items without a MissingItem component return false, letting callers tell
        // collectibles apart from other spawns.
        _missingItem = item.GetComponent<MissingItem>();

        if (_missingItem != null)
        {
            if (_missingItem.found)
            {
                SoundWrp.instance.PlayMissingItemCollectedOld();
            }
            else
            {
                SoundWrp.instance.PlayMissingItemCollectedNew();
            }

            _missingItem.SetFound();
            // Set on every collection, repeats included.
            PlayerStats.NewMissingItemsCollected = true;
            return true;
        }

        return false;
    }

    int getTotalItemsFound()
    {
        return items.Count(m => m.found == true);
    }

    MissingItem getUnfoundItem()
    {
        return items.Where(x => x.found == false).PickRandom();
    }

    MissingItem getFoundItem()
    {
        return items.Where(x => x.found == true).PickRandom();
    }
}

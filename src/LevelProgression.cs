/*
 * Cycles Global.theme through City, CityToPark, Park, ParkToCity and back to City, moving at most
 * one step per AddCountAndApply call. How many sections each theme lasts comes from
 * applySettingsByDifficulty, which draws new counts at each transition. Awake and OnEnable both
 * reset to City at Stage1 with a zero count.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;


public class LevelProgression : MonoBehaviour {

    int _sectionCount;
    int _toParkIterator;
    int _toCityIterator;

    private void Awake() {
        Reset();
    }

    private void OnEnable() {
        Reset();
    }

    private void Reset() {
        _sectionCount = 0;
        Global.theme = Global.Theme.City;
        Global.difficulty = Global.LevelDifficulty.Stage1;
        applySettingsByDifficulty();
    }

    private void applySettingsByDifficulty() {
        switch(Global.difficulty) {
            case Global.LevelDifficulty.Stage1:
                _toParkIterator = 6;
                _toCityIterator = 6;
                break;
            case Global.LevelDifficulty.Stage2:
                _toParkIterator = 6;
                _toCityIterator = 6;
                break;
            case Global.LevelDifficulty.Stage3:
                // Both bounds are inclusive, so this yields 4 to 7.
                _toParkIterator = getRandomInt(4, 7);
                _toCityIterator = getRandomInt(4, 6);
                break;
            case Global.LevelDifficulty.Stage4:
                _toParkIterator = getRandomInt(6, 8);
                _toCityIterator = getRandomInt(6, 8);
                break;
            case Global.LevelDifficulty.Stage5:
                _toParkIterator = getRandomInt(6, 10);
                _toCityIterator = getRandomInt(6, 10);
                break;
        }
    }

    int getRandomInt(int min, int max) {
        // The int overload of Random.Range excludes max, hence the +1.
        return UnityEngine.Random.Range(min, max + 1);
    }

    /// <summary>
    /// At Stage1 with a count of 6, calls 1 to 5 stay in City and call 6 switches to CityToPark.
    /// Call 7 redraws the counts, zeroes the counter and enters Park, and six more calls reach
    /// ParkToCity.
    /// </summary>
    public void AddCountAndApply() {
        _sectionCount++;
        switch(Global.theme) {
            case Global.Theme.City:
                if(_toParkIterator != 0 && _sectionCount != 0) {
                    if(_sectionCount % _toParkIterator == 0) {
                        Global.theme = Global.Theme.CityToPark;
                    }
                }

                break;

            case Global.Theme.CityToPark:
                applySettingsByDifficulty();
                _sectionCount = 0;

                Global.theme = Global.Theme.Park;
                break;

            case Global.Theme.Park:
                // Every case in applySettingsByDifficulty sets this to at least 4, so the modulo
                // never divides by zero.
                if(_sectionCount % _toCityIterator == 0) {
                    Global.theme = Global.Theme.ParkToCity;
                }
                break;

            case Global.Theme.ParkToCity:
                applySettingsByDifficulty();
                _sectionCount = 0;
                Global.theme = Global.Theme.City;
                break;

            default:
                // None and _Default fall back to City without resetting the section count.
                Global.theme = Global.Theme.City;
                break;
        }
    }

}

/*
 * Holds shared enums and static game-wide state: the active player, the chosen hero, and the
 * current theme and difficulty, which the gameplay classes read and write.
 */
using UnityEngine;


public static class Global {

    #region Enums

    public enum Hero
    {
        /// <summary>
        /// Hero values start at 1, so the default value 0 matches no hero.
        /// </summary>
        Catboy = 1, 
        Owlette = 2, 
        Gekko = 3
    }

    public enum Theme
    {
        City,
        Park,
        /// <summary>
        /// The transition themes last one AddCountAndApply call each in LevelProgression.
        /// </summary>
        CityToPark,
        ParkToCity,
        None,
        _Default
    }

    public enum LevelDifficulty
    {
        /// <summary>
        /// The numeric values match the stage numbers; LevelProgression has one case per stage.
        /// </summary>
        Stage1 = 1,
        Stage2 = 2,
        Stage3 = 3,
        Stage4 = 4,
        Stage5 = 5
    }

    public enum SafePathType
    {
        Left,
        Right,
        Up,
        Center,
        _Default
    }

    public enum FloorTileType
    {
        StageBoundry,
        Boundry,
        Safe,
    }

    public enum ObstacleType
    {
        Static,
        Dynamic,
        Powerup,
        StaticBoundrySmall,
        Barrier,
        TeamworkPowerup,
        DynamicBoundry,
        MissingItem,
        Smashable
    }

    #endregion


    /// <summary>
    /// FTGameplay uses this without null checks, so it must be set before the tutorial runs.
    /// </summary>
    public static Player ActivePlayer;
    public static Hero hero = Hero.Gekko;
    public static Theme theme;
    public static LevelDifficulty difficulty = LevelDifficulty.Stage1;
}

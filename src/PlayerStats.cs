using UnityEngine;


/// <summary>
/// Holds static player progress for the session: the tutorial flag, powerup and path counters, and
/// missing-item tallies with their highscores.
/// </summary>
public static class PlayerStats {
    /// <summary>
    /// FTGameplay reads this to decide on hints and coins, and FirstTimeDone sets it to true.
    /// </summary>
    public static bool CompletedFirstTimeJourney;
    public static int MaxPowerupsToCollect = 8;
    public static int PowerupsCollected;
    public static int PathCount;
    public static int PathCountHighscore;
    public static int MissingItemsCollectedNew, MissingItemsCollectedTotal, MissingItemsHighscore;
    public static bool NewMissingItemsCollected;


    #region Highscore

    /// <summary>
    /// Raises the highscore only when the current count beats it, then returns the highscore.
    /// </summary>
    public static int UpdatePathCountHighscore() {
        if(PathCount > PathCountHighscore) {
            PathCountHighscore = PathCount;
        }
        return PathCountHighscore;
    }
    /// <summary>
    /// Overwrites the highscore unconditionally, even with a lower value.
    /// </summary>
    public static int UpdatePathCountHighscore(int v) {
        PathCountHighscore = v;
        return PathCountHighscore;
    }

    public static int UpdateMissingItemHighscore() {
        if(MissingItemsCollectedTotal > MissingItemsHighscore) {
            MissingItemsHighscore = MissingItemsCollectedTotal;
        }
        return MissingItemsHighscore;
    }

    public static int UpdateMissingItemHighscore(int v) {
        MissingItemsHighscore = v;
        return MissingItemsHighscore;
    }

    #endregion

}

// The rules the run rests on: the iso grid neighbours, the theme cycle and the high scores on plain objects, then
// the difficulty steps, Player's lose checks and the tutorial's wrong-way counter in a fresh game (IsolatedGame).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;
using static Tests.GamePlayer;

namespace Tests
{
    /// <summary>
    /// The first four tests build plain objects in the test process. The last four pass a static
    /// method name to IsolatedGame.Run, which plays that method in a fresh game.
    /// </summary>
    public class GameplayRulesTests
    {
        [Fact]
        public void FloorTileManagerFindsIsoNeighboursOnEvenAndOddRows()
        {
            // The grid is 5 columns by 4 rows. World coordinates are offset from map coordinates
            // (x+5, y+10), so a lookup that mixed the two would find a different tile or none.
            var manager = Build.Prefab("manager").AddComponent<FloorTileManager>();
            var tiles = new List<FloorTile>();
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 5; x++)
                {
                    var t = Build.Prefab("tile").AddComponent<FloorTile>();
                    t.mapX = x; t.mapY = y; t.mapWorldX = x + 5; t.mapWorldY = y + 10;
                    tiles.Add(t);
                }
            // Single throws when no tile or more than one tile has the coordinates, so a slip in
            // building the grid fails here rather than in an assertion.
            FloorTile At(int x, int y) { return tiles.Single(t => t.mapX == x && t.mapY == y); }
            var even = At(2, 2);
            var odd = At(2, 1);
            // rows alternate half a tile: above is up-left on an even row and straight up the column on an odd row
            Assert.Same(At(1, 3), manager.getTileAbove(tiles, even));
            Assert.Same(At(2, 2), manager.getTileAbove(tiles, odd));
            // Below mirrors above: from even (2,2) it is (3,1), one column right and one row down,
            // and from odd (2,1) it is (2,0), straight down.
            Assert.Same(At(3, 1), manager.getTileBelow(tiles, even));
            Assert.Same(At(2, 0), manager.getTileBelow(tiles, odd));
            // The extra argument 1 changes the answer for the even tile from (1,3) to (2,3).
            Assert.Same(At(2, 3), manager.getTileAbove(tiles, even, 1));
            // Left and right stay in the row and step the x by one, so (2,2) gives (1,2) and
            // (3,2).
            Assert.Same(At(1, 2), manager.getLeftTile(tiles, even));
            Assert.Same(At(3, 2), manager.getRightTile(tiles, even));
            // The world-coordinate variants give the same tiles as the map variants here, even
            // though every tile's world x and y differ from its map x and y.
            Assert.Same(At(1, 3), manager.getTileAboveWorld(tiles, even));
            Assert.Same(At(2, 0), manager.getTileBelowWorld(tiles, odd));
            Assert.Same(At(1, 1), manager.getLeftTileWorld(tiles, odd));
            Assert.Same(At(3, 1), manager.getRightTileWorld(tiles, odd));
            // The simple variant has no half-tile shift: below even (2,2) is (2,1), not (3,1).
            Assert.Same(At(2, 1), manager.getTileBelowSimple(tiles, even));
            // At the edges there is no neighbour: x=0 has nothing to its left and the top row y=3
            // has nothing above. A null tile gives null rather than an exception.
            Assert.Null(manager.getLeftTile(tiles, At(0, 2)));
            Assert.Null(manager.getTileAbove(tiles, At(2, 3)));
            Assert.Null(manager.getTileAbove(tiles, null));
        }

        [Fact]
        public void LevelProgressionCyclesCityToParkAndBack()
        {
            // The object is not built through Build.Prefab, so finally destroys it and the
            // component does not outlive the test.
            var go = new GameObject("progression");
            try
            {
                var progression = go.AddComponent<LevelProgression>();
                var seen = new List<Global.Theme>();
                // Fourteen calls, recording Global.theme after each: a City stretch lasts five
                // calls and a Park stretch six, with one transition call in each direction before
                // the other theme starts.
                for (int i = 0; i < 14; i++) { progression.AddCountAndApply(); seen.Add(Global.theme); }
                var city = Global.Theme.City;
                var park = Global.Theme.Park;
                Assert.Equal(new[] { city, city, city, city, city, Global.Theme.CityToPark, park, park, park, park, park, park, Global.Theme.ParkToCity, city }, seen);
            }
            finally { Object.DestroyImmediate(go); }
        }

        [Fact]
        public void PlayerStatsKeepTheBestPathCountAndItems()
        {
            // An explicit argument of 10 sets the high score. A call without an argument compares
            // PathCount instead: 7 leaves the high score at 10, and 12 raises it to 12.
            Assert.Equal(10, PlayerStats.UpdatePathCountHighscore(10));
            PlayerStats.PathCount = 7;
            Assert.Equal(10, PlayerStats.UpdatePathCountHighscore());
            PlayerStats.PathCount = 12;
            Assert.Equal(12, PlayerStats.UpdatePathCountHighscore());
            // The missing-item high score follows the same rule against
            // MissingItemsCollectedTotal: 2 is set, 1 keeps it at 2, and 3 raises it.
            Assert.Equal(2, PlayerStats.UpdateMissingItemHighscore(2));
            PlayerStats.MissingItemsCollectedTotal = 1;
            Assert.Equal(2, PlayerStats.UpdateMissingItemHighscore());
            PlayerStats.MissingItemsCollectedTotal = 3;
            Assert.Equal(3, PlayerStats.UpdateMissingItemHighscore());
        }

        [Fact]
        public void RunZoomStaysAllowedAfterAStopWithNoZoomToUndo()
        {
            var cam = Build.Prefab("camera").AddComponent<Camera>();
            var control = cam.gameObject.Add<CameraControl>(c => c.cam = cam);
            // Global.ActivePlayer is swapped for a fresh Player and put back in finally, so later
            // tests see the earlier player.
            var saved = Global.ActivePlayer;
            Global.ActivePlayer = Build.Prefab("hero").AddComponent<Player>();
            try
            {
                // Stopping before any zoom has started must not block the next zoom;
                // LeanTween.isTweening shows whether AddRunZoom actually started a tween. Finally
                // cancels the tween.
                control.StopRunZoom(); // before any run zoom
                control.AddRunZoom(1f);
                Assert.True(LeanTween.isTweening(control.gameObject), "the run zoom starts");
            }
            finally { LeanTween.cancel(control.gameObject); Global.ActivePlayer = saved; }
        }

        /// <summary>
        /// Each of these hands the type and the method name to IsolatedGame.Run, so the static
        /// method runs in a fresh copy of the game.
        /// </summary>
        [Fact] public void DifficultyStepsAt5_200_800And1500TilesCleared() { IsolatedGame.Run(GetType(), nameof(Difficulty)); }
        [Fact] public void PlayerLosesWithNoWayOnOrADeadlyObstacleButNotOnATeamworkItem() { IsolatedGame.Run(GetType(), nameof(LoseChecks)); }
        [Fact] public void ThreeWrongWayTapsShowTheOtherHint() { IsolatedGame.Run(GetType(), nameof(WrongWay)); }
        [Fact] public void WithoutTheTutorialTheHeroMovesAfterTheIntroRun() { IsolatedGame.Run(GetType(), nameof(NoTutorial)); }

        static void NoTutorial()
        {
            Launch();
            Tap("btnCatboy");
            WaitFor(() => Hero != null && Tile != null, 15);
            // The flag is switched off only after the hero and its tile exist, and Wait(6) then
            // lets the intro run play out before the first move.
            Hero.enableFirstTimeUserJourney = false; // a round without the first-time journey
            Wait(6);
            var from = Tile;
            Move(Choose());
            // A greater mapWorldY means the hero has gone up the map from the tile it stood on.
            Assert.True(Tile.mapWorldY > from.mapWorldY, "moved on from the intro run's tile");
        }

        static void Difficulty()
        {
            Launch();
            ChooseHero();
            var actions = TileAdjusterManager.instance.actions;
            // AdjustLevelDifficulty is a private coroutine. Draining it with MoveNext runs all of
            // its steps at once, without waiting for frames.
            var adjust = typeof(TileAdjusterActions).GetMethod("AdjustLevelDifficulty", BindingFlags.Instance | BindingFlags.NonPublic);
            // Rows are (tilesCleared, stage, path width), and each threshold is tested on both
            // sides: 4/5, 199/200, 799/800 and 1499/1500. For example, 199 gives stage 2 with
            // width 7 and 200 gives stage 3 with width 5.
            var steps = new[] { (0, 1, 8), (4, 1, 8), (5, 2, 7), (199, 2, 7), (200, 3, 5), (799, 3, 5), (800, 4, 4), (1499, 4, 4), (1500, 5, -1) };
            foreach (var (cleared, stage, width) in steps)
            {
                Hero.tilesCleared = cleared;
                var run = (IEnumerator)adjust.Invoke(actions, null);
                while (run.MoveNext()) { }
                // The stage number is cast to Global.LevelDifficulty, so the enum value with that
                // number is expected.
                Assert.Equal((Global.LevelDifficulty)stage, Global.difficulty);
                // A width of -1 marks the last stage, where the path width is only checked to lie
                // between 2 and 6.
                if (width > 0) Assert.Equal(width, TileAdjusterManager.instance.safePathWidth);
                else Assert.InRange(TileAdjusterManager.instance.safePathWidth, 2, 6);
            }
        }

        static void LoseChecks()
        {
            Launch();
            ChooseHero();
            FinishTutorial();
            var hero = Hero;
            var check = typeof(Player).GetMethod("CheckForLose", BindingFlags.Instance | BindingFlags.NonPublic);
            var isDead = typeof(Player).GetField("_isDead", BindingFlags.Instance | BindingFlags.NonPublic);
            // These are safe tiles more than three rows ahead of the hero with nothing spawned or
            // reserved on them. The test's own spawns are then the only things on them, and at
            // least four are needed.
            var free = FloorTileManager.instance.safeTiles.Where(t => t.mapWorldY > Tile.mapWorldY + 3 && t.tileSpawner.currentSpawnedRef == null && !t.isUsedBySpawn).ToList();
            // LosesOn puts the living hero on the tile with a left way (free[0]) or no way at all,
            // and never a right way. It returns whether CheckForLose killed the hero. The _isDead
            // field and the alive flag are both reset before each call.
            bool LosesOn(FloorTile tile, bool wayOn)
            {
                isDead.SetValue(hero, false);
                hero.alive = true;
                hero.currentTile = tile;
                hero.leftTile = wayOn ? free[0] : null;
                hero.rightTile = null;
                check.Invoke(hero, null);
                return !hero.alive;
            }
            Assert.False(LosesOn(free[1], true));
            Assert.True(LosesOn(free[1], false), "no tile either way");
            var obstacle = free[2];
            // An obstacle spawned on free[2] kills the hero even though a left way is open.
            obstacle.tileSpawner.SpawnChosen(obstacle.tileSpawner.obstacle[0]);
            Assert.True(LosesOn(obstacle, true), "a deadly obstacle");
            var teamwork = free[3];
            teamwork.SetActivateTeamworkPowerup();
            // Holds confirms that the spawned item is the teamwork one before the check; the hero
            // then survives even with no way on.
            Assert.True(Holds(teamwork, s => s.isTeamwork));
            Assert.False(LosesOn(teamwork, false), "a teamwork item with no way on");
        }

        static void WrongWay()
        {
            Launch();
            ChooseHero();
            FinishTutorial();
            var ft = FTGameplay.instance;
            var right = Hero.rightTile;
            // With no right tile, the first two MoveRight calls leave the moveLeft hint hidden.
            // The third shows the hint and sets busyShouldMoveLeft.
            Hero.rightTile = null;
            Hero.MoveRight();
            Hero.MoveRight();
            Wait(0.2f);
            Assert.False(Shown("moveLeft"));
            Hero.MoveRight();
            Wait(0.2f);
            Assert.True(Shown("moveLeft") && ft.busyShouldMoveLeft, "the other hint after three tries");
            // Restoring the right tile and making a real left move hides the hint before the
            // mirrored case runs with the left tile removed.
            Hero.rightTile = right;
            Move("btnLeft");
            Assert.False(Shown("moveLeft"));
            Hero.leftTile = null;
            Hero.MoveLeft();
            Hero.MoveLeft();
            Wait(0.2f);
            Assert.False(Shown("moveRight"));
            Hero.MoveLeft();
            Wait(0.2f);
            Assert.True(Shown("moveRight"));
        }
    }
}

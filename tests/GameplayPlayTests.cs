// Jobs 9, 10, 11 and 16 played from the Menu, each in a fresh copy of the game (IsolatedGame) by GamePlayer,
// which taps btnLeft and btnRight as a person reading the screen would.
using System.IO;
using System.Linq;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.App.Managers.Sound;
using UnityEngine;
using Xunit;
using static Tests.GamePlayer;

namespace Tests
{
    /// <summary>
    /// Each Fact passes a method name to IsolatedGame.Run, which invokes it in a fresh copy of the
    /// game with console output captured, and starts another copy, up to three tries, when a
    /// PlayUntil fails with the NotReached message.
    /// </summary>
    public class GameplayPlayTests
    {
        [Fact] public void Job11_TutorialHintsCoinsCountdownAndHelp() { IsolatedGame.Run(GetType(), nameof(Tutorial)); }
        [Fact] public void Job09_RunMovesCountsGeneratesAndDespawns() { IsolatedGame.Run(GetType(), nameof(RunAhead)); }
        [Fact] public void Job10_LosingSavesTheScoreAndShowsTheEndScreen() { IsolatedGame.Run(GetType(), nameof(LoseAndAgain)); }
        [Fact] public void Job16_PauseResumeSoundIdleAndAppPause() { IsolatedGame.Run(GetType(), nameof(Pause)); }
        [Fact] public void Job21_ClipEventsPlayTheWalkAndTurnAFanDeadly() { IsolatedGame.Run(GetType(), nameof(ClipEvents)); }

        static void Tutorial()
        {
            Launch();
            ChooseHero();
            var ft = FTGameplay.instance;
            WaitFor(() => Shown("moveLeft"), 10);
            // The && short-circuits: PauseOpens runs only when the pause button is shown, and it
            // resumes if the menu opened, so the assert fails only when the pause menu can open
            // during the tutorial.
            Assert.False(Shown("btnPause") && PauseOpens(), "no pause during the tutorial");
            // The first hint asks for left, so a right tap must leave that hint in place.
            Move("btnRight");
            Assert.True(Shown("moveLeft") && !Shown("moveRight"), "a wrong-way tap is ignored");
            Move("btnLeft");
            Assert.True(Shown("moveRight") && !Shown("moveLeft"));
            Move("btnRight");
            Wait(1.5f);
            var coins = Holding(s => s.isPowerup);
            // Three coins are placed after the hints, and the distance counter stays "0" for the
            // whole tutorial.
            Assert.Equal(3, coins.Count);
            Assert.Equal("0", Hero.pathCount.text);
            // Tap is used rather than Move so the loop goes on while the hero walks: up to 40
            // taps, 0.3 s apart, toward the nearest coin until the countdown shows.
            for (int i = 0; i < 40 && !Shown("countdown"); i++) { Tap(Choose(Coin)); Wait(0.3f); }
            Assert.True(Shown("countdown"), "a coin starts the countdown");
            // Once one coin is taken, none of the coins are left.
            Assert.Empty(Holding(s => s.isPowerup));
            Move("btnLeft");
            Assert.Equal("0", Hero.pathCount.text);
            WaitFor(() => !ft.FirstTimeActive, 6);
            Assert.True(Shown("pathCount") && PlayerStats.CompletedFirstTimeJourney);

            // Help replays the hints, without coins, and gives the run back
            Tap("btnPause");
            Wait(0.5f);
            Tap("btnHelp");
            Wait(0.5f);
            // Help from the pause menu closes it and starts the tutorial again at its first hint.
            Assert.True(ft.FirstTimeActive && Shown("moveLeft") && !Shown("pauseMenu"));
            Move("btnLeft");
            Move("btnRight");
            Wait(0.5f);
            Assert.False(ft.FirstTimeActive);
            // After the replayed hints, two safe moves must add exactly two to tilesCleared.
            int count = Hero.tilesCleared;
            Run(2);
            Assert.Equal(count + 2, Hero.tilesCleared);
        }

        static bool PauseOpens()
        {
            Tap("btnPause");
            Wait(0.5f);
            bool open = Shown("pauseMenu");
            // Resuming when the menu opened leaves the game running for the rest of the test.
            if (open) { Tap("btnResume"); Wait(0.5f); }
            return open;
        }

        static void RunAhead()
        {
            Launch();
            ChooseHero();
            FinishTutorial();
            // The lowest row at the start is kept so the end can show that old rows were removed.
            var first = FloorTileManager.instance.tiles.Min(t => t.mapWorldY);
            int sections = TileAdjusterManager.instance.actions.countSectionsGenerated;
            float y = Hero.transform.position.y;
            for (int i = 1; i <= 40; i++)
            {
                var before = Hero.transform.position;
                int cleared = Hero.tilesCleared;
                var button = Choose();
                Move(button);
                Assert.True(Hero.alive, "safe move " + i);
                Assert.True(Hero.tilesCleared > cleared);
                Assert.Equal(Hero.tilesCleared.ToString(), Hero.pathCount.text);
                // A gain of more than one tile comes from a powerup run, where the direction check
                // does not hold; for a single step, y must rise, and left must lower x while right
                // raises it.
                if (Hero.tilesCleared == cleared + 1)
                    Assert.True(Hero.transform.position.y > before.y && (button == "btnLeft") == (Hero.transform.position.x < before.x), button + " moves up that way");
            }
            Wait(1);
            Assert.Equal(Global.LevelDifficulty.Stage2, Global.difficulty);
            Assert.True(TileAdjusterManager.instance.actions.countSectionsGenerated > sections, "new sections ahead");
            // New rows must reach more than 6 units above the hero, and no row may be left more
            // than 16 units below.
            Assert.True(FloorTileManager.instance.tiles.Max(t => t.transform.position.y) > Hero.transform.position.y + 6);
            Assert.True(FloorTileManager.instance.tiles.Min(t => t.mapWorldY) > first, "old tiles despawned");
            Assert.True(FloorTileManager.instance.tiles.All(t => t.transform.position.y > Hero.transform.position.y - 16));
        }

        static void LoseAndAgain()
        {
            var prefs = Launch();
            ChooseHero();
            FinishTutorial();
            // Five safe moves come first, so the score is above zero before Lose walks into a
            // deadly tile or a dead end.
            Run(5);
            Lose();
            Assert.False(Hero.alive);
            var lostOn = Tile;
            // tilesCleared includes the losing step, so the saved highscore and the end screen
            // show steps - 1: 9 cleared tiles give highscore=8.
            int steps = Hero.tilesCleared;
            Assert.True(LoseEffects.instance.overlay.activeSelf && Hero.loseModal.activeSelf && !Shown("btnPause"));
            Wait(0.5f);
            // Half a second after the loss, the hero must stand below the tile it lost on.
            Assert.True(Hero.transform.position.y < lostOn.transform.position.y, "back one tile");
            Assert.Contains("highscore=" + (steps - 1), File.ReadAllText(prefs));
            // The end screen loads only after a further delay, so it is absent now and present
            // three seconds later.
            Assert.DoesNotContain("[Scene] EndScreen", Output);
            Wait(3);
            Assert.Contains("[Scene] EndScreen", Output);
            Assert.Equal((steps - 1).ToString(), GameObject.Find("txtDistanceRan").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal((steps - 1).ToString(), GameObject.Find("txtDistanceHighscore").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(PlayerStats.MissingItemsCollectedTotal.ToString(), GameObject.Find("txtMissingItemsFound").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(PlayerPrefs.GetInt("mihigh").ToString(), GameObject.Find("txtTotalMissingItems").GetComponent<UnityEngine.UI.Text>().text);

            // Again: to the Menu, and the second game of the launch starts with the countdown only
            Tap("btnAgain");
            WaitFor(() => Shown("btnGekko"), 10);
            Tap("btnGekko");
            // The second game of the launch shows the countdown without the move hints, and three
            // moves then show "3".
            WaitFor(() => FTGameplay.instance != null && FTGameplay.instance.FirstTimeActive, 15);
            WaitFor(() => Shown("countdown"), 3);
            Assert.False(Shown("moveLeft"));
            WaitFor(() => !FTGameplay.instance.FirstTimeActive, 5);
            Run(3);
            Assert.Equal("3", Hero.pathCount.text);
        }

        static void Pause()
        {
            Launch();
            ChooseHero();
            FinishTutorial();
            // The pause drops the volume of this gameplay music source to 0.3, and the resume
            // brings it back to 1.
            var music = Assets._Project.Code.Scripts.GamePlaySound.SoundWrp.instance.gameplayMusic;
            Tap("btnPause");
            Wait(0.5f);
            Assert.True(Shown("pauseMenu") && !Shown("btnPause"));
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0.3f, music.volume);
            int count = Hero.tilesCleared;
            // Move waits for arrival only when timeScale is above zero, so while paused it returns
            // after a quarter second and tilesCleared must stay the same.
            Move("btnLeft");
            Assert.Equal(count, Hero.tilesCleared);

            // The sound button mutes the Music group with no wait needed, and a second tap sets it
            // back to 1.
            Tap("btnSound");
            Assert.Equal(0f, SoundManager.GetVolume(SndGrp.Music));
            Assert.True(Shown("soundOff") && !Shown("soundOn"));
            Tap("btnSound");
            Assert.Equal(1f, SoundManager.GetVolume(SndGrp.Music));

            Tap("btnResume");
            Wait(0.5f);
            Assert.True(!Shown("pauseMenu") && Shown("btnPause"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1f, music.volume);
            Run(1);
            Assert.Equal(count + 1, Hero.tilesCleared);

            // With no input for 29 s the menu stays closed, and 1.5 s more, past 30 s, opens it.
            Wait(29);
            Assert.False(Shown("pauseMenu"));
            Wait(1.5f);
            Assert.True(Shown("pauseMenu"), "30 s idle");
            Tap("btnResume");
            Wait(0.5f);
            // The host's pause command must open the pause menu and stop time; resume does not
            // close that menu, so btnResume is tapped after it.
            Example.Host.Command("pause");
            Assert.True(Shown("pauseMenu") && Time.timeScale == 0, "app pause");
            Example.Host.Command("resume");
            Tap("btnResume");
            Wait(0.5f);
            Run(1);
            Assert.Equal(count + 2, Hero.tilesCleared);
        }

        static void ClipEvents()
        {
            Launch();
            ChooseHero();
            FinishTutorial();
            // the moving clip starts the walk at 0.3 of its pitch, the standing clip stops it when the hero arrives
            var walk = Hero.GetComponent<PlayerAudio>().walk;
            Wait(0.5f);
            Tap(Choose());
            Wait(0.05f);
            // 0.05 s after the tap, the walk sound plays at pitch 0.3, compared to three decimal
            // places; half a second later the hero has arrived and the sound has stopped.
            Assert.Equal(0.3f, SoundManager.GetPlayingSource(walk).pitch, 3);
            Wait(0.5f);
            Assert.False(SoundManager.IsPlaying(walk));

            // beside a fan ahead, with another way on (else a deadly fan leaves no safe move), another fan when it is
            // out of reach: its clip turns its tile deadly and safe again, and the hero who steps on it then loses
            FloorTile fan = null;
            // beside holds on a tile that is not deadly, with the fan as one neighbour and a tile
            // that is not deadly as the other, so the hero can wait there while the fan turns
            // deadly.
            System.Func<FloorTile, bool> beside = t => fan != null && !Deadly(t) && new[] { true, false }.Any(left => Next(t, left) == fan && Next(t, !left) != null && !Deadly(Next(t, !left)));
            PlayUntil(() =>
            {
                // A fan is picked more than one row ahead and picked again once the hero reaches
                // its row; beside is also PlayUntil's goal, steering moves toward such a tile for
                // up to 300 moves.
                if (fan == null || fan.mapWorldY <= Tile.mapWorldY) fan = Holding(s => s.dynamicLoseTileSelf).FirstOrDefault(t => t.mapWorldY > Tile.mapWorldY + 1);
                return beside(Tile);
            }, 300, beside);
            // Waiting for deadly, then safe, then deadly again sees a full turn of the fan's clip
            // and leaves the tile deadly for the step onto it.
            WaitFor(() => fan.makesPlayerLose, 4);
            WaitFor(() => !fan.makesPlayerLose, 4);
            WaitFor(() => fan.makesPlayerLose, 4);
            // The button is whichever side's Next tile is the fan.
            Move(Next(Tile, true) == fan ? "btnLeft" : "btnRight");
            Assert.True(Tile == fan && !Hero.alive);
        }
    }
}

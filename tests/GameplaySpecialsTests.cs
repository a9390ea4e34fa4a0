// Jobs 12 to 15 played from the Menu, each in a fresh copy of the game (IsolatedGame) by GamePlayer, which follows
// PathFind's path toward coins, teamwork tiles or missing items as a person reading the screen would.
using System.IO;
using System.Linq;
using Assets._Project.Code.Scripts.App.Managers;
using Example;
using PrileMex;
using UnityEngine;
using Xunit;
using static Tests.GamePlayer;

namespace Tests
{
    /// <summary>
    /// Each test plays one job from the Menu in its own fresh game through IsolatedGame.Run.
    /// </summary>
    public class GameplaySpecialsTests
    {
        [Fact] public void Job12_CoinsFillTheBarAndAFullBarRunsThePath() { IsolatedGame.Run(GetType(), nameof(Coins)); }
        [Fact] public void Job13_TeamworkChoiceRunsTheChosenHeroAndGivesTheOriginalBack() { IsolatedGame.Run(GetType(), nameof(Teamwork)); }
        [Fact] public void Job14_VillainInTheParkRunsAheadWhenNearAndLeavesOutOfView() { IsolatedGame.Run(GetType(), nameof(Villain)); }
        [Fact] public void Job15_MissingItemPickedUpCountedSavedAndShown() { IsolatedGame.Run(GetType(), nameof(MissingItems)); }

        static void Coins()
        {
            Launch();
            ChooseHero();
            FinishTutorial();
            var path = PathFind.instance;
            // Once coins are showing, every tile holding one must lie on PathFind's smoothed path,
            // and the first goal is 8.
            PlayUntil(() => Holding(s => s.isPowerup).Count > 0, 20);
            Assert.All(Holding(s => s.isPowerup), t => Assert.Contains(t, path.pathSmooth));
            Assert.Equal(8, PlayerStats.MaxPowerupsToCollect);
            var ui = PowerupUIManager.instance;
            int collected = PlayerStats.PowerupsCollected;
            float fill = ui.globalBar.bar.fillAmount;
            // PlayUntil heads for coins until the collected count grows. Half a second later the
            // bar's fill must be higher than before.
            PlayUntil(() => PlayerStats.PowerupsCollected > collected, 20, Coin);
            Wait(0.5f);
            Assert.True(ui.globalBar.bar.fillAmount > fill, "a coin fills the bar");

            // the last coin: slow motion, then the hero runs the path with the effects on
            bool slow = false;
            // Up to 150 taps toward coins. After each tap it waits in 0.05 s steps, at least four
            // and at most twenty, while the hero moves or is blocked, and notes whether slow
            // motion was ever on. It stops as soon as the powerup starts.
            for (int i = 0; i < 150 && Hero.alive && !Hero.powerup.isPowerupActive; i++)
            {
                Tap(Choose(Coin));
                for (int f = 0; f < 20 && (f < 4 || Hero.IsMoving || Hero.disableMove) && !Hero.powerup.isPowerupActive; f++) { Wait(0.05f); slow |= SlowMotion.instance.slowmotionActive; }
            }
            Assert.True(Hero.powerup.isPowerupActive, "a full bar starts the powerup");
            Assert.True(slow, "slow motion");
            Assert.Equal(12, PlayerStats.MaxPowerupsToCollect);
            Assert.True(ui.full.activeSelf && !ui.normal.activeSelf);
            Wait(0.5f);
            Assert.True(Shown("powerupFX") && Hero.powerup.effectBlur.enabled && Hero.playerVisuals.anim.GetBool("powerup"));
            // Breakable tiles are captured when the powerup starts. When it ends, at least one
            // must have no spawned item left or a spawned item whose anim has break set.
            var smashables = Holding(s => s.breakable);
            int cleared = Hero.tilesCleared;
            WaitFor(() => !Hero.powerup.isPowerupActive, 20);
            Assert.True(Hero.tilesCleared > cleared + 3, "the hero ran along the path");
            Assert.True(smashables.Count > 0 && smashables.Any(t => t.tileSpawner.currentSpawnedItemFromPool == null || t.tileSpawner.currentSpawnedItemFromPool.anim.GetBool("break")), "Gekko smashes");
            Assert.False(Shown("powerupFX") || Hero.powerup.effectBlur.enabled);
            // Afterwards the count is back to 0, the bar is normal again, and its fill is 0.2 to
            // three decimals.
            Assert.Equal(0, PlayerStats.PowerupsCollected);
            Assert.True(ui.normal.activeSelf && !ui.full.activeSelf);
            Assert.Equal(0.2f, ui.globalBar.bar.fillAmount, 3);
            Assert.True(Hero.alive);
        }

        static void Teamwork()
        {
            Launch();
            ChooseHero();
            FinishTutorial();
            var teamwork = TeamworkPower.instance;
            // This is the hero before the choice; it is expected back as Gekko once teamwork ends.
            var gekko = Hero;
            // coins taken on the way (the powerup runs go far), then left alone, so that no powerup despawns the section
            for (int i = 0; i < 4 && !teamwork.HeroSelectionModal.activeSelf; i++)
            {
                PlayUntil(() => Holding(s => s.isTeamwork).Count > 0, 600, Coin);
                PlayUntil(() => teamwork.HeroSelectionModal.activeSelf || Holding(s => s.isTeamwork).Count == 0, 40, t => Holds(t, s => s.isTeamwork), Coin);
            }
            Assert.True(TileAdjusterManager.instance.actions.countSectionsGenerated > 10 && teamwork.isTeamworkActive);
            Assert.True(Tile.TeamworkPowerupToActivate && Holding(s => s.isTeamwork).Count > 0);
            Assert.True(Shown("btnTwCatboy") && Shown("btnTwOwlette") && !Shown("btnTwGekko") && Shown("extraGekko") && !Shown("btnPause"));
            int cleared = Hero.tilesCleared;
            Wait(0.5f);
            var vo = GameObject.Find("btnTwCatboy").GetComponent<TeamworkPowerButton>().audioOnTouch;
            Tap("btnTwCatboy");
            // The tapped button's voice clip must be playing at volume 0.3.
            Assert.Equal(0.3f, SoundManager.GetPlayingSource(vo).volume, 3);
            Wait(0.5f);
            Assert.False(Shown("heroChoice"));
            // Catboy becomes the active hero with its body shown, and the original body is hidden.
            // The reverse must hold once teamwork ends.
            Assert.True(Global.hero == Global.Hero.Catboy && Hero == CharacterManager.instance.Player_Catboy && Body(Hero) && !Body(gekko));
            WaitFor(() => !teamwork.isTeamworkActive, 30);
            Assert.True(Global.hero == Global.Hero.Gekko && Hero == gekko && Body(gekko) && !Body(CharacterManager.instance.Player_Catboy) && Shown("btnPause"));
            Assert.True(Hero.tilesCleared > cleared + 3, "the chosen hero ran the path");
            Wait(1);
            Run(3);
            Assert.True(Hero.alive && Hero.tilesCleared >= cleared + 6, "the run goes on");
        }

        /// <summary>
        /// The trailing space after the name stops a sound from also matching a longer name that
        /// starts the same way.
        /// </summary>
        static int Heard(string sound) { return Output.Split('\n').Count(l => l.Contains("name=" + sound + " ")); }

        static bool Body(Player hero) { return hero.playerVisuals.body.gameObject.activeSelf; }

        static void Villain()
        {
            Launch();
            ChooseHero();
            FinishTutorial();
            var villains = VillainManager.instance;
            PlayUntil(() => villains.villainIsActive, 400, Coin);
            Assert.True(TileAdjusterManager.instance.actions.countSectionsGenerated > 10 && Global.theme == Global.Theme.Park);
            // Exactly one villain object is active, and it must start on the smoothed path.
            var villain = villains.villains.Single(v => v.gameObject.activeSelf);
            var start = villain.TileMover.currentTile;
            Assert.Contains(start, PathFind.instance.pathSmooth);
            // The hero heads for the villain's start tile until the villain's anim has the
            // surprise trigger. At that point the hero must be within three rows below the start.
            PlayUntil(() => villain.anim.HasTrigger("surprise"), 60, t => t == start, Coin);
            Assert.True(Tile.mapWorldY >= start.mapWorldY - 3 && Tile.mapWorldY < start.mapWorldY, "within three rows");
            Wait(1);
            Assert.True(villain.anim.HasTrigger("moving") && villain.TileMover.currentTile.mapWorldY > start.mapWorldY, "runs ahead along the path");
            Assert.Contains(villain.TileMover.currentTile, PathFind.instance.pathSmooth);
            // The powerup theme is counted first, so its count can show that no powerup played
            // while the villain ran off.
            int powerups = Heard("powerup_theme");
            PlayUntil(() => !villains.villainIsActive, 150, null, Coin);
            Assert.False(villain.gameObject.activeSelf);
            // Once gone, the villain is inactive and more than 5 units above the hero.
            Assert.True(villain.transform.position.y > Hero.transform.position.y + 5 && Heard("powerup_theme") == powerups, "left out of view, ahead: " + villain.transform.position.y + " hero " + Hero.transform.position.y);
        }

        static void MissingItems()
        {
            // five items found in an earlier launch: the first item offered is an unfound one
            var prefs = Path.GetTempFileName();
            // The first five names are written as found before Launch, so the first item offered
            // must be an unfound one.
            File.WriteAllLines(prefs, Scenes.MissingItemNames.Take(5).Select(k => k + "=1"));
            Launch(prefs);
            ChooseHero();
            FinishTutorial();
            PlayUntil(() => Holding(s => s.isMissingItem).Count > 0, 40);
            var tile = Holding(s => s.isMissingItem)[0];
            var key = tile.tileSpawner.currentSpawnedItem.GetComponent<MissingItem>().uniqueKey;
            Assert.Contains(key, Scenes.MissingItemNames);
            Assert.False(MissingItemManager.instance.items.Single(m => m.uniqueKey == key).found, "an unfound item first");
            // Heading for that tile until one item is collected; the counter text, the prefs file
            // and the new-item sound in Output must all follow.
            PlayUntil(() => PlayerStats.MissingItemsCollectedTotal > 0, 40, t => t == tile);
            Assert.Equal(PlayerStats.MissingItemsCollectedTotal.ToString(), Hero.missingItemCount.text);
            Assert.Contains(key + "=1", File.ReadAllText(prefs));
            Assert.Contains("missing_item_new", Output);
            Assert.False(Holds(tile, s => s.isMissingItem));

            // six found now: found items come back, each offered as found once saved, and picked up as old ones
            System.Func<int> saved = () => Scenes.MissingItemNames.Count(k => PlayerPrefs.GetInt(k, 0) == 1);
            // Up to 300 steps toward missing items. At every step, each item on offer must show a
            // found flag equal to its saved state. It stops once the old-item sound is heard.
            PlayUntil(() =>
            {
                foreach (var m in Holding(s => s.isMissingItem).Select(t => MissingItemManager.instance.items.Single(i => i.uniqueKey == t.tileSpawner.currentSpawnedItem.GetComponent<MissingItem>().uniqueKey)))
                    Assert.True(m.found == (PlayerPrefs.GetInt(m.uniqueKey, 0) == 1), m.uniqueKey + " offered as found " + m.found);
                return Output.Contains("name=missing_item_old ");
            }, 300, t => Holds(t, s => s.isMissingItem));
            // New items collected equal the saved count minus the five preloaded, and the new and
            // old sound counts match the new and old collected counts.
            Assert.Equal(saved() - 5, PlayerStats.MissingItemsCollectedNew);
            Assert.Equal((PlayerStats.MissingItemsCollectedNew, PlayerStats.MissingItemsCollectedTotal - PlayerStats.MissingItemsCollectedNew), (Heard("missing_item_new"), Heard("missing_item_old")));

            // after the run: the Menu's new-items marker, and the missing items screen shows it found
            Lose();
            int found = saved();
            WaitFor(() => Shown("btnAgain"), 5);
            Wait(1);
            Assert.Equal(PlayerStats.MissingItemsCollectedTotal.ToString(), GameObject.Find("txtMissingItemsFound").GetComponent<UnityEngine.UI.Text>().text);
            Tap("btnAgain");
            WaitFor(() => Shown("btnMissingItems"), 10);
            Wait(1);
            Assert.True(Shown("missingItemsIconAnimated") && Shown("missingItemsFoundEffect") && !Shown("missingItemsIconStatic"));
            Tap("btnMissingItems");
            WaitFor(() => Shown("btnBack"), 10);
            Wait(1);
            var ui = Object.FindObjectsOfType<Assets._Project.Code.Scripts.MissingItems.MissingItemUI>().Single(u => u.item.uniqueKey == key);
            Assert.True(ui.found.activeSelf && !ui.unfound.activeSelf);
            Assert.Equal(found, Object.FindObjectsOfType<Assets._Project.Code.Scripts.MissingItems.MissingItemUI>().Count(u => u.found.activeSelf));
        }
    }
}

// The rules jobs 12-15 rest on: the powerup goal, the teamwork and villain placement checks on plain objects, then
// the missing item choice and pick-up sounds and Gekko's smash during a powerup in a fresh game (IsolatedGame).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.GamePlaySound;
using Example;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.GamePlayer;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using PathType = Global.SafePathType;
using Level = Global.LevelDifficulty;
using Theme = Global.Theme;

namespace Tests
{
    /// <summary>
    /// The first three tests check rules on plain objects. The last two play in a fresh game
    /// through IsolatedGame.Run.
    /// </summary>
    public class GameplaySpecialRulesTests
    {
        [Fact]
        public void PowerupGoalFillsTheBarAndGrowsBy4WhileUnder30()
        {
            var bar = Build.Prefab("barGlobal").AddComponent<Image>();
            // The Image is wrapped in a PowerupUIItem that serves as the manager's global bar. The
            // normal and full objects are bare prefabs, so their activeSelf alone shows which bar
            // state is on.
            var ui = Build.Prefab("powerupBar").Add<PowerupUIManager>(u => u.globalBar = bar.gameObject.Add<PowerupUIItem>(b => b.bar = bar));
            (ui.normal, ui.full) = (Build.Prefab("barNormal"), Build.Prefab("barFull"));
            var powerup = Build.Prefab("hero").Add<Powerup>(p => p.powerupUIManager = ui);
            // The active player and both powerup counters are saved as a tuple and restored in
            // finally, because the test writes these static values.
            var saved = (Global.ActivePlayer, PlayerStats.MaxPowerupsToCollect, PlayerStats.PowerupsCollected);
            Global.ActivePlayer = powerup.gameObject.AddComponent<Player>();
            try
            {
                // Pairs are (goal, goal after reaching it). Goals 8 and 28 grow by 4 to 12 and 32,
                // while 30 and 32 stay as they are. A goal grows only while it is under 30, and 28
                // still grows past it.
                foreach (var (goal, next) in new[] { (8, 12), (28, 32), (30, 30), (32, 32) })
                {
                    // Each round resets the bar to normal. Collected then starts three below the
                    // goal (0 for 8), so the loop adds coins until it is one short.
                    ui.SetNormal();
                    (PlayerStats.MaxPowerupsToCollect, PlayerStats.PowerupsCollected) = (goal, goal == 8 ? 0 : goal - 3);
                    while (PlayerStats.PowerupsCollected < goal - 1) Assert.False(powerup.AddToPowerup(), "under " + goal);
                    Assert.True(goal == PlayerStats.MaxPowerupsToCollect && ui.normal.activeSelf && !ui.full.activeSelf, "before " + goal);
                    // The coin that reaches the goal returns true, switches the normal bar off and
                    // the full bar on, and sets the next goal.
                    Assert.True(powerup.AddToPowerup(), "the goal " + goal + " reached");
                    Assert.True(next == PlayerStats.MaxPowerupsToCollect && ui.full.activeSelf && !ui.normal.activeSelf, "after " + goal);
                }
            }
            finally
            {
                // Cancels any tween on the bar object so none outlives the test.
                LeanTween.cancel(bar.gameObject);
                (Global.ActivePlayer, PlayerStats.MaxPowerupsToCollect, PlayerStats.PowerupsCollected) = saved;
            }
        }

        [Fact]
        public void TeamworkPowerupNeedsAWideSectionParkOrCityACenterOrRightPathAndNoVillain()
        {
            var adjuster = Build.Prefab("tileAdjuster").AddComponent<TileAdjusterManager>();
            adjuster.actions = adjuster.gameObject.Add<TileAdjusterActions>(a => a.adjuster = adjuster);
            var villains = Build.Prefab("villains").AddComponent<VillainManager>();
            var go = new GameObject("teamwork");
            // The object is kept inactive while the component is added, so OnEnable only runs
            // after the adjuster has been assigned.
            go.SetActive(false);
            var manager = go.Add<TeamworkPowerupManager>(m => m.adjuster = adjuster);
            var saved = (Global.difficulty, Global.theme, VillainManager.instance, TeamworkPowerupManager.instance);
            try
            {
                go.SetActive(true); // OnEnable takes the adjuster's actions
                VillainManager.instance = villains;
                // Try first restores a baseline that passes: Stage4, City, no active villain,
                // previous width 3, width 8, height 10, Center path. It then applies one change
                // and returns TryTeamworkPowerup.
                bool Try(Action change)
                {
                    (Global.difficulty, Global.theme, villains.villainIsActive) = (Level.Stage4, Theme.City, false);
                    (adjuster.safePathWidthPrevious, adjuster.safePathWidth, adjuster.heightSection, adjuster.pathType) = (3, 8, 10, PathType.Center);
                    change?.Invoke();
                    return manager.TryTeamworkPowerup();
                }
                Assert.True(Try(null));
                // Park with a Right path passes, as does width 2 with height 4, since 2 + 2 fits
                // in 4.
                Assert.True(Try(() => { Global.theme = Theme.Park; adjuster.pathType = PathType.Right; }));
                Assert.True(Try(() => { adjuster.safePathWidth = 2; adjuster.heightSection = 4; }));
                Assert.False(Try(() => Global.difficulty = Level.Stage5), "Stage5");
                // A previous width of 2 fails, while a current width of 2 passes above, so the
                // previous width is held to a stricter limit.
                Assert.False(Try(() => adjuster.safePathWidthPrevious = 2), "previous width 2");
                Assert.False(Try(() => { adjuster.safePathWidth = 9; adjuster.heightSection = 20; }), "width 9");
                // Width 8 needs 8 + 2 = 10 rows. A height of 10 passes and a height of 9 fails;
                // width 9 fails even with a height of 20.
                Assert.False(Try(() => adjuster.heightSection = 9), "width + 2 over the height");
                // Only City and Park pass among the themes, and only Center and Right among the
                // path types.
                foreach (var t in new[] { Theme.CityToPark, Theme.ParkToCity, Theme.None, Theme._Default }) Assert.False(Try(() => Global.theme = t), "" + t);
                foreach (var p in new[] { PathType.Left, PathType.Up, PathType._Default }) Assert.False(Try(() => adjuster.pathType = p), "" + p);
                Assert.False(Try(() => villains.villainIsActive = true), "villain");
            }
            finally
            {
                (Global.difficulty, Global.theme, VillainManager.instance, TeamworkPowerupManager.instance) = saved;
                Object.DestroyImmediate(go);
            }
        }

        [Fact]
        public void VillainIsPlacedOnlyInTheParkOnARightPathAndNotWhileOneIsActive()
        {
            var adjuster = Build.Prefab("tileAdjuster").AddComponent<TileAdjusterManager>();
            // The villain manager is wired to a fresh adjuster. Only Global.theme is saved,
            // because the other values belong to objects made in this test.
            var villains = Build.Prefab("villains").Add<VillainManager>(v => v.adjuster = adjuster);
            var theme = Global.theme;
            try
            {
                bool Try(Global.Theme t, PathType p, bool active = false)
                {
                    (Global.theme, adjuster.pathType, villains.villainIsActive) = (t, p, active);
                    return villains.TryPlaceVillain();
                }
                Assert.True(Try(Theme.Park, PathType.Right));
                // _Default passes on either side, Park with a _Default path and a _Default theme
                // with Right, while Left, Center, Up, City, both transitions and None all fail.
                Assert.True(Try(Theme.Park, PathType._Default));
                Assert.True(Try(Theme._Default, PathType.Right));
                Assert.False(Try(Theme.Park, PathType.Right, true), "a villain is active");
                foreach (var p in new[] { PathType.Left, PathType.Center, PathType.Up }) Assert.False(Try(Theme.Park, p), "" + p);
                foreach (var t in new[] { Theme.City, Theme.CityToPark, Theme.ParkToCity, Theme.None }) Assert.False(Try(t, PathType.Right), "" + t);
            }
            finally { Global.theme = theme; }
        }

        [Fact] public void MissingItemsChosenBySectionAndFoundCountAndPickedUpWithTheirSound() { IsolatedGame.Run(GetType(), nameof(MissingItems)); }
        [Fact] public void GekkoSmashesABreakableDuringAPowerupAndLosesOnItWithout() { IsolatedGame.Run(GetType(), nameof(GekkoSmash)); }

        static void MissingItems()
        {
            // Launch returns the path of the prefs file that the game writes; the end of the test
            // reads it.
            var prefs = Launch();
            ChooseHero();
            var manager = MissingItemManager.instance;
            var items = manager.items;
            // At sets the count of generated sections and asks ChooseItem. Found asserts an item
            // was chosen and reads that item's found flag. Find saves the first n keys as 1 and
            // has each of those items reread its state through GetFoundStatus.
            FloorTileSpawnItem At(int sections) { manager.adjuster.actions.countSectionsGenerated = sections; return manager.ChooseItem(); }
            bool Found(FloorTileSpawnItem s) { Assert.NotNull(s); return items.Single(m => m.spawnerItem == s).found; }
            void Find(int n) { foreach (var m in items.Take(n)) { PlayerPrefs.SetInt(m.uniqueKey, 1); m.GetFoundStatus(); } }

            Assert.True(FTGameplay.instance.FirstTimeActive);
            // While the first-time journey is active, nothing is chosen even at section 4.
            Assert.Null(At(4));
            FTGameplay.instance.FirstTimeActive = false;
            Assert.True(At(0) == null && At(1) == null, "before section two");
            // The loop runs with 0 found and then with 5 found. In both, even sections 2, 4 and 10
            // give an unfound item and odd sections 3, 5 and 9 give none.
            foreach (int found in new[] { 0, 5 })
            {
                Find(found);
                foreach (int s in new[] { 2, 4, 10 }) Assert.False(Found(At(s)), found + " found, section " + s);
                foreach (int s in new[] { 3, 5, 9 }) Assert.Null(At(s));
            }
            // With six found the pattern changes: sections 2 through 6 all give a found item, and
            // 7, 8, 10 and 11 give none.
            Find(6);
            foreach (int s in new[] { 2, 3, 4, 5, 6 }) Assert.True(Found(At(s)), "6 found, section " + s);
            foreach (int s in new[] { 7, 8, 10, 11 }) Assert.Null(At(s));
            // Seed 5 makes the 200 draws at sections 9 and 12 repeat from run to run. Run starts
            // at 5, so the first unfound item is allowed. After that, each unfound item must come
            // after at least five found ones, and the whole loop needs more than ten unfound items
            // and some run longer than five.
            Random.InitState(5);
            int run = 5, unfound = 0, longest = 0;
            for (int i = 0; i < 200; i++)
            {
                if (Found(At(i % 2 == 0 ? 9 : 12))) { run++; longest = Math.Max(longest, run); continue; }
                Assert.True(run >= 5, "unfound after " + run + " found");
                (run, unfound) = (0, unfound + 1);
            }
            Assert.True(unfound > 10 && longest > 5, unfound + " unfound, longest run " + longest);

            // ApplyFound on spawned items: their MissingItem reads the saved state on Awake
            var pool = GameObject.Find("pool_level").GetComponent<SpawnPool>();
            // Spawned takes a prefab by name from the level pool. Old and New report which collect
            // sound is playing.
            FloorTileSpawnItem Spawned(string name) { return pool.Spawn(name, Vector3.zero, Quaternion.identity).GetComponent<FloorTileSpawnItem>(); }
            bool Old() { return SoundManager.IsPlaying(SoundWrp.instance.collectMissingItemOld); }
            bool New() { return SoundManager.IsPlaying(SoundWrp.instance.collectMissingItemNew); }
            PlayerStats.NewMissingItemsCollected = false;
            // A coin is not a missing item, so ApplyFound returns false and neither the flag nor a
            // sound is set.
            Assert.False(manager.ApplyFound(Spawned("coin")), "a coin");
            Assert.False(PlayerStats.NewMissingItemsCollected || Old() || New());
            // items[0] is among the six saved, so it spawns already found. ApplyFound plays the
            // old sound and still sets NewMissingItemsCollected.
            var old = Spawned(items[0].uniqueKey);
            Assert.True(old.GetComponent<MissingItem>().found && manager.ApplyFound(old));
            Assert.True(Old() && !New() && PlayerStats.NewMissingItemsCollected, "old sound");
            PlayerStats.NewMissingItemsCollected = false;
            // items[11] is not among the six saved, so ApplyFound plays the new sound, marks the
            // item found, and writes 1 both to PlayerPrefs and to the prefs file.
            var key = items[11].uniqueKey;
            var fresh = Spawned(key);
            Assert.True(!fresh.GetComponent<MissingItem>().found && manager.ApplyFound(fresh));
            Assert.True(New() && PlayerStats.NewMissingItemsCollected && fresh.GetComponent<MissingItem>().found, "new sound");
            Assert.Equal(1, PlayerPrefs.GetInt(key, 0));
            Assert.Contains(key + "=1", File.ReadAllLines(prefs));
            Find(items.Count); // with every item found, a found one comes where an unfound one would
            for (int i = 0; i < 20; i++) Assert.True(Found(At(9)), "all found");
        }

        static void GekkoSmash()
        {
            Launch();
            ChooseHero("btnGekko");
            FinishTutorial();
            Assert.Equal(Global.Hero.Gekko, Global.hero);
            const BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
            var (check, isDead) = (typeof(Player).GetMethod("CheckForLose", own), typeof(Player).GetField("_isDead", own));
            // These are the same free tiles as in the lose checks. SetSpawnAllowed puts a
            // Smashable obstacle on free[1] and returns it.
            var free = FloorTileManager.instance.safeTiles.Where(t => t.mapWorldY > Tile.mapWorldY + 3 && t.tileSpawner.currentSpawnedRef == null && !t.isUsedBySpawn).ToList();
            var tile = free[1];
            var smash = tile.SetSpawnAllowed(true, true, Global.ObstacleType.Smashable);
            Assert.True(smash != null && smash.breakable && smash.makesPlayerLose && smash.anim != null, "a smashable on the tile");
            bool Broken() { return smash.anim.GetBool("break"); }
            // Survives revives the hero on the smashable tile with a left way open and clears the
            // break bool. It then sets the powerup and teamwork flags, runs CheckForLose, turns
            // both flags off again and reports whether the hero lived.
            bool Survives(bool powerup, bool teamwork)
            {
                isDead.SetValue(Hero, false);
                (Hero.alive, Hero.currentTile, Hero.leftTile, Hero.rightTile) = (true, tile, free[0], null);
                smash.anim.SetBool("break", false);
                (Hero.powerup.isPowerupActive, TeamworkPower.instance.isTeamworkActive) = (powerup, teamwork);
                check.Invoke(Hero, null);
                (Hero.powerup.isPowerupActive, TeamworkPower.instance.isTeamworkActive) = (false, false);
                return Hero.alive;
            }
            Assert.True(Survives(true, false) && Broken(), "smashed during the powerup");
            Assert.True(Survives(false, true) && Broken(), "smashed during teamwork");
            // With Global.hero set to Catboy, the hero survives the powerup but nothing breaks;
            // Gekko is set back before the last case.
            Global.hero = Global.Hero.Catboy;
            Assert.True(Survives(true, false) && !Broken(), "only Gekko smashes");
            Global.hero = Global.Hero.Gekko;
            // With neither flag on, the hero loses and the obstacle stays whole.
            Assert.False(Survives(false, false) || Broken(), "loses without the powerup");
        }
    }
}

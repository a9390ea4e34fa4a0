// A test-side player for the Gameplay scene. It looks at the game as a person looks at the screen (the hero's
// tile, the safe tiles ahead, obstacles, coins and PathFind's glowing path) and plays only through the host's
// commands (tap, wait, pause). It runs in-process, inside IsolatedGame: a fresh load of the game's assemblies
// with their own static state, as a process of its own would have, but with the game's objects at hand.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Example;
using UnityEngine;

namespace Tests
{
    /// <summary>Runs a static method of this assembly in a fresh copy of the start and the game (own static state).</summary>
    public sealed class IsolatedGame : AssemblyLoadContext
    {
        static readonly string[] Own = { "UnityEngine", "Plugins", "Assembly-CSharp", "Example", "Tests" };
        static int _count;

        IsolatedGame() : base("game" + ++_count) { }

        protected override Assembly Load(AssemblyName name)
        {
            return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }

        /// <summary>Calls type.method() in the fresh copy; its console output (the start's log) is returned, and
        /// is added to the message of a failure. A log with an error or exception fails too. When the player did not
        /// reach what the test plays for (a random layout it lost on, or that did not bring it), a new copy plays
        /// again, up to three times, as a person would start another run.</summary>
        public static string Run(Type type, string method)
        {
            for (int tries = 1; ; tries++)
            {
                try { return RunOnce(type, method); }
                catch (Xunit.Sdk.XunitException e) when (tries < 3 && e.Message.StartsWith(NotReached)) { }
            }
        }

        internal const string NotReached = "not reached in ";

        static string RunOnce(Type type, string method)
        {
            var copy = new IsolatedGame().LoadFromAssemblyPath(typeof(IsolatedGame).Assembly.Location).GetType(type.FullName);
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            AppContext.SetData("GamePlayer.Output", output);
            try { copy.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null); }
            catch (TargetInvocationException e)
            {
                var tail = GameRun.Tail(output.ToString(), 40);
                if (e.InnerException is Xunit.Sdk.XunitException) throw new Xunit.Sdk.XunitException(e.InnerException.Message + "\n" + e.InnerException.StackTrace + "\n---\n" + tail);
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally { Console.SetOut(console); }
            GameRun.AssertClean(output.ToString());
            return output.ToString();
        }
    }

    public static class GamePlayer
    {
        /// <summary>The start's log so far (inside IsolatedGame.Run).</summary>
        public static string Output { get { return AppContext.GetData("GamePlayer.Output").ToString(); } }
        public static Player Hero { get { return Global.ActivePlayer; } }
        public static FloorTile Tile { get { return Hero.currentTile; } }

        /// <summary>Starts the game with a new prefs file and plays the title to the Menu.</summary>
        public static string Launch(string prefs = null)
        {
            prefs = prefs ?? Path.GetTempFileName();
            Host.Setup(new[] { "--prefs", prefs, "--seed", "1" });
            Host.Start();
            WaitFor(() => GameObject.Find("btnPlay") != null, 40);
            Tap("btnPlay");
            WaitFor(() => GameObject.Find("btnGekko") != null, 10);
            return prefs;
        }

        /// <summary>From the Menu, taps the hero's button and waits until the hero stands on the path.</summary>
        public static void ChooseHero(string button = "btnGekko")
        {
            Tap(button);
            WaitFor(() => FTGameplay.instance != null && Hero != null && Tile != null && FTGameplay.instance.FirstTimeActive, 15);
        }

        public static void Wait(float seconds) { Host.Command("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public static void Tap(string name) { Host.Command("tap " + name); }

        /// <summary>Taps a move button and lets the hero arrive (and finish a powerup run).</summary>
        public static void Move(string button)
        {
            Tap(button);
            Wait(0.25f);
            if (Time.timeScale > 0) WaitFor(() => !Hero.alive || !(Hero.IsMoving || Hero.powerup.isPowerupActive || Hero.disableMove), 20);
        }

        public static bool Shown(string name) { return GameObject.Find(name) != null; }

        public static void WaitFor(Func<bool> done, float maxSeconds)
        {
            for (float t = 0; t < maxSeconds && !done(); t += 0.1f) Wait(0.1f);
            Xunit.Assert.True(done(), "waited " + maxSeconds + " s in vain");
        }

        /// <summary>The tile a tap moves the hero to, found as Player finds it: the nearest safe tile within one unit
        /// of a point one unit up and one to the side.</summary>
        public static FloorTile Next(FloorTile from, bool left)
        {
            var key = (from, left);
            if (_next.TryGetValue(key, out var found)) return found;
            var p = (Vector2)from.transform.position + new Vector2(left ? -1 : 1, 1);
            return _next[key] = FloorTileManager.instance.safeTiles.Where(t => t != null && ((Vector2)t.transform.position - p).sqrMagnitude <= 1f)
                .OrderBy(t => ((Vector2)t.transform.position - p).sqrMagnitude).FirstOrDefault();
        }
        static readonly Dictionary<(FloorTile, bool), FloorTile> _next = new Dictionary<(FloorTile, bool), FloorTile>();

        /// <summary>A tile the hero loses on, or a fan's, which may turn deadly under the hero.</summary>
        public static bool Deadly(FloorTile t)
        {
            return (t.makesPlayerLose && t.isUsedBySpawnRef != null && t.isUsedBySpawnRef.gameObject.activeInHierarchy)
                || Holds(t, s => s.makesPlayerLose || s.dynamicLoseTileSelf);
        }

        public static bool DeadEnd(FloorTile t) { return Next(t, true) == null && Next(t, false) == null; }

        public static bool Holds(FloorTile t, Func<FloorTileSpawnItem, bool> what)
        {
            return t.tileSpawner.currentSpawnedRef != null && t.tileSpawner.currentSpawnedItem != null && what(t.tileSpawner.currentSpawnedItem);
        }

        /// <summary>How far a walk from this tile can go (up to depth), or 1000 and more when it reaches the goal.</summary>
        static int Score(FloorTile t, int depth, Func<FloorTile, bool> goal, Func<FloorTile, bool> avoid)
        {
            if (goal != null && goal(t)) return 1000 + depth;
            if (Deadly(t) || DeadEnd(t)) return -1000;
            if (avoid != null && avoid(t)) return -500;
            if (depth == 0) return 0;
            return 1 + new[] { Next(t, true), Next(t, false) }.Where(n => n != null).Max(n => Score(n, depth - 1, goal, avoid));
        }

        /// <summary>The button toward the goal if one is in reach, else the one that keeps the hero going longest,
        /// nearer PathFind's path on a tie, around the tiles to avoid; null when neither button has a tile.</summary>
        public static string Choose(Func<FloorTile, bool> goal = null, int depth = 8, Func<FloorTile, bool> avoid = null)
        {
            _next.Clear();
            var options = new[] { "btnLeft", "btnRight" }.Select(b => new { b, t = Next(Tile, b == "btnLeft") }).Where(o => o.t != null).ToList();
            if (options.Count == 0) return null;
            var path = PathFind.instance.pathSmooth.Where(t => t != null);
            return options.OrderByDescending(o => Score(o.t, depth, goal, avoid))
                .ThenBy(o => path.Where(t => t.mapWorldY == o.t.mapWorldY).Select(t => Math.Abs(t.transform.position.x - o.t.transform.position.x)).DefaultIfEmpty(99).Min())
                .First().b;
        }

        /// <summary>Obeys the hints, walks to a coin, and waits out the countdown.</summary>
        public static void FinishTutorial()
        {
            var ft = FTGameplay.instance;
            WaitFor(() => ft.busyShouldMoveLeft, 10);
            Move("btnLeft");
            WaitFor(() => ft.busyShouldMoveRight, 2);
            Move("btnRight");
            WaitFor(() => !ft.StillBusy, 2);
            Wait(1);
            for (int i = 0; i < 40 && !Hero.disableMove && ft.FirstTimeActive; i++) Move(Choose(Coin));
            WaitFor(() => !ft.FirstTimeActive, 6);
        }

        /// <summary>Plays safe moves.</summary>
        public static void Run(int moves)
        {
            for (int i = 0; i < moves && Hero.alive; i++) Move(Choose());
        }

        /// <summary>Plays safe moves, toward the goal when one is in reach, and takes a teamwork hero, until done; fails if it
        /// never is.</summary>
        public static void PlayUntil(Func<bool> done, int maxMoves, Func<FloorTile, bool> goal = null, Func<FloorTile, bool> avoid = null)
        {
            for (int i = 0; i < maxMoves && Hero.alive && !done(); i++) Step(goal, avoid);
            Xunit.Assert.True(done(), IsolatedGame.NotReached + maxMoves + " moves; alive " + Hero.alive);
        }

        /// <summary>One move, or the teamwork hero choice when it is open.</summary>
        static void Step(Func<FloorTile, bool> goal, Func<FloorTile, bool> avoid = null)
        {
            if (!TeamworkPower.instance.HeroSelectionModal.activeSelf) { Move(Choose(goal, 8, avoid)); return; }
            Tap(Shown("btnTwCatboy") ? "btnTwCatboy" : "btnTwOwlette");
            WaitFor(() => !TeamworkPower.instance.isTeamworkActive, 30);
        }

        public static bool Coin(FloorTile t) { return Holds(t, s => s.isPowerup); }

        /// <summary>The tiles that hold a spawned item of this kind.</summary>
        public static List<FloorTile> Holding(Func<FloorTileSpawnItem, bool> what)
        {
            return FloorTileManager.instance.tiles.Where(t => t != null && Holds(t, what)).ToList();
        }

        /// <summary>Walks into the nearest obstacle or dead end.</summary>
        public static void Lose()
        {
            for (int i = 0; i < 200 && Hero.alive; i++) Step(t => Deadly(t) || DeadEnd(t));
        }
    }
}

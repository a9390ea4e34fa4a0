// Job 21: the behaviours a scene puts on its objects, each on an object of a scene loaded on the stand-in (its
// callbacks run as the player runs them; animator calls are made as Unity's animator makes them), then the rules
// they rest on. The engine is static: each test loads its own scene in Single mode.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.App.Managers.Sound;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.Utils.Mecanim;
using Assets._Project.Code.Scripts.Utils.MonsterTween;
using Assets.Plugins.Spine;
using Assets.QuareLio;
using Assets.QuareLio.Utils;
using Example;
using UnityEngine;
using Xunit;
using static Tests.Stage;
using GameWrp = Assets._Project.Code.Scripts.GamePlaySound.SoundWrp;
using UtilWrp = Assets._Project.Code.Scripts.Utilz.SoundWrp;
using GOTween = Assets._Project.Code.Scripts.Utils.Tween;

namespace Tests;

/// <summary>Loads scenes built in the test, as the player loads a scene file.</summary>
static class Stage
{
    /// <summary>
    /// Only grows, so every Load registers a scene name (Stage1, Stage2, ...) that no earlier Load
    /// in the run used.
    /// </summary>
    static int _count;
    /// <summary>The errors and exceptions logged since the last load; a test fails on any it did not expect.</summary>
    public static readonly List<string> Errors = new List<string>();
    /// <summary>
    /// Read once, when Stage is first used and before Watch swaps Debug.Sink. Each new sink
    /// therefore forwards to this original writer, and tests do not stack wrappers on one another.
    /// </summary>
    static readonly Action<LogType, string> Console = Debug.Sink;

    /// <summary>Starts a test: logs still go where they went, and errors are kept for the test to check.</summary>
    public static void Watch()
    {
        Errors.Clear();
        // Only Error and Exception lines are kept, while warnings pass through. A failed
        // Debug.Assert still counts, because the engine logs it as an Error.
        Debug.Sink = (type, text) => { Console(type, text); if (type == LogType.Error || type == LogType.Exception) Errors.Add(text); };
    }

    /// <summary>Builds and loads a scene in Single mode (the previous one is destroyed) and runs until its Start calls are done.</summary>
    public static void Load(Action build)
    {
        // Time is static. A test that changed timeScale (ObjectBehaviours sets it to 0) would
        // otherwise slow or freeze the next test's scene.
        Time.timeScale = 1f;
        var name = "Stage" + (++_count);
        Engine.RegisterScene(name, build);
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        // LoadScene only queues the load for the end of a frame. The first Step runs that frame
        // and loads the scene; the second is the scene's first frame, where Start runs.
        Engine.Step();
        Engine.Step();
    }

    /// <summary>
    /// Clips are 0.2 s long unless told otherwise, so a sound played once has ended twelve frames
    /// later. Tests that need a sound to last give it 5 or 10 s.
    /// </summary>
    public static AudioMetaData Sound(string name, float seconds = 0.2f) { return new AudioMetaData { clip = Build.Clip(name, seconds) }; }

    public static GameObject Find(string name) { return GameObject.Find(name); }
    public static bool Playing(AudioMetaData meta) { return SoundManager.IsPlaying(meta); }
}

/// <summary>Counts the messages and enables it receives.</summary>
public sealed class Inbox : MonoBehaviour
{
    /// <summary>
    /// done counts Done messages. GOSequence and GOEvents send these here by name, because the
    /// tests set their message to "Done".
    /// </summary>
    public int enables, done;
    void OnEnable() { enables++; }
    /// <summary>
    /// Has no caller in code: it is reached only as a message sent by name.
    /// </summary>
    void Done() { done++; }
}

public class BehaviourTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so errors are cleared and watched afresh every
    /// time.
    /// </summary>
    public BehaviourTests() { Stage.Watch(); }
    /// <summary>
    /// Fails the test for any error or exception logged during it, even when all its asserts
    /// passed.
    /// </summary>
    public void Dispose() { Assert.Empty(Stage.Errors); }

    /// <summary>
    /// These are local values. For the root objects these tests find, that is also the world
    /// position, since a transform without a parent uses its local position.
    /// </summary>
    static Vector3 Pos(string name) { return Find(name).transform.localPosition; }
    static Vector3 Scale(string name) { return Find(name).transform.localScale; }

    /// <summary>
    /// Each tween object starts at scale 2, so a scale tween that ends at its rest scale (2) can be
    /// told apart from the default 1. wire runs last and can override the 0.5 s duration and
    /// tweenValue 3.
    /// </summary>
    static GOTween TweenGo(string name, GOTween.Type type, Vector3 at, Action<GOTween> wire = null)
    {
        var go = Build.Go(name, null, at);
        go.transform.localScale = new Vector3(2, 2, 2);
        return go.Add<GOTween>(t => { t.type = type; t.duration = 0.5f; t.tweenValue = 3; wire?.Invoke(t); });
    }

    [Fact]
    public void TweensMoveScaleFadeAndTurnTheirObjects()
    {
        Load(() =>
        {
            Build.Camera();
            TweenGo("top", GOTween.Type.MoveInFromTop, new Vector3(0, 1, 0));
            TweenGo("bottom", GOTween.Type.MoveInFromBottom, new Vector3(0, 1, 0));
            TweenGo("left", GOTween.Type.MoveInFromLeft, new Vector3(1, 0, 0));
            TweenGo("right", GOTween.Type.MoveInFromRight, new Vector3(1, 0, 0));
            TweenGo("in", GOTween.Type.BounceIn, Vector3.zero);
            TweenGo("out", GOTween.Type.BounceOut, Vector3.zero);
            TweenGo("bob", GOTween.Type.BobUpAndDown, new Vector3(0, 5, 0));
            TweenGo("onStart", GOTween.Type.MoveInFromTop, Vector3.zero, t => { t.onEnable = false; t.onStart = true; });
            // These two play only when disabled, moving out by disableTweenValue 4 over 0.5 s.
            // exit keeps tweening after its object is switched off, because stopOnDisable is
            // false.
            TweenGo("exit", GOTween.Type.MoveInFromRight, Vector3.zero, t => { t.onEnable = false; t.onDisable = true; t.stopOnDisable = false; t.disableTweenValue = 4; t.disableDuration = 0.5f; });
            TweenGo("exitStop", GOTween.Type.MoveInFromRight, Vector3.zero, t => { t.onEnable = false; t.onDisable = true; t.disableTweenValue = 4; t.disableDuration = 0.5f; });
            Build.SpriteGo("pulse", null, Vector3.zero).gameObject.Add<SpriteAlphaPulse>(p => { p.from = 1; p.to = 0; p.time = 0.5f; p.loops = 1; p.onStart = false; p.disableOnComplete = true; });
            Build.Go("spin").Add<Rotate>(r => { r.rotateZ = true; r.rotateSpeed = 90; });
        });

        // Mid-way each mover is off its rest pose on the side it comes from, the bounce-in is small.
        Assert.True(Pos("top").y > 1.5f && Pos("bottom").y < 0.5f && Pos("left").x < 0.5f && Pos("right").x > 1.5f);
        Assert.True(Scale("in").x < 1f && Scale("out").x > 1f); Assert.True(Pos("onStart").y > 0.5f);
        Assert.True(Find("pulse").GetComponent<SpriteRenderer>().color.a < 1f);
        float bobLow = 5, turned = Find("spin").transform.localEulerAngles.z;
        // 90 frames of 1/60 s make 1.5 s, so every 0.5 s tween has ended and the spinner at 90°/s
        // turns 135°. bobLow keeps the lowest height the bob reaches.
        for (int i = 0; i < 90; i++) { Engine.Step(); bobLow = Math.Min(bobLow, Pos("bob").y); }

        Assert.Equal(1f, Pos("top").y, 3); Assert.Equal(1f, Pos("bottom").y, 3);
        Assert.Equal(1f, Pos("left").x, 3); Assert.Equal(1f, Pos("right").x, 3);
        Assert.Equal(0f, Pos("onStart").y, 3); Assert.Equal(2f, Scale("in").x, 3);
        // A bobLow of 2 is the rest height 5 less tweenValue 3.
        Assert.Equal(0f, Scale("out").x, 3); Assert.Equal(2f, bobLow, 1);
        Assert.True(LeanTween.isTweening(Find("bob")));
        Assert.Null(Find("pulse")); // faded out and back, then switched itself off
        // turned was read after Load's two frames (about 3°), so the angle stays below 360° and
        // the difference needs no wrap-around.
        Assert.Equal(135f, Find("spin").transform.localEulerAngles.z - turned, 0);

        // Disabling plays the exit tween (with stopOnDisable too); with stopOnDisable the bob stops at its rest pose.
        var exit = Find("exit");
        exit.SetActive(false);
        // exitStop is disabled through its component, not its object, so it can still be found by
        // name for the last check.
        Find("exitStop").GetComponent<GOTween>().enabled = false;
        var bob = Find("bob");
        // The bob runs 0.2 s first, so the check below shows it was put back at its rest height of
        // 5, not merely left unmoved.
        Engine.Run(0.2f);
        bob.SetActive(false);
        Assert.Equal(5f, bob.transform.localPosition.y, 3); Assert.False(LeanTween.isTweening(bob));
        Engine.Run(0.6f);
        // 0.6 s covers the 0.5 s exit tweens: both end 4 (disableTweenValue) to the right of their
        // start at 0.
        Assert.Equal(4f, exit.transform.position.x, 3); Assert.Equal(4f, Pos("exitStop").x, 3);
    }

    [Fact]
    public void UITweenPulsesAndMovesThereAndBackThenCallsBack()
    {
        Load(() =>
        {
            foreach (var n in new[] { "pulse", "reverse", "quick", "down", "up" }) Build.Go(n, null, new Vector3(0, 5, 0));
        });
        int calls = 0;
        Action done = () => calls++;
        Find("pulse").pulse(done);
        UITween.pulseReverse(Find("reverse"), done);
        UITween.pulseQuick(Find("quick"), done);
        UITween.moveDown(Find("down"), done);
        UITween.moveUp(Find("up"), done);
        // Start values are the rest pose (scale 1, height 5), so each tracked extreme moves only
        // if its tween goes that way.
        float big = 0, small = 1, low = 5, high = 5;
        // 30 frames make 0.5 s.
        for (int i = 0; i < 30; i++)
        {
            Engine.Step();
            big = Math.Max(big, Scale("pulse").x);
            small = Math.Min(small, Scale("reverse").x);
            high = Math.Max(high, Pos("up").y);
            low = Math.Min(low, Pos("down").y);
        }
        // Peaks: pulse grows to 1.2, reverse shrinks to 1/1.2 ≈ 0.833, and up and down move 0.5
        // from 5.
        Assert.Equal(1.2f, big, 2); Assert.Equal(1 / 1.2f, small, 2);
        Assert.Equal(5.5f, high, 2); Assert.Equal(4.5f, low, 2);
        // Every tween ran its callback once and returned to where it began.
        Assert.Equal(5, calls); Assert.Equal(1f, Scale("pulse").x, 3);
        Assert.Equal(5f, Pos("down").y, 3);
    }

    [Fact]
    public void UITweenStartsNoSecondTweenWhileOneRuns()
    {
        Load(() => Build.Go("button"));
        var go = Find("button");
        int first = 0, second = 0;
        go.pulse(() => first++);
        Engine.Step();
        // Both calls come one frame into the running pulse. The test expects them dropped, not
        // queued: second is still 0 after 0.5 s.
        go.pulse(() => second++);
        UITween.moveDown(go, () => second++);
        Engine.Run(0.5f);
        Assert.Equal(1, first); Assert.Equal(0, second);
        Assert.Equal(1f, go.transform.localScale.x, 3);
        go.pulse(() => second++); // once it is done, the next one runs
        Engine.Run(0.5f);
        Assert.Equal(1, second);
    }

    [Fact]
    public void MonsterTweenRunsTweenInstancesAndTimeouts()
    {
        Load(() => Build.Go("panel"));
        var panel = Find("panel").transform;
        var tween = new TweenInstance { duration = 0.5f };
        int started = 0, completed = 0, killed = 0, fired = 0;
        tween.Started += () => started++;
        // Updated gets the tween's progress t, from 0 to 1, and places the panel at x = 10 × t.
        tween.Updated += t => panel.localPosition = new Vector3(t * 10, 0, 0);
        tween.Completed += () => completed++;
        tween.Killed += t => killed++;
        tween.Play();
        Engine.Run(0.25f);
        // 0.25 s into the 0.5 s tween is about half way, near x 5.
        Assert.InRange(panel.localPosition.x, 3f, 7f);
        // 0.75 s in all is past the end: x is 10 and Completed has run once.
        Engine.Run(0.5f);
        Assert.Equal(10f, panel.localPosition.x, 3); Assert.Equal(1, started);
        Assert.Equal(1, completed); Assert.False(tween.Running);

        tween.Play();
        Engine.Run(0.1f);
        // Stop(false) comes 0.1 s into the second run. The panel must stay where it is, and
        // Completed must not run again.
        tween.Stop(false);
        var stoppedAt = panel.localPosition.x;
        Engine.Run(0.5f);
        Assert.Equal(stoppedAt, panel.localPosition.x); Assert.Equal(1, completed);
        tween.Play();
        // Killed right after Play: Killed runs once and Used turns false.
        tween.Kill();
        Engine.Run(0.5f);
        Assert.Equal(1, killed); Assert.False(tween.Used);

        // never adds 100, so any run of it would show in fired. KillTimeout is given the same
        // delegate object that was set.
        Action fire = () => fired++, never = () => fired += 100;
        MonsterTween.SetTimeout(fire, 0.3f);
        MonsterTween.SetTimeout(never, 0.3f);
        MonsterTween.KillTimeout(never);
        // 0.2 s falls short of the 0.3 s timeouts; the next 0.2 s takes the total to 0.4 s, past
        // them.
        Engine.Run(0.2f);
        Assert.Equal(0, fired);
        Engine.Run(0.2f);
        Assert.Equal(1, fired);
        MonsterTween.SetTimeout(fire, 0.1f); // the same callback can be set again once it has fired
        Engine.Run(0.2f);
        Assert.Equal(2, fired);
    }

    [Fact]
    public void TweenInstanceReversesAndPausesWhereItIs()
    {
        Load(() => Build.Go("x"));
        var tween = new TweenInstance { duration = 1f };
        float value = -1;
        int done = 0, doneReverse = 0;
        tween.Updated += t => value = t;
        tween.Completed += () => done++;
        tween.CompletedReverse += () => doneReverse++;

        // Reverse() before any frame starts at the end, so Updated has already given 1.
        tween.Reverse(); // from the end back to the start
        Assert.Equal(1f, value, 3);
        Engine.Run(0.5f);
        // Half of the 1 s duration back gives about 0.5.
        Assert.InRange(value, 0.4f, 0.6f);
        tween.Pause();
        Engine.Run(0.5f);
        // Half a second spent paused leaves the value where it was.
        Assert.InRange(value, 0.4f, 0.6f);
        Assert.True(tween.Paused);
        tween.Resume();
        // 0.6 s more covers the remaining 0.5 s: the value reaches 0, and only CompletedReverse
        // runs.
        Engine.Run(0.6f);
        Assert.Equal(0f, value, 3); Assert.Equal(1, doneReverse);
        Assert.Equal(0, done);

        tween.Play();
        Engine.Run(0.3f);
        var turnedAt = value;
        // At about 0.3, Reverse(false) heads back from there rather than jumping to the end. The
        // following 0.6 s, at 1 per second, is enough to reach 0 again.
        tween.Reverse(false); // turns back from where it is
        Engine.Run(0.1f);
        Assert.True(value < turnedAt);
        Engine.Run(0.5f);
        Assert.Equal(0f, value, 3); Assert.Equal(2, doneReverse);
        Assert.Equal(0, done);
    }

    [Fact]
    public void ObjectBehavioursSwitchTheirObjectsOnAndOff()
    {
        // Global.hero is static. It is kept here and put back after the scene loads, so other
        // tests see it unchanged.
        var hero = Global.hero;
        // CharacterGO chooses its element from the hero when its object is enabled during Load, so
        // Owlette must be set first.
        Global.hero = Global.Hero.Owlette;
        Load(() =>
        {
            Build.Go("real").Add<LifeLimit>(l => l.lifeLimitInSeconds = 0.5f);
            Build.Go("scaled").Add<LifeLimit>(l => { l.lifeLimitInSeconds = 0.5f; l.useRealTimeSeconds = false; });
            var inbox = Build.Go("inbox").Add<Inbox>();
            var steps = Enumerable.Range(0, 3).Select(i => Build.Go("step" + i)).ToArray();
            Build.Go("sequence").Add<GOSequence>(s =>
            {
                s.elements = steps; s.startDelay = 0.2f; s.gapDelay = 0.2f; s.disablePreviousItem = true;
                // The sequence sends Done to the inbox when it completes; GOEvents sends one on
                // enable.
                s.enableOnCompleteMessage = true; s.OnCompleteTarget = inbox.gameObject; s.message = "Done";
            });
            Build.Go("events").Add<GOEvents>(e => { e.onEnableEvent = true; e.OnCompleteTarget = inbox.gameObject; e.message = "Done"; });
            var toggled = Build.Go("toggled");
            Build.Go("toggle").Add<GOToggle>(t => t.itemsOnEnable.Add(toggled));
            Build.Go("moved", null, new Vector3(3, 3, 0)).Add<TransformOnDisable>(t => { t.enablePosition = t.enableScale = t.enableRotation = true; t.setScale = Vector3.one * 0.5f; t.setRotation = new Vector3(0, 0, 90); });
            var heroes = new[] { "catboy", "owlette", "gekko" }.Select(n => Build.Go(n)).ToList();
            Build.Go("hero").Add<CharacterGO>(c => c.elements = heroes);
            var pick = Enumerable.Range(0, 4).Select(i => Build.Go("pick" + i)).ToList();
            Build.Go("random").Add<PrileMex.RandomGO>(r => r.elements = pick);
        });
        Global.hero = hero;
        var inboxC = Find("inbox").GetComponent<Inbox>();
        Assert.Equal(1, inboxC.done); // GOEvents on enable
        // The toggle's item is off after the toggle was enabled. Of the three hero objects, only
        // Owlette's is on.
        Assert.Null(Find("toggled")); Assert.Equal(new[] { "owlette" }, new[] { "catboy", "owlette", "gekko" }.Where(n => Find(n) != null));
        // RandomGO leaves exactly one of its four picks on.
        Assert.Single(Enumerable.Range(0, 4), i => Find("pick" + i) != null);
        var heroGo = Find("hero");
        heroGo.SetActive(false);
        Global.hero = Global.Hero.Gekko; // re-enabled after the hero changed: only the new hero shows
        heroGo.SetActive(true);
        Global.hero = hero;
        Assert.Equal(new[] { "gekko" }, new[] { "catboy", "owlette", "gekko" }.Where(n => Find(n) != null));
        Assert.NotNull(Find("step0")); Assert.Null(Find("step1"));

        Time.timeScale = 0f; // real-time life runs on, scaled life waits
        // 0.6 s of real time passes the 0.5 s real limit while scaled time stands still.
        Engine.Run(0.6f);
        Assert.Null(Find("real")); Assert.NotNull(Find("scaled"));
        Time.timeScale = 1f;
        Engine.Run(0.3f);
        Assert.NotNull(Find("scaled")); Assert.NotNull(Find("step0"));
        // Scaled time is now about 0.53 s (0.3 + 0.2 plus Load's two frames). The 0.5 s scaled
        // life ends, and the sequence moves from step0 to step1 without sending Done yet.
        Engine.Run(0.2f);
        Assert.Null(Find("scaled"));
        Assert.Null(Find("step0")); // the sequence shows one element after another
        Assert.NotNull(Find("step1")); Assert.Equal(1, inboxC.done);
        Engine.Run(0.5f);
        Assert.Null(Find("step1")); Assert.NotNull(Find("step2"));
        // This second Done comes from the sequence once step2, its last element, is shown.
        Assert.Equal(2, inboxC.done);

        var moved = Find("moved");
        moved.SetActive(false);
        // On disable the object moved from (3, 3, 0) to the origin, though only scale and rotation
        // values were given, and took scale 0.5 and 90° on z.
        Assert.Equal(Vector3.zero, moved.transform.localPosition); Assert.Equal(0.5f, moved.transform.localScale.x);
        Assert.Equal(90f, moved.transform.localEulerAngles.z, 1);

        int fired = 0;
        // Timeout.Set returns a handle for Clear. After 0.3 s only the uncleared 0.2 s timeout has
        // fired.
        var cleared = Timeout.Set(() => fired += 10, 0.2f);
        Timeout.Set(() => fired++, 0.2f);
        Timeout.Clear(cleared);
        Engine.Run(0.3f);
        Assert.Equal(1, fired);
        Timeout.Set(() => fired++, 0.2f);
        Timeout.Set(() => fired++, 0.3f);
        // ClearAll drops both pending timeouts, so 0.5 s later fired is still 1.
        Timeout.ClearAll();
        Engine.Run(0.5f);
        Assert.Equal(1, fired);

        // A manager that a scene holds goes with the scene; the next read makes a new one.
        Load(() => Build.Go("held").Add<SessionManager>());
        Load(() => { });
        Assert.NotNull(SessionManager.Instance);
    }

    [Fact]
    public void LayoutBehavioursPlaceSizeAndOrderTheirObjects()
    {
        Load(() =>
        {
            Build.Camera(5f);
            Build.Go("left", null, new Vector3(1, 1, 0)).Add<SetPositionSize>(s => s.left = true);
            Build.Go("top", null, new Vector3(1, 1, 0)).Add<SetPositionSize>(s => s.top = true);
            Build.SpriteGo("fill", null, Vector3.zero).gameObject.Add<SetPositionSize>(s => s.sizeFillScreen = true);
            Build.SpriteGo("ordered", null, Vector3.zero).gameObject.Add<SetRenderOrder>(s => { s.order = 7; s.sortingLayerName = "UI"; });
            var byCollider = Build.Go("byCollider").Add<GridLayout>(g => { g.useRenderer = false; g.useCollider2D = true; });
            // paddingY is 0, so rows step by the rect height alone. The grid's place at (300, 200)
            // does not show in the local positions checked below.
            var byRect = Build.Go("byRect", null, new Vector3(300, 200, 0)).Add<GridLayout>(g => { g.useRenderer = false; g.useRect = true; g.paddingY = 0; });
            for (int i = 0; i < 2; i++)
            {
                byCollider.items.Add(Build.Go("c" + i, byCollider.transform).Add<BoxCollider2D>(b => b.size = new Vector2(2, 1)).gameObject);
                byRect.items.Add(Build.Ui("r" + i, byRect.transform));
            }
            byRect.items.Add(Build.Ui("r2", byRect.transform));
        });
        // The expected values take a view 10 units high (twice the camera's 5) and 720/1280 of
        // that wide. That gives a left edge of -2.8125, a top edge of 5 and a fill scale of 5.625
        // by 10; left moves only x, and top only y.
        Assert.Equal(-5f * 720 / 1280, Pos("left").x, 3); Assert.Equal(1f, Pos("left").y);
        Assert.Equal(5f, Pos("top").y, 3); Assert.Equal(1f, Pos("top").x);
        Assert.Equal(10f * 720 / 1280, Scale("fill").x, 3); Assert.Equal(10f, Scale("fill").y, 3);
        var r = Find("ordered").GetComponent<SpriteRenderer>();
        Assert.Equal(7, r.sortingOrder); Assert.Equal("UI", r.sortingLayerName);

        // The grid steps by the item size from the collider or the rect, plus the padding.
        Find("byCollider").GetComponent<GridLayout>().ApplyGrid();
        Find("byRect").GetComponent<GridLayout>().ApplyGrid();
        // 2 (collider width) + 0.2 padding = 2.2, and 100 (the default rect width) + 0.2 = 100.2.
        Assert.Equal(2.2f, Pos("c1").x - Pos("c0").x, 3); Assert.Equal(100.2f, Pos("r1").x - Pos("r0").x, 3);
        Assert.Equal(0f, Pos("r0").x + Pos("r1").x, 3); Assert.Equal(0f, Pos("r0").y + Pos("r2").y, 3); // centred on the grid
    }

    [Fact]
    public void GridLayoutPlacesThreeItemsInATwoByTwoGrid()
    {
        GridLayout grid = null;
        Load(() =>
        {
            grid = Build.Go("grid", null, new Vector3(5, 3, 0)).Add<GridLayout>();
            // Items start at (9, 9, 0), so the places checked below can only come from ApplyGrid.
            for (int i = 0; i < 3; i++) grid.items.Add(Build.SpriteGo("i" + i, grid.transform, new Vector3(9, 9, 0)).gameObject);
        });
        grid.ApplyGrid();
        Vector3 a = Pos("i0"), b = Pos("i1"), c = Pos("i2");
        // Row by row, left to right: two on the first row, one under the first; cells are 1 + 0.2 padding.
        Assert.Equal(a.y, b.y, 3); Assert.Equal(1.2f, b.x - a.x, 3);
        Assert.Equal(a.x, c.x, 3); Assert.Equal(-1.2f, c.y - a.y, 3);
        Assert.Equal(0f, a.x + b.x, 3); // centred across the columns, on the grid away from the origin
        Assert.All(new[] { "i0", "i1", "i2" }, n => Assert.NotNull(Find(n)));
    }

    [Fact]
    public void SoundTriggersPlayAndStopTheirSounds()
    {
        // audioOnEnable lasts 5 s, so its silence after its object is switched off comes from the
        // switch, not from the clip ending.
        AudioMetaData onEnable = Sound("trigger"), visible = Sound("visible"), hidden = Sound("hidden"),
            audio = Sound("audioOnEnable", 5f), loop = Sound("loop"), util = Sound("util"), once = Sound("once");
        Load(() =>
        {
            Build.Camera();
            Build.Go("trigger").Add<SoundTrigger>(t => t.meta = onEnable);
            Build.SpriteGo("seen", null, Vector3.zero).gameObject.Add<SoundTrigger>(t => { t.meta = visible; t.soundOnlyIfVisible = true; t.playOnEnable = false; });
            // At x 100 this object is well outside the camera's view, while seen sits at the
            // origin.
            Build.SpriteGo("unseen", null, new Vector3(100, 0, 0)).gameObject.Add<SoundTrigger>(t => { t.meta = hidden; t.soundOnlyIfVisible = true; t.playOnEnable = false; });
            var gameWrp = Build.Go("stageAndSound").Add<GameWrp>(w => w.gameplayMusic = Sound("music", 10f));
            var utilWrp = Build.Go("wrp").Add<UtilWrp>();
            Build.Go("audio").Add<Assets._Project.Code.Scripts.Utilz.AudioOnEnable>(a => a.audioToPlay = audio);
            Build.Go("loop").Add<PlaySoundOnTime>(p => { p.sound = loop; p.soundWrp = gameWrp; p.startDelay = 0.5f; p.loopTime = 1f; });
            Build.Go("util").Add<Assets._Project.Code.Scripts.Utilz.PlaySoundOnTime>(p => { p.sound = util; p.soundWrp = utilWrp; p.loopTime = 1f; });
            Build.Go("once").Add<Assets._Project.Code.Scripts.Utilz.PlaySoundOnTime>(p => { p.sound = once; p.soundWrp = utilWrp; p.loopTime = 1f; p.onceOff = true; });
        });
                    // After Load, the on-enable sounds and both Utilz players (no start delay) are
                    // playing; loop waits out its 0.5 s start delay.
                    Assert.True(Playing(onEnable)); Assert.True(Playing(audio));
        Assert.True(Playing(util) && Playing(once)); Assert.False(Playing(loop));
        Find("seen").GetComponent<SoundTrigger>().PlaySound();
        Find("unseen").GetComponent<SoundTrigger>().PlaySound();
        Assert.True(Playing(visible)); Assert.False(Playing(hidden));

        Find("trigger").SetActive(false);
        Find("audio").SetActive(false);
        Assert.False(Playing(onEnable)); Assert.False(Playing(audio));

        Engine.Run(0.5f); // the delayed loop starts, the others wait for their next turn
        Assert.True(Playing(loop)); Assert.False(Playing(util));
        // Times since load, about: 0.53 s after the first Run (loop started at 0.5 s; util's 0.2 s
        // play from 0 s is over). Here it is 1.13 s: util plays again from 1 s, once does not
        // repeat, and loop's play ended at 0.7 s.
        Engine.Run(0.6f);
        Assert.True(Playing(util)); Assert.False(Playing(once) || Playing(loop));
        // At 1.63 s, loop has had its second turn at 1.5 s.
        Engine.Run(0.5f);
        Assert.True(Playing(loop));
        Find("loop").GetComponent<PlaySoundOnTime>().enabled = false; // stops its loop
        Engine.Run(0.9f); // when its next turn would play
        // At about 2.53 s, past loop's turn at 2.5 s, the disabled player has not played.
        Assert.False(Playing(loop)); Assert.False(Playing(once));
    }

    [Fact]
    public void AnimatorCallsDriveStateBehavioursAndEventReceivers()
    {
        AudioMetaData thud = Sound("thud"), far = Sound("far"), anywhere = Sound("anywhere");
        Load(() =>
        {
            var cam = Build.Camera(5f);
            var shake = cam.gameObject.Add<PrileMex.CameraShake>(s => { s.cam = cam; s.duration = 0.3f; s.magnitude = 0.5f; s.enableX = true; });
            // The camera controller (disabled here: it follows the hero) holds the view bounds it measured last.
            cam.gameObject.Add<CameraControl>(c =>
            {
                c.enabled = false; c.cam = cam; c.camShake = shake; shake.camControl = c;
                c.TopInView = new Vector3(0, 5); c.BottomInView = new Vector3(0, -5); c.LeftInView = new Vector3(-3, 0); c.RightInView = new Vector3(3, 0);
            });
            Build.Go("stageAndSound").Add<GameWrp>(w => w.gameplayMusic = Sound("music", 10f));
            Build.Go("hero", null, typeof(Animator), typeof(SkeletonAnimator));
            Build.Go("near").Add<DynamicAnimAudio>(d => { d.sound = thud; d.addScreenShake = true; });
            Build.Go("away", null, new Vector3(50, 0, 0)).Add<DynamicAnimAudio>(d => d.sound = far);
            Build.Go("anywhere", null, new Vector3(50, 0, 0)).Add<DynamicAnimAudio>(d => { d.sound = anywhere; d.onlyInView = false; });
        });

        // Mecanim state behaviours, called as the animator enters, updates and leaves a state.
        var animator = Find("hero").GetComponent<Animator>();
        var state = new AnimatorStateInfo();
        animator.SetBool("jump", true);
        var disable = ScriptableObject.CreateInstance<DisableBoolOnStateEnter>();
        disable.BoolName = "jump";
        // Called directly, as the animator calls it on entering a state, it clears the named bool.
        disable.OnStateEnter(animator, state, 0);
        Assert.False(animator.GetBool("jump"));

        var voice = ScriptableObject.CreateInstance<AudioMetaDataSO>();
        voice.data = Sound("voice");
        var sound = ScriptableObject.CreateInstance<PlaySoundOnStateEnter>();
        sound.AudioClips = new[] { voice };
        sound.OnStateEnter(animator, state, 0);
        Assert.True(Playing(voice.data));
        // Lets the first 0.2 s play end before the delayed one is tried, so the next checks see
        // only the delayed sound.
        Engine.Run(0.3f);
        sound.EnableDelay = true;
        sound.DelayTime = 0.5f;
        sound.OnStateEnter(animator, state, 0);
        // 24 frames make 0.4 s, short of the 0.5 s delay. OnStateUpdate is called every frame, as
        // the animator calls it.
        for (int i = 0; i < 24; i++) { Engine.Step(); sound.OnStateUpdate(animator, state, 0); }
        Assert.False(Playing(voice.data));
        // 12 more frames make 0.6 s, past the delay.
        for (int i = 0; i < 12; i++) { Engine.Step(); sound.OnStateUpdate(animator, state, 0); }
        Assert.True(Playing(voice.data));

        var skeleton = Find("hero").GetComponent<SkeletonAnimator>().skeleton;
        var onEnter = ScriptableObject.CreateInstance<ResetToBindPoseOnStateEnter>();
        onEnter.SetupBones = true;
        onEnter.OnStateEnter(animator, state, 0);
        ScriptableObject.CreateInstance<ResetToBindPoseOnStateExit>().OnStateExit(animator, state, 0);
        // Across both calls the test expects the bones reset once (the enter behaviour has
        // SetupBones) and the slots twice.
        Assert.Equal(1, skeleton.bonesResets); Assert.Equal(2, skeleton.slotsResets);

        // Animation events, sent by name to the animated object (the Gameplay play test sends the others by clips).
        var camera = Find("Main Camera").transform;
        Find("near").SendMessage("PlaySound");
        Find("away").SendMessage("PlaySound");
        Find("anywhere").SendMessage("PlaySound");
        // The view bounds on the camera controller run from -3 to 3 in x. near at the origin is in
        // view and away at x 50 is not; anywhere plays because onlyInView is off.
        Assert.True(Playing(thud)); Assert.False(Playing(far));
        Assert.True(Playing(anywhere));
        float shook = 0;
        // 12 frames (0.2 s) fall inside the 0.3 s shake that near's addScreenShake starts; shook
        // keeps the largest x offset.
        for (int i = 0; i < 12; i++) { Engine.Step(); shook = Math.Max(shook, Math.Abs(camera.position.x)); }
        Assert.True(shook > 0.01f);
        Engine.Run(0.3f);
        // After 0.3 s more the shake is over and the camera is back at x 0.
        Assert.Equal(0f, camera.position.x);
        Find("near").SendMessage("StopSound");
        Assert.False(Playing(thud));
    }
}

// Job 22: the helpers the game's code calls, called as it calls them (on objects of a scene loaded on the stand-in
// where they need one), then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.App.Managers.Sound;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.Utils.Collections;
using Assets.QuareLio.AssetBundle;
using Assets.QuareLio.Utils;
using Example;
using UnityEngine;
using Xunit;

namespace Tests;

/// <summary>Buttons as a subclass sees them: how many clicks got through to OnClick.</summary>
public sealed class CountedButton : SimpleButton { public int clicks; protected override void OnClick() { clicks++; } }
public sealed class CountedCanvasButton : SimpleButtonCanvas { public int clicks; protected override void OnClick() { clicks++; } }

public class HelperTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so watching starts afresh for every test, and
    /// Dispose fails that test if anything it did logged an error, even when all its asserts
    /// passed.
    /// </summary>
    public HelperTests() { Stage.Watch(); }
    public void Dispose() { Assert.Empty(Stage.Errors); }

    [Fact]
    public void CollectionAndEnumHelpersGiveWhatTheySay()
    {
        var list = Enumerable.Range(0, 10).ToList();
        // Shuffle must keep the same elements, so sorting the list again gives 0 to 9.
        list.Shuffle();
        Assert.Equal(Enumerable.Range(0, 10), list.OrderBy(i => i));
        Assert.Contains(list.RandomItem(), list);
        // An empty list throws ArgumentOutOfRangeException here rather than returning a default
        // value.
        Assert.Throws<ArgumentOutOfRangeException>(() => new List<int>().RandomItem());
        var array = new[] { "a", "b", "c" };
        // With 300 draws from three items, all of a, b and c should turn up; missing one by chance
        // has odds of about 3 * (2/3)^300.
        Assert.Equal(array, Enumerable.Range(0, 300).Select(i => array.RandomItem()).Distinct().OrderBy(s => s));
        Assert.Equal("c", array.LastItem());
        Assert.Equal(array, array.ToLinkedList());
        var pairs = new[] { new KeyValuePair<int, string>(3, "c"), new KeyValuePair<int, string>(1, "a") };
        Assert.Equal(new[] { 1, 3 }, pairs.ToSortedDictionary().Keys);
        // Duplicate keys make ToSortedDictionary throw rather than keep one of the pairs.
        Assert.Throws<ArgumentException>(() => pairs.Concat(pairs).ToSortedDictionary());

        Assert.Equal("Owlette", Global.Hero.Owlette.GetName());
        Assert.Equal(Global.Hero.Gekko, EnumUtils.Parse<Global.Hero>("Gekko"));
        // Parse is case-sensitive, so the lowercase name throws.
        Assert.Throws<ArgumentException>(() => EnumUtils.Parse<Global.Hero>("gekko"));
        Assert.Equal(Enum.GetValues(typeof(SndGrp)).Cast<SndGrp>(), EnumUtils.GetValues<SndGrp>());
        Assert.Equal(Enum.GetValues(typeof(SndGrp)).Cast<SndGrp>().Select(g => g.ToString()), EnumUtils.GetStringValues<SndGrp>());

        int made = 0;
        // The full name is needed because both System and the Utils namespace bring in a Lazy<T>.
        var lazy = new Assets._Project.Code.Scripts.Utils.Lazy<string>(() => "v" + ++made);
        // The factory has not run before Value is read; the second read returns the cached "v1",
        // so it runs only once.
        Assert.Equal(0, made);
        Assert.Equal("v1", lazy.Value);
        Assert.Equal("v1", lazy.Value);

        // A null prototype must yield no items: if it got a factory, null + "!" would give "!",
        // and that would show up among the 100 values.
        var multi = LazyMultiPool.FromPrototypes(new[] { "x", null, "y" }, p => () => p + "!");
        var got = Enumerable.Range(0, 100).Select(i => multi.GetOrCreate()).ToList();
        Assert.Equal(new[] { "x!", "y!" }, got.Select(i => i.Value).Distinct().OrderBy(s => s));
    }

    [Fact]
    public void ShufflesMoveItemsOnlyWithinTheirRangeAndReachEveryOrder()
    {
        var orders = new HashSet<string>();
        var seen = new HashSet<(int slot, int value)>();
        // 400 runs make it all but certain that each of the six orders of three items appears, if
        // the shuffle can reach them all.
        for (int run = 0; run < 400; run++)
        {
            var three = new List<int> { 0, 1, 2 };
            three.Shuffle();
            orders.Add(string.Join(",", three));
            var list = Enumerable.Range(0, 8).ToList();
            // Shuffle(2, 5) touches only indices 2, 3 and 4: the start is included and the end is
            // not, as the next two asserts check.
            list.Shuffle(2, 5);
            Assert.Equal(new[] { 0, 1 }, list.Take(2));
            Assert.Equal(new[] { 5, 6, 7 }, list.Skip(5));
            for (int i = 2; i < 5; i++) seen.Add((i, list[i]));
        }
        // 3! = 6 possible orders.
        Assert.Equal(6, orders.Count);
        Assert.Equal(9, seen.Count); // every value of 2..4 lands in every slot of 2..4, its own included
    }

    [Fact]
    public void LazyPoolReusesAReleasedItemAndReadOnlyArrayKeepsItsBounds()
    {
        int made = 0;
        // made counts creations, and each item wraps a new one-element array, so identity shows
        // whether an item was reused.
        var pool = new LazyPool<object>(() => new object[] { ++made });
        var a = pool.GetOrCreate();
        var b = pool.GetOrCreate();
        Assert.NotSame(a.Value, b.Value);
        // Release returns a to the pool, and the next GetOrCreate hands back that same object
        // instead of making one.
        a.Release();
        Assert.Same(a.Value, pool.GetOrCreate().Value);
        ((IDisposable)b).Dispose();
        // Disposing through IDisposable releases the item just as Release does.
        Assert.Same(b.Value, pool.GetOrCreate().Value);
        Assert.Equal(2, made);
        pool.GetOrCreate(); // none free: a new one
        Assert.Equal(3, made);

        var ro = new ReadOnlyArray<int>(new[] { 4, 5, 6 });
        Assert.Equal(3, ro.Length);
        Assert.Equal(6, ro[2]);
        // The indexer checks both ends: 3 and -1 each throw.
        Assert.Throws<IndexOutOfRangeException>(() => ro[3]);
        Assert.Throws<IndexOutOfRangeException>(() => ro[-1]);
        Assert.Equal(1, ro.FindIndexOf(v => v == 5));
        Assert.Equal(-1, ro.FindIndexOf(v => v == 9));
        Assert.Equal(new[] { 4, 5, 6 }, ro);
    }

    [Fact]
    public void ObjectCameraAndInputHelpersWorkOnTheScene()
    {
        Camera cam = null;
        // Stage.Load builds the scene in the callback, so the camera is captured from inside it
        // for later use.
        Stage.Load(() =>
        {
            cam = Build.Camera(5f);
            var proto = Build.SpriteGo("proto", null, Vector3.zero);
            var group = Build.Go("group");
            // This makes three children g0 to g2 with only g1 active, and g0 gets a child of its
            // own.
            for (int i = 0; i < 3; i++) Build.Go("g" + i, group.transform).SetActive(i == 1);
            Build.Go("child", group.transform.GetChild(0));
        });
        var proto = Stage.Find("proto");
        // CreateFactory returns a function, and each call to it instantiates a new clone, which
        // Unity names with "(Clone)".
        var clone = proto.CreateFactory()();
        Assert.Equal("proto(Clone)", clone.name);
        Assert.NotSame(proto, clone);
        // Called on a component, the factory clones the whole GameObject and returns the component
        // of the copy.
        var sprite = proto.GetComponent<SpriteRenderer>().CreateFactory()();
        Assert.Equal("proto(Clone)", sprite.gameObject.name);
        Assert.NotSame(clone, sprite.gameObject);

        // The size 5 gives a half-height of 5, and on a 720 by 1280 screen the half-width is 5 *
        // 720 / 1280 = 2.8125.
        var view = cam.WorldSpaceRect();
        Assert.Equal(-5f * 720 / 1280, view.xMin, 3);
        Assert.Equal(5f * 720 / 1280, view.xMax, 3);
        Assert.Equal(-5f, view.yMin, 3);
        Assert.Equal(5f, view.yMax, 3);

        var group = Stage.Find("group").transform;
        var gos = group.Cast<Transform>().Select(t => t.gameObject).ToArray();
        // getFirstIndex returns the first index whose activeSelf equals the flag: g1 is active, so
        // 1; g0 is inactive, so 0.
        Assert.Equal(1, GOUtils.getFirstIndex(gos, true));
        Assert.Equal(0, GOUtils.getFirstIndex(gos, false));
        GOUtils.setIndex(gos, 2, true);
        Assert.True(gos[2].activeSelf);
        // The array overload sets every object, so afterwards none is active and the search gives
        // -1.
        GOUtils.set(gos, false);
        Assert.Equal(-1, GOUtils.getFirstIndex(gos, true));
        GOUtils.set(gos[0], true);
        Assert.True(gos[0].activeSelf);
        // delete removes the children but keeps the group itself, and Unity destroys objects at
        // the end of the frame, hence the Step before counting.
        GOUtils.delete(group.gameObject);
        Engine.Step();
        Assert.Equal(0, group.childCount);
        Assert.NotNull(Stage.Find("group"));

        Assert.Equal(Application.streamingAssetsPath, AssetBundleUtil.GetRelativeAssetsPath());
        Assert.Equal("Android", AssetBundleUtil.GetPlatformFolderForAssetBundles(RuntimePlatform.Android));
        Assert.Equal("iOS", AssetBundleUtil.GetPlatformFolderForAssetBundles(RuntimePlatform.IPhonePlayer));

        // A drag moves the tracked point; after the release it glides on and slows down.
        var tracker = new InertialMouseTracker(cam, 2f);
        // The drag moves 72 pixels to the right along the middle row of the screen, over 10
        // frames.
        Input.Drag(new Vector2(360, 640), new Vector2(432, 640), 10);
        // Stepping 11 times runs past the drag's 10 frames, so the release has happened when
        // position and speed are read.
        for (int i = 0; i <= 10; i++) { Engine.Step(); tracker.Update(); }
        var released = tracker.Position.x;
        var speed = tracker.Velocity.x;
        Assert.True(released > 0 && speed > 0);
        for (int i = 0; i < 30; i++) { Engine.Step(); tracker.Update(); }
        Assert.True(tracker.Position.x > released);
        // After 30 more frames the speed is still positive but below 60% of the release speed, so
        // the motion slows down without reversing.
        Assert.InRange(tracker.Velocity.x, 0f, speed * 0.6f);

        var smooth = new LinearSmoothedFloat(2f);
        Assert.Equal(2f, smooth.Value);
        Assert.False(smooth.IsAdjusting);
        // Going from 2 to 12 in 2 seconds is 5 per second, so after 1 second the value is 7.
        smooth.AdjustTo(12f, 2f);
        Engine.Run(1f);
        Assert.Equal(7f, smooth.Value, 1);
        Assert.True(smooth.IsAdjusting);
        // The extra 1.5 seconds runs past the end; the value stops at 12 and adjusting ends.
        Engine.Run(1.5f);
        Assert.Equal(12f, smooth.Value, 3);
        Assert.False(smooth.IsAdjusting);
        // This moves toward 2 at 4 per second, so after 1 second the value is 12 - 4 = 8.
        smooth.AdjustWithRate(2f, 4f);
        Engine.Run(1f);
        Assert.Equal(8f, (float)smooth, 1);
        // Set jumps straight to the value, with no adjustment over time.
        smooth.Set(3f);
        Assert.Equal(3f, smooth.Value);
    }

    static Texture2D Gradient()
    {
        // 4 x 4: red grows with x, green with y, in thirds.
        var tex = new Texture2D(4, 4);
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 4; x++) tex.SetPixel(x, y, new Color(x / 3f, y / 3f, 0, 1));
        return tex;
    }

    /// <summary>
    /// The NaN default marks an omitted green, which is then expected to equal the red; both are
    /// compared to 3 decimals.
    /// </summary>
    static void Near(float expected, Color c, float g = float.NaN)
    {
        Assert.Equal(expected, c.r, 3);
        Assert.Equal(float.IsNaN(g) ? expected : g, c.g, 3);
    }

    [Fact]
    public void TextureUtilSavesImagesThatOpenAtTheirSize()
    {
        // Files go to a fresh temporary folder, which is deleted at the end.
        var dir = Directory.CreateTempSubdirectory().FullName;
        var png = Path.Combine(dir, "shot.png");
        var jpg = Path.Combine(dir, "shot.jpg");
        // The size is 17 by 9 so that swapped width and height would show.
        TextureUtil.SavePNG(new Texture2D(17, 9), png);
        TextureUtil.SaveJPG(new Texture2D(17, 9), jpg);

        var p = File.ReadAllBytes(png);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, p.Take(8));
        Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(p, 12, 4));
        // In a PNG, the IHDR width and height are stored big-endian at bytes 16 and 20.
        Assert.Equal(17, BigEndian(p, 16, 4));
        Assert.Equal(9, BigEndian(p, 20, 4));

        var j = File.ReadAllBytes(jpg);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, j.Take(2));
        int sof = 2;
        while (!(j[sof] == 0xFF && (j[sof + 1] == 0xC0 || j[sof + 1] == 0xC2))) sof += 2 + BigEndian(j, sof + 2, 2);
        // In the frame header, after the marker (2), length (2) and precision (1), the height
        // comes at +5 and the width at +7.
        Assert.Equal(9, BigEndian(j, sof + 5, 2));
        Assert.Equal(17, BigEndian(j, sof + 7, 2));
        Directory.Delete(dir, true);
    }

    static int BigEndian(byte[] b, int at, int count)
    {
        int v = 0;
        // Bytes are shifted in high to low, so 0x00 0x11 gives 17.
        for (int i = 0; i < count; i++) v = (v << 8) | b[at + i];
        return v;
    }

    [Fact]
    public void TextureResizesGiveTheScaledSizeAndSampleByTheirMode()
    {
        var src = Gradient();
        // 4 * 0.5 = 2 and 4 * 1.5 = 6.
        Assert.Equal((2, 2), Size(TextureUtil.ResizeTexture(src, FilterMode.Point, 0.5f)));
        Assert.Equal((6, 6), Size(TextureUtil.ResizeTexture(src, FilterMode.Bilinear, 1.5f)));

        // 4 to 3: target pixels map back to source 0, 1.33 and 2.67.
        var point = TextureUtil.ResizeTexture(src, FilterMode.Point, 0.75f);
        Assert.Equal((3, 3), Size(point));
        // Point takes the nearest source pixel: 1.33 rounds to 1, giving 1/3, and 2.67 rounds to
        // 3, giving red 1.
        Near(0f, point.GetPixel(0, 0));
        Near(1 / 3f, point.GetPixel(1, 1));
        Near(1f, point.GetPixel(2, 1), 1 / 3f);
        var bilinear = TextureUtil.ResizeTexture(src, FilterMode.Bilinear, 0.75f);
        // Bilinear interpolates at 1.33, so each channel is 1.33 / 3 = 4/9.
        Near(4 / 9f, bilinear.GetPixel(1, 1));
        // At x 2.67 the red is 8/9, and row 0 keeps green 0.
        Near(8 / 9f, bilinear.GetPixel(2, 0), 0f);
        // 4 to 2: each target pixel averages the source box around its point (clamped at the edge).
        var box = TextureUtil.ResizeTexture(src, FilterMode.Trilinear, 0.5f);
        Near(0f, box.GetPixel(0, 0));
        Near(0.5f, box.GetPixel(1, 1));
        Near(0.5f, box.GetPixel(1, 0), 0f);
        // ResizeTexture returns a new texture and leaves the source unchanged.
        Near(1 / 3f, src.GetPixel(1, 1)); // the source is left as it was

        src.filterMode = FilterMode.Bilinear;
        // The GPU path gives the result the requested filter, puts the source's filter back, and
        // leaves no active RenderTexture.
        var gpu = TextureUtil.ResizeTextureGPU(src, FilterMode.Point, 0.5f);
        Assert.Equal((2, 2), Size(gpu));
        Assert.Equal(FilterMode.Point, gpu.filterMode);
        Assert.Equal(FilterMode.Bilinear, src.filterMode);
        // Target pixel 0 takes source pixel 1, which is 1/3, and target 1 takes source 3, which is
        // 1.
        Near(1 / 3f, gpu.GetPixel(0, 0)); // Point keeps the source's own colours
        Near(1f, gpu.GetPixel(1, 1));
        Assert.Null(RenderTexture.active);
        // 1/6 is the average of source pixels 0 and 1/3.
        Near(1 / 6f, TextureUtil.ResizeTextureGPU(src, FilterMode.Bilinear, 0.5f).GetPixel(0, 0)); // Bilinear blends them
    }

    static (int, int) Size(Texture2D t) { return (t.width, t.height); }

    [Fact]
    public void ButtonsTweenSpeakThenActOnceAtATime()
    {
        // Each voice-over lasts 0.5, which is why the panels appear only after Run(0.5f).
        AudioMetaData vo = Stage.Sound("vo", 0.5f), canvasVo = Stage.Sound("canvasVo", 0.5f);
        var eventVo = ScriptableObject.CreateInstance<AudioMetaDataSO>();
        eventVo.data = Stage.Sound("eventVo", 0.5f);
        Stage.Load(() =>
        {
            Build.Camera();
            var panel = Build.Go("panel");
            var canvasPanel = Build.Go("canvasPanel");
            panel.SetActive(false);
            canvasPanel.SetActive(false);
            // The panels start inactive, and Stage.Find does not find them until a click activates
            // them.
            Build.Tappable("btn", null, new Vector3(-2, 0, 0)).Add<CountedButton>(b => { b.target = panel; b.VoOnTap = new[] { vo }; });
            Build.Ui("canvasBtn", null).Add<CountedCanvasButton>(b => { b.target = canvasPanel; b.VoOnTap = new[] { canvasVo }; });
            Build.Tappable("eventBtn", null, new Vector3(2, 0, 0)).Add<EventButton>(b => b.VoOnTap = new[] { eventVo });
        });
        var btn = Stage.Find("btn").GetComponent<CountedButton>();
        var canvasBtn = Stage.Find("canvasBtn").GetComponent<CountedCanvasButton>();
        var eventBtn = Stage.Find("eventBtn").GetComponent<EventButton>();
        int tweens = 0, clicks = 0;
        eventBtn.StartTween += g => tweens++;
        eventBtn.Clicked += g => clicks++;

        // Each button is tapped twice; the second tap lands while the first voice-over is still
        // playing and is ignored, so every counter ends at 1.
        foreach (var name in new[] { "btn", "canvasBtn", "eventBtn", "btn", "canvasBtn", "eventBtn" }) Host.Tap(name);
        Assert.True(SoundManager.IsPlaying(vo) && SoundManager.IsPlaying(canvasVo) && SoundManager.IsPlaying(eventVo.data));
        // Right after the taps, at least one of the scaled buttons has grown larger in its tween.
        Assert.True(Stage.Find("btn").transform.localScale.x > 1f || Stage.Find("canvasBtn").transform.localScale.x > 1f);
        Assert.Null(Stage.Find("panel")); // waits for the voice-over
        Assert.Equal(0, clicks);
        Engine.Run(0.5f);
        Assert.NotNull(Stage.Find("panel"));
        Assert.NotNull(Stage.Find("canvasPanel"));
        Assert.Equal(1, clicks);
        Assert.Equal(1, tweens);
        Assert.Equal(1, btn.clicks);
        Assert.Equal(1, canvasBtn.clicks);

        Host.Tap("eventBtn"); // the event button is ready again once it has fired
        // 0.6 covers the 0.5 voice-over of the new tap.
        Engine.Run(0.6f);
        Assert.Equal(2, clicks);
    }
}

// The rules the front-end jobs rest on, on the game's classes in this process: the pack thresholds, the number pad,
// SoundManager's stop rules and group volumes, TextureManager's sheets and SpriteResolver's fallbacks, VideoManager's
// listing, a load refused while another is loading, and the fullscreen video of SimpleVideoManager. The engine is
// static: what a test keeps across scene loads it marks DontDestroyOnLoad and deactivates at its end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets._Project.Code.Scripts.App;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.App.Managers.AssetSwitch;
using Assets._Project.Code.Scripts.App.Managers.Sound;
using Assets._Project.Code.Scripts.General;
using Assets.QuareLio;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using GameScenes = Assets._Project.Code.Scripts.App.Managers.SceneManager;

namespace Tests
{
    public class FrontEndRuleTests
    {
        /// <summary>
        /// Filled only by the sink that Watch installs and emptied at each Watch, so Logged and the
        /// counts over Logs see just the lines written since the latest Watch.
        /// </summary>
        static readonly List<string> Logs = new List<string>();

        /// <summary>Keeps the log lines of a test (they still reach the console).</summary>
        static IDisposable Watch()
        {
            // Cleared before the sink is swapped, so lines left over from an earlier test cannot
            // satisfy this test's checks.
            Logs.Clear();
            var previous = Debug.Sink;
            // The previous sink is captured before the swap and called first. Output still reaches
            // the console, and nested watches each restore their own predecessor. Lines are stored
            // as "[type] text", which is why checks can match prefixes such as "[Error] ".
            Debug.Sink = (type, text) => { previous(type, text); Logs.Add("[" + type + "] " + text); };
            return new Undo(() => Debug.Sink = previous);
        }

        /// <summary>
        /// Runs its action on each Dispose. This lets a using block undo a change to static state
        /// (the log sink, the current culture) even when an assert throws.
        /// </summary>
        sealed class Undo : IDisposable
        {
            readonly Action _undo;
            public Undo(Action undo) { _undo = undo; }
            public void Dispose() { _undo(); }
        }

        /// <summary>
        /// Substring match over every kept line of any type. The prefix is checked only when the
        /// text itself includes it.
        /// </summary>
        static bool Logged(string text) { return Logs.Any(l => l.Contains(text)); }

        /// <summary>A kept object with the component, deactivated when the test is done.</summary>
        static T Kept<T>(List<GameObject> keep, string name) where T : Component
        {
            var go = new GameObject(name);
            // Marked before the component is added, so the object survives scene loads. Listing it
            // in keep is what lets the test deactivate it at its end.
            UnityEngine.Object.DontDestroyOnLoad(go);
            keep.Add(go);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Steps a coroutine synchronously to completion. Any yielded value, a wait or a nested
        /// routine, is discarded rather than run, so no engine time passes.
        /// </summary>
        static void Drain(IEnumerator routine) { while (routine.MoveNext()) { } }

        [Fact]
        public void PackThresholdsAreStrictWithHdAbove200()
        {
            var keep = new List<GameObject>();
            // The dpi and the static active pack are saved so the process-wide values can be put
            // back once the test has read them.
            var dpi = Screen.dpi;
            var pack = ResolutionManager.ActivePack;
            Screen.dpi = 150;
            var resolution = Kept<ResolutionManager>(keep, "ResolutionManager");
            resolution.packs = new List<PackMeta>
            {
                new PackMeta { id = ResolutionManager.Pack.sd, threshold = 0 },
                new PackMeta { id = ResolutionManager.Pack.hd, threshold = 200 },
            };
            Drain(resolution.Initialize());
            // The dpi is restored right after Initialize has used it. With the dpi at 150, the
            // pack is sd, because 150 does not exceed the hd threshold of 200.
            Screen.dpi = dpi;
            Assert.Equal(ResolutionManager.Pack.sd, ResolutionManager.ActivePack);
            ResolutionManager.ActivePack = pack;
            // Thresholds are strict. 200 is not above 200, so it stays sd, while 200.5 is hd. -1
            // is below even the sd threshold of 0, yet sd is still the result.
            Assert.Equal(ResolutionManager.Pack.sd, resolution.GetPackFromDPI(0));
            Assert.Equal(ResolutionManager.Pack.sd, resolution.GetPackFromDPI(200));
            Assert.Equal(ResolutionManager.Pack.hd, resolution.GetPackFromDPI(200.5f));
            Assert.Equal(ResolutionManager.Pack.sd, resolution.GetPackFromDPI(-1));
            keep.ForEach(g => g.SetActive(false));
        }

        [Fact]
        public void NumberPadTakesTwoDigitsCancelDeletesOneAndAWrongOrEmptyAnswerShakesAndStays()
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            var snd = new GameObject("sound").AddComponent<Assets._Project.Code.Scripts.Profile.SoundWrp>();
            snd.buttonPress = new AudioMetaData { clip = Build.Clip("buttonPress", 0.2f) };
            // The dialog gets a button-press sound whose clip is 0.2 s long.
            var dialog = Scenes.GrownUpsDialog(canvas.transform, snd);
            // includeInactive is true so that the pad's buttons are found before Open activates
            // the dialog.
            var buttons = dialog.GetComponentsInChildren<Button>(true);
            // One engine step after each press, so the click's effect on the output text is
            // visible before it is read.
            void Press(string name) { EventSystem.Press(buttons.First(b => b.name == name).gameObject); Engine.Step(); }
            string Answer() { return dialog.output.text; }
            var opened = new List<string>();
            var openURL = Application.OnOpenURL;
            // Every URL the dialog tries to open is recorded instead. At the end the list must be
            // empty, because no attempt here is answered correctly.
            Application.OnOpenURL = opened.Add;
            try
            {
                dialog.Open();
                Assert.True(dialog.gameObject.activeSelf);
                Assert.Matches(@"^\d+ [+-] \d+$", dialog.text.text);
                // The panel's resting position, used to detect the shake and its return.
                var rest = dialog.panel.position;

                // A third digit is refused once two are in, so "123" reads "12".
                Press("num1"); Press("num2"); Press("num3");
                Assert.Equal("12", Answer());
                Press("numCancel");
                Assert.Equal("1", Answer());
                // Cancel removes one character. The extra cancel on an empty answer leaves it
                // empty.
                Press("numCancel"); Press("numCancel");
                Assert.Equal("", Answer());

                // An empty answer and "0" are each submitted.
                foreach (var digits in new[] { "", "0" })
                {
                    foreach (var d in digits) Press("num" + d);
                    Press("numEnter");
                    // At 0.1 s the panel has moved sideways. By 0.6 s it is back exactly at rest,
                    // the dialog is still open and the typed answer is kept.
                    Engine.Run(0.1f);
                    Assert.NotEqual(rest.x, dialog.panel.position.x);
                    Engine.Run(0.5f);
                    Assert.Equal(rest, dialog.panel.position);
                    Assert.True(dialog.gameObject.activeSelf);
                    Assert.Equal(digits, Answer());
                    // The kept digit is cleared so the next attempt starts from an empty answer.
                    if (digits.Length > 0) Press("numCancel");
                }
                Assert.Empty(opened);
            }
            finally
            {
                Application.OnOpenURL = openURL;
                // The canvas is deactivated at the end rather than destroyed.
                canvas.SetActive(false);
            }
        }

        [Fact]
        public void SoundManagerStopsThePreviousOrTheOthersOfAGroupAndScalesByGroupVolume()
        {
            var keep = new List<GameObject>();
            var sound = Kept<SoundManager>(keep, "SoundManagerRules");
            var a = Build.Clip("a", 5f);
            var b = Build.Clip("b", 5f);
            var voice = Build.Clip("voice", 5f);
            // Counts the AudioSource components on the manager's own object that hold the clip and
            // are playing.
            int Playing(AudioClip clip) { return sound.GetComponents<AudioSource>().Count(s => s.clip == clip && s.isPlaying); }

            sound.play(a, SndGrp.Music);
            // With stopPrevious at its default, replaying a clip stops its earlier instance, so
            // one copy of a is playing. With stopPrevious false, a second copy starts.
            sound.play(a, SndGrp.Music);
            Assert.Equal(1, Playing(a));
            sound.play(a, SndGrp.Music, stopPrevious: false);
            Assert.Equal(2, Playing(a));

            sound.play(voice, SndGrp.Voice);
            // stopOthers stops other clips of the same group (both copies of a in Music) but
            // leaves the Voice clip alone. With stopPrevious false, both copies of b survive.
            sound.play(b, SndGrp.Music, stopPrevious: false, stopOthers: true);
            sound.play(b, SndGrp.Music, stopPrevious: false, stopOthers: true);
            Assert.Equal(0, Playing(a));
            Assert.Equal(2, Playing(b));
            Assert.Equal(1, Playing(voice));
            // The default stopPrevious stops both earlier copies of b, leaving one.
            sound.play(b, SndGrp.Music, stopOthers: true);
            Assert.Equal(1, Playing(b));

            sound.setVolume(SndGrp.Music, 0.5f);
            sound.setVolume(SndGrp.Voice, 3f);
            sound.volume = 0.8f;
            // A source's volume is master × group × requested: 0.8 × 0.5 × 0.5 = 0.16. The Voice
            // group was set to 3 but counts as 1, so 0.8 × 1 × 0.25 = 0.2. Both are compared to 4
            // decimals.
            Assert.Equal(0.8f * 0.5f * 0.5f, sound.play(a, SndGrp.Music, volume: 0.5f).volume, 4);
            Assert.Equal(0.8f * 1f * 0.25f, sound.play(voice, SndGrp.Voice, volume: 0.25f).volume, 4);

            // By meta: a clip, or a path under Resources/Sounds; stopping by meta disposes the loaded clip.
            var music = new AudioMetaData { name = "menu_music", group = SndGrp.Music, loop = true };
            var source = sound.play(music);
            Assert.Equal("menu_music", source.clip.name);
            Assert.True(sound.isPlaying(music));
            sound.fade(music, 0f, 0.5f);
            // 0.6 s of engine time covers the whole 0.5 s fade, so the source ends at exactly 0.
            Engine.Run(0.6f);
            Assert.Equal(0f, source.volume);
            sound.stop(music);
            Assert.False(sound.isPlaying(music));
            // The meta's clip was found under the path Sounds/Music/menu_music. After stop, no
            // source is playing from that path.
            Assert.Null(sound.getPlayingSource("Sounds/Music/menu_music"));
            // After stop, these calls must return without throwing.
            sound.fade(music); sound.fadeOut(music); sound.stopFade(music); // its clip is no longer loaded: nothing to fade
            keep.ForEach(g => g.SetActive(false));
        }

        [Fact]
        public void TextureManagerCachesSheetsAndSpriteResolverFallsBack()
        {
            var keep = new List<GameObject>();
            var pack = ResolutionManager.ActivePack;
            using (Watch())
            {
                var textures = Kept<TextureManager>(keep, "TextureManagerRules");
                textures.Load("hd/title");
                var logo = textures.GetSprite("hd/title", "logo");
                Assert.Equal("logo", logo.name);
                // Loading a sheet that is already loaded does nothing. Only one "Loaded" line
                // appears, and the same sprite instance comes back.
                textures.Load("hd/title");
                Assert.Equal(1, Logs.Count(l => l.Contains("Loaded 'hd/title' into memory with 2 sprites.")));
                Assert.Same(logo, textures.GetSprite("hd/title", "logo"));
                // With true, sheets not in the new list are unloaded, so hd/title goes. A sheet
                // that cannot be found yields an empty sheet rather than an error.
                textures.Load(new[] { "sd/title", "nowhere" }, true);
                Assert.False(textures.HasSheet("hd/title"));
                Assert.Empty(textures.GetSheet("nowhere"));
                // A lookup by sprite name alone searches the loaded sheets and finds sd/title's
                // background.
                Assert.Same(textures.GetSprite("sd/title", "background"), textures.GetSprite("background"));

                // Resolvers find the TextureManager through Boot.
                var bootGo = new GameObject("Boot");
                // Boot is added while its object is inactive, so managerPrefabs is set before
                // Boot's Awake runs on activation.
                bootGo.SetActive(false);
                bootGo.AddComponent<Boot>().managerPrefabs = new List<GameObject> { Engine.CreatePrefab("TextureManager", typeof(TextureManager)) };
                bootGo.SetActive(true);
                var manager = Boot.GetManager<TextureManager>();
                // The active pack is sd, so resolvers try the 0.5 scale first.
                ResolutionManager.ActivePack = ResolutionManager.Pack.sd;
                try
                {
                    Sprite Resolve(string sprite, params SpriteResolution[] resolutions)
                    {
                        var go = new GameObject("resolved");
                        // Built inactive so the resolver's fields are all set before it acts on
                        // activation.
                        go.SetActive(false);
                        go.AddComponent<SpriteRenderer>();
                        var r = go.AddComponent<SpriteResolver>();
                        r.spriteName = sprite;
                        r.assetPath = "title";
                        r.resolutions = resolutions.ToList();
                        go.SetActive(true);
                        return r.sprite;
                    }
                    var hd = new SpriteResolution(1f, "hd");
                    var sd = new SpriteResolution(0.5f, "sd");

                    // With hd and sd offered under the sd pack, the sheet is "sd/title": the
                    // resolution's folder plus assetPath. It is loaded on demand through the
                    // manager.
                    var resolved = Resolve("logo", hd, sd);
                    Assert.Same(manager.GetSprite("sd/title", "logo"), resolved);
                    Assert.True(Logged("Forcing load using TextureManager."));
                    // With only scale 1 offered, the 0.5 lookup falls back to hd/title.
                    resolved = Resolve("logo", hd);
                    Assert.Same(manager.GetSprite("hd/title", "logo"), resolved);
                    Assert.True(Logged("doesn't exist at scale 0.5, falling back to scale 1"));
                    Assert.Null(Resolve("nothing", hd, sd));
                    Assert.True(Logged("Sprite (nothing OR nothing) not found in: sd/title"));
                    Assert.True(Logged("The sprite nothing doesn't exist"));
                    // With no resolutions at all, the load is aborted and no sprite is set.
                    Assert.Null(Resolve("logo"));
                    Assert.True(Logged("Aborted load of logo"));
                }
                finally
                {
                    ResolutionManager.ActivePack = pack;
                    // Boot's object is destroyed at once rather than deactivated.
                    UnityEngine.Object.DestroyImmediate(bootGo);
                }
            }
            keep.ForEach(g => g.SetActive(false));
        }

        [Fact]
        public void VideoManagerRegistersTheListedStreamsAndReportsBadlyNamedFiles()
        {
            var keep = new List<GameObject>();
            // A fresh folder per run, so each run reads its own listing.
            var dir = Path.Combine(Path.GetTempPath(), "frontend-videos-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Each listed name tests a case. hd_intro and sd_intro are valid. intro lacks a
            // quality prefix. hd_nosuchvideo has no matching enum member. uhd_intro adds no
            // stream.
            File.WriteAllText(Path.Combine(dir, "__listing.txt"), "hd_intro.mp4\nintro.mp4\nhd_nosuchvideo.mp4\nuhd_intro.mp4\nsd_intro.mp4");
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("tr-TR"); // where "I" lowers to a dotless i
            // The culture is restored by Undo even if an assert fails. Under it, listed names must
            // still match their enum members.
            using (new Undo(() => System.Globalization.CultureInfo.CurrentCulture = culture))
            using (Watch())
            {
                var videos = Kept<VideoManager>(keep, "VideoManagerRules");
                videos.streamingVideoRootFolder = dir;
                Drain(videos.Initialize());
                Assert.True(Logged("[Error] Video doesn't have correct name format/quality. Please ensure videos are labelled as follows: <quality>_<name>. Video path=" + Path.Combine(dir, "intro.mp4")));
                Assert.True(Logged("[Error] Video doesn't have matching StreamingVideo Enum. Please add it. Video path=" + Path.Combine(dir, "hd_nosuchvideo.mp4")));
                var intro = videos.getMeta(StreamingVideo.Intro);
                // Intro ends up with exactly an HD and an SD stream, in that order.
                Assert.Equal(new[] { StreamQuality.HD, StreamQuality.SD }, intro.streams.Select(s => s.quality));
                Assert.Equal(Path.Combine(dir, "sd_intro.mp4"), videos.getStreamMeta(StreamingVideo.Intro, StreamQuality.SD).path);
                Assert.Null(videos.getMeta(StreamingVideo.Intro_Snowman));
                // The bundle path is lower-cased; under tr-TR this still yields a dotted "intro".
                Assert.Equal("assets/scenes/intro.unity3d", new SceneMeta(GameScenes.Scene.Intro).Bundle);

                var none = Kept<VideoManager>(keep, "VideoManagerNoListing");
                none.streamingVideoRootFolder = Path.Combine(dir, "missing");
                // A missing listing is logged as an error and registers no video.
                Drain(none.Initialize());
                Assert.True(Logged("[Error] Could not load __listing.txt"));
                Assert.Null(none.getMeta(StreamingVideo.Intro));
            }
            // The folder is deleted only after the using blocks have restored the culture and the
            // sink.
            Directory.Delete(dir, true);
            keep.ForEach(g => g.SetActive(false));
        }

        [Fact]
        public void ALoadAskedWhileLoadingIsRefusedAndSimpleVideoManagerPlaysTheIntroThenTheNextScene()
        {
            var keep = new List<GameObject>();
            var prefs = Path.GetTempFileName();
            // Only the temp name is kept. Deleting the file makes PlayerPrefs start with no saved
            // data, so the boot count begins at zero.
            File.Delete(prefs);
            PlayerPrefs.UseFile(prefs);
            Scenes.Register();
            // Always takes at least one step, so a load just requested has begun before IsLoading
            // is checked.
            void RunWhileLoading() { do Engine.Step(); while (GameScenes.IsLoading); }
            // Held in a variable rather than a using block, so the finally block restores the
            // sink.
            var watch = Watch();
            try
            {
                var env = Kept<EnvironmentManager>(keep, "EnvironmentManager");
                env.buildLabelTxt = new TextAsset("test");
                env.buildNumTxt = new TextAsset("1");
                var videos = Kept<VideoManager>(keep, "VideoManager");
                videos.genericVideoTargetPrefab = Engine.CreatePrefab("VideoTarget", typeof(MeshRenderer));
                Drain(videos.Initialize());
                var scenes = Kept<GameScenes>(keep, "SceneManager");
                // The static instances are cleared in finally so later tests do not reach these
                // kept objects.
                GameScenes.Instance = scenes;
                VideoManager.Instance = videos;
                EnvironmentManager.Instance = env;
                // Started as a real coroutine rather than drained, so its waits take engine time;
                // 0.1 s is run after it.
                scenes.StartCoroutine(scenes.Initialize());
                Engine.Run(0.1f);

                scenes.load(GameScenes.Scene.Loader, false);
                // Requested while Loader is still loading, so it is refused with a warning.
                // Credits never starts, and Loader becomes the current scene.
                scenes.load(GameScenes.Scene.Credits, false);
                RunWhileLoading();
                Assert.True(Logged("[Warning] [SceneManager] Scene Load (Credits) request aborted, currently loading scene (Loader)."));
                Assert.False(Logged("levelName=Credits"));
                Assert.Equal(GameScenes.Scene.Loader, GameScenes.CurrentScene);

                // The one scene object that would play the intro video, in the scene SceneManager loads.
                Engine.RegisterScene("Intro", () =>
                {
                    Build.Camera();
                    Build.Go("introVideo").Add<SimpleVideoManager>(v =>
                    {
                        v.targetScene = GameScenes.Scene.Loader;
                        v.skippableOnlyIfNotFirstTime = true;
                        v.video = new VideoPlayerOptions { id = StreamingVideo.Intro, fullscreen = true, autoPlay = true, scaleMode = StreamScaleMode.AspectFit, ignoreSkipDelay = 0.5f };
                    });
                });
                // Two boots: the first counts as a first time, the second does not.
                foreach (var boot in new[] { 1, 2 })
                {
                    // Each Initialize raises the boot count by one: 1, then 2.
                    Drain(env.Initialize());
                    Assert.Equal(boot, EnvironmentManager.BootCount);
                    GameScenes.Load(GameScenes.Scene.Intro, false);
                    RunWhileLoading();
                    // One second after the load, the intro player is in the PLAYING state.
                    Engine.Run(1f);
                    var player = UnityEngine.Object.FindObjectOfType<MediaPlayerCtrl>();
                    Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, player.GetCurrentState());
                    Assert.EndsWith("hd_intro.mp4", player.m_strFileName); // the screen's shorter side is 720
                    Assert.True(Logged("[AssetBundleManager] no bundle assets/scenes/intro.unity3d here; level Intro loads by name"));
                    // The tap comes after ignoreSkipDelay of 0.5 s has passed, so only
                    // skippableOnlyIfNotFirstTime decides whether it skips.
                    Input.Tap(new Vector2(360, 640));
                    Engine.Run(0.2f);
                    // The first boot's video is not skippable: it ends after its length.
                    Assert.Equal(boot != 1, GameScenes.CurrentScene == GameScenes.Scene.Loader);
                    // On the first boot, further time is run so the video can finish by itself.
                    if (boot == 1) Engine.Run(2.5f);
                    RunWhileLoading();
                    Assert.Equal(GameScenes.Scene.Loader, GameScenes.CurrentScene);
                    // Once Loader is current, no player object remains.
                    Assert.Null(UnityEngine.Object.FindObjectOfType<MediaPlayerCtrl>());
                }
                // No error or exception lines may appear over both boots. On failure, the message
                // carries every kept line.
                Assert.False(Logs.Any(l => l.StartsWith("[Error]") || l.StartsWith("[Exception]")), string.Join("\n", Logs));
            }
            finally
            {
                // The sink is restored first, then kept objects, static instances, the prefs file
                // and the scene registry are reset.
                watch.Dispose();
                keep.ForEach(g => g.SetActive(false));
                GameScenes.Instance = null;
                VideoManager.Instance = null;
                EnvironmentManager.Instance = null;
                Scenes.Register();
                PlayerPrefs.UseFile(null);
                File.Delete(prefs);
            }
        }
    }
}

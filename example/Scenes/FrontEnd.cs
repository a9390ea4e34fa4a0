// The front-end scenes: Loader, Credits, Intro, Title (with the grown-ups gate), Menu, MissingItems and EndScreen,
// and the buttons of the Boot modals. Scenes loaded with the loader keep their content in a SceneContainer that
// SceneManager activates once the load is done.
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.App.Managers.AssetSwitch;
using Assets._Project.Code.Scripts.App.Managers.GlobalElement;
using Assets._Project.Code.Scripts.App.Managers.Sound;
using Assets._Project.Code.Scripts.Profile.GrownUps;
using Assets._Project.Code.Scripts.Utils;
using Assets._Project.Code.Scripts.Utils.MonsterTween;
using Assets._Project.Code.Scripts.Utils.Profile;
using Assets.QuareLio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameScene = Assets._Project.Code.Scripts.App.Managers.SceneManager.Scene;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The unique keys of the missing items, shared by the missing items screen and the gameplay items.</summary>
        public static readonly string[] MissingItemNames =
        {
            "missingItem_01", "missingItem_02", "missingItem_03", "missingItem_04", "missingItem_05", "missingItem_06",
            "missingItem_07", "missingItem_08", "missingItem_09", "missingItem_10", "missingItem_11", "missingItem_12",
        };

        static partial void RegisterFrontEnd()
        {
            Engine.RegisterScene("Loader", LoaderScene);
            Engine.RegisterScene("Credits", CreditsScene);
            Engine.RegisterScene("Intro", IntroScene);
            Engine.RegisterScene("Title", TitleScene);
            Engine.RegisterScene("Menu", MenuScene);
            Engine.RegisterScene("MissingItems", MissingItemsScene);
            Engine.RegisterScene("EndScreen", EndScreenScene);
        }

        static partial void FillModals()
        {
            Build.SpriteGo("panel", QuitModal.transform, Vector3.zero, 4f);
            Build.Tappable("btnQuit", QuitModal.transform, new Vector3(-1.5f, -2.5f, 0)).Add<QuitButton>();
            Build.Tappable("btnClose", QuitModal.transform, new Vector3(1.5f, -2.5f, 0))
                .Add<GlobalElementButton>(b => b.element = GlobalElementManager.Element.CloseAll);

            Build.SpriteGo("panel", SettingsModal.transform, Vector3.zero, 4f);
            Build.Tappable("btnClose", SettingsModal.transform, new Vector3(1.5f, -2.5f, 0))
                .Add<GlobalElementButton>(b => b.element = GlobalElementManager.Element.CloseAll);
        }

        static AudioMetaData Sound(AudioClip clip, SndGrp group) { return new AudioMetaData { clip = clip, group = group }; }

        /// <summary>A sound the SoundManager loads from Resources: Sounds/GROUP/NAME.</summary>
        static AudioMetaData SoundPath(string name, SndGrp group, bool loop = false) { return new AudioMetaData { name = name, group = group, loop = loop }; }

        /// <summary>The root of a scene's content, inactive until SceneManager activates its SceneContainer.</summary>
        static Transform Container()
        {
            var root = Build.Go("scene");
            root.AddComponent<SceneContainer>();
            root.SetActive(false);
            return root.transform;
        }

        static Transform Canvas(Transform parent)
        {
            var go = Build.Go("Canvas", parent, typeof(RectTransform));
            go.AddComponent<Canvas>();
            return go.transform;
        }

        static void LoaderScene()
        {
            var root = Build.Go("LoaderScene");
            Build.Ui("loading", Canvas(root.transform));
        }

        static void CreditsScene()
        {
            Build.Camera();
            var splash = Build.Ui("splash", Canvas(null));
            Build.Go("credits").Add<Assets._Project.Code.Scripts.Credits.Manager>(m =>
            {
                m.splash = (RectTransform)splash.transform;
                m.delay = 3f;
                m.fadeDuration = 0.5f;
                m.targetScene = GameScene.Intro;
                m.showLoader = false;
            });
        }

        static void IntroScene()
        {
            Build.Camera();
            var intro = Build.Go("intro");
            intro.Add<Assets._Project.Code.Scripts.IntroSequence.SoundWrp>(s => s.villainMusic = SoundPath("villain_music", SndGrp.Music, true));
            intro.Add<Assets._Project.Code.Scripts.IntroSequence.Manager>(m =>
            {
                m.nextScene = GameScene.Title;
                m.showLoader = true;
                m.nextSceneDelay = 2f;
            });
            var story = Build.Go("story");
            var panels = new GameObject[3];
            for (int i = 0; i < panels.Length; i++) panels[i] = Build.SpriteGo("storyPanel" + (i + 1), story.transform, Vector3.zero, 6f).gameObject;
            story.Add<GOSequence>(s =>
            {
                s.elements = panels;
                s.disablePreviousItem = true;
                s.startDelay = 0.35f;
                s.gapDelay = 1.5f;
                s.enableOnCompleteMessage = true;
                s.OnCompleteTarget = intro;
                s.message = "NextScene";
            });
        }

        /// <summary>A sprite loaded by SpriteResolver from the sheet "PACK/title" of the active pack.</summary>
        static void TitleSprite(GameObject go, string spriteName)
        {
            go.Add<SpriteResolver>(r =>
            {
                r.spriteName = spriteName;
                r.assetPath = "title";
                r.resolutions = new List<SpriteResolution> { new SpriteResolution(1f, "hd"), new SpriteResolution(0.5f, "sd") };
            });
        }

        static void TitleScene()
        {
            Build.Camera();
            var scene = Container();
            var bg = Build.Go("background", scene, new Vector3(0, 0, 5));
            bg.AddComponent<SpriteRenderer>();
            TitleSprite(bg, "background");
            var snd = Build.Go("sound", scene).Add<Assets._Project.Code.Scripts.Profile.SoundWrp>(s => s.buttonPress = Sound(Build.Clip("buttonPress", 0.2f), SndGrp.Fx));

            var canvas = Canvas(scene);
            var logo = Build.Go("logo", canvas, typeof(RectTransform));
            logo.AddComponent<Image>();
            TitleSprite(logo, "logo");
            Build.Text("versionLabel", canvas).gameObject.Add<Assets._Project.Code.Scripts.Profile.VersionLabel>();

            Build.Tappable("btnPlay", scene, Vector3.zero, 2f).Add<SceneButton>(b =>
            {
                b.goTo = GameScene.Menu;
                b.showLoader = true;
                b.VoOnTap = new[] { Sound(Build.Clip("vo_letsPlay", 0.5f), SndGrp.Voice) };
            });
            Build.Tappable("btnSettings", scene, new Vector3(2.5f, 5.5f, 0)).Add<GlobalElementButton>(b => b.element = GlobalElementManager.Element.SettingsModal);
            var dialog = GrownUpsDialog(canvas, snd);
            Build.Tappable("btnGrownUps", scene, new Vector3(-2.5f, 5.5f, 0)).Add<OnButtonDown>(b =>
            {
                b.target = dialog.gameObject;
                b.messageOnTap = "Open";
            });
        }

        /// <summary>
        /// The grown-ups gate, inactive until opened: the overlay, the panel with the question, the answer and the number
        /// pad, the back button, and the back key that closes it.
        /// </summary>
        public static ProfileGrownUpsDialog GrownUpsDialog(Transform canvas, Assets._Project.Code.Scripts.Profile.SoundWrp snd)
        {
            var go = Build.Go("grownUpsDialog", canvas, typeof(RectTransform));
            go.SetActive(false);
            var overlay = Build.Button("cancelOverlay", go.transform);
            var panel = Build.Ui("panel", go.transform);
            var question = Build.Text("txtQuestion", panel.transform);
            var answer = Build.Text("txtAnswer", panel.transform);
            var back = Build.Button("btnBack", panel.transform);
            for (int i = 0; i <= 9; i++) NumberPadButton("num" + i, panel.transform, (ProfileGrownUpsNumberPadButton.Values)i);
            NumberPadButton("numCancel", panel.transform, ProfileGrownUpsNumberPadButton.Values.Cancel);
            NumberPadButton("numEnter", panel.transform, ProfileGrownUpsNumberPadButton.Values.Enter);

            go.Add<OnBackButton>(b =>
            {
                b.target = go;
                b.sendMessage = "Close";
            });
            return go.Add<ProfileGrownUpsDialog>(d =>
            {
                d.snd = snd;
                d.panel = (RectTransform)panel.transform;
                d.text = question;
                d.output = answer;
                d.backButton = back;
                d.cancelOverlay = overlay;
                d.numbersMin = 1;
                d.numbersMax = 10;
                d.minAnswer = 1;
                d.wobbleFactor = 0.3f;
                // A shake: right, left, right and back to rest.
                d.tween = new TweenInstance
                {
                    duration = 0.4f,
                    ease = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.5f, -1), new Keyframe(0.75f, 1), new Keyframe(1, 0)),
                };
            });
        }

        static void NumberPadButton(string name, Transform parent, ProfileGrownUpsNumberPadButton.Values value)
        {
            Build.Button(name, parent).gameObject.Add<ProfileGrownUpsNumberPadButton>(b => b.value = value);
        }

        static void MenuScene()
        {
            Build.Camera();
            var scene = Container();
            var menu = Build.Go("menu", scene);
            menu.Add<Assets._Project.Code.Scripts.Menu.SoundWrp>(s => s.music = SoundPath("menu_music", SndGrp.Music, true));
            menu.Add<EnableQuitBackButton>();

            HeroButton("btnCatboy", scene, -2.2f, Global.Hero.Catboy);
            HeroButton("btnOwlette", scene, 0f, Global.Hero.Owlette);
            HeroButton("btnGekko", scene, 2.2f, Global.Hero.Gekko);

            var items = Build.Tappable("btnMissingItems", scene, new Vector3(0, -5f, 0), 1.5f);
            items.Add<SceneButton>(b =>
            {
                b.goTo = GameScene.MissingItems;
                b.showLoader = true;
            });
            var effect = Build.SpriteGo("missingItemsFoundEffect", items.transform, Vector3.zero, 2f).gameObject;
            var iconStatic = Build.SpriteGo("missingItemsIconStatic", items.transform, Vector3.zero).gameObject;
            var iconAnimated = Build.SpriteGo("missingItemsIconAnimated", items.transform, Vector3.zero).gameObject;
            menu.Add<Assets._Project.Code.Scripts.Menu.Manager>(m =>
            {
                m.missingItemsFoundEffect = effect;
                m.missingItemsIconStatic = iconStatic;
                m.missingItemsIconAnimated = iconAnimated;
            });
        }

        static void HeroButton(string name, Transform parent, float x, Global.Hero hero)
        {
            Build.Tappable(name, parent, new Vector3(x, 1f, 0), 2f).Add<Assets._Project.Code.Scripts.Menu.CharacterButton>(b =>
            {
                b.useCanvas = false;
                b.hero = hero;
                b.goTo = GameScene.Gameplay;
                b.showLoader = true;
                b.VoOnTap = new[] { Sound(Build.Clip("vo_" + hero.ToString().ToLower(), 0.5f), SndGrp.Voice) };
            });
        }

        static void MissingItemsScene()
        {
            Build.Camera();
            var scene = Container();
            var manager = Build.Go("missingItems", scene);
            manager.AddComponent<Assets._Project.Code.Scripts.MissingItems.SoundWrp>();
            var canvas = Canvas(scene);
            var grid = Build.Go("grid", canvas, typeof(RectTransform)).transform;
            var found = Build.Clip("itemFound", 0.5f);
            var notFound = Build.Clip("itemNotFound", 0.5f);
            var items = new List<Assets._Project.Code.Scripts.MissingItems.MissingItemUI>();
            for (int i = 0; i < MissingItemNames.Length; i++)
            {
                var go = Build.Ui("item" + (i + 1), grid);
                var item = go.Add<MissingItem>(m => m.uniqueKey = MissingItemNames[i]);
                var foundView = Build.Ui("found", go.transform);
                var unfoundView = Build.Ui("unfound", go.transform);
                items.Add(go.Add<Assets._Project.Code.Scripts.MissingItems.MissingItemUI>(u =>
                {
                    u.item = item;
                    u.found = foundView;
                    u.unfound = unfoundView;
                    u.audioFound = Sound(found, SndGrp.Voice);
                    u.audioNotFound = Sound(notFound, SndGrp.Voice);
                }));
            }
            manager.Add<Assets._Project.Code.Scripts.MissingItems.Manager>(m => m.items = items);
            Build.Button("btnBack", canvas).gameObject.Add<Assets._Project.Code.Scripts.MissingItems.SceneButton>(b =>
            {
                b.goTo = GameScene.Menu;
                b.showLoader = true;
            });
        }

        static void EndScreenScene()
        {
            Build.Camera();
            var scene = Container();
            var end = Build.Go("endscreen", scene);
            end.Add<Assets._Project.Code.Scripts.Endscreen.SoundWrp>(s => s.music = SoundPath("endscreen_music", SndGrp.Music, true));
            var canvas = Canvas(scene);
            var distance = Build.Text("txtDistanceRan", canvas);
            var best = Build.Text("txtDistanceHighscore", canvas);
            var itemsFound = Build.Text("txtMissingItemsFound", canvas);
            var itemsBest = Build.Text("txtTotalMissingItems", canvas);
            var newBest = Build.SpriteGo("newHighScoreEffect", scene, new Vector3(0, 3, 0)).gameObject;
            var newItemsBest = Build.SpriteGo("newMissingItemHighScoreEffect", scene, new Vector3(0, 2, 0)).gameObject;
            var catboy = Build.SpriteGo("charCatboy", scene, new Vector3(0, -1, 0), 2f).gameObject;
            var owlette = Build.SpriteGo("charOwlette", scene, new Vector3(0, -1, 0), 2f).gameObject;
            var gekko = Build.SpriteGo("charGekko", scene, new Vector3(0, -1, 0), 2f).gameObject;
            Build.Tappable("btnAgain", scene, new Vector3(0, -4.5f, 0), 1.5f).Add<AgainButton>();
            end.Add<Assets._Project.Code.Scripts.Endscreen.Manager>(m =>
            {
                m.txtDistanceRan = distance;
                m.txtDistanceHighscore = best;
                m.txtMissingItemsFound = itemsFound;
                m.txtTotalMissingItems = itemsBest;
                m.newHighScoreEffect = newBest;
                m.newMissingItemHighScoreEffect = newItemsBest;
                m.charCatboy = catboy;
                m.charOwlette = owlette;
                m.charGekko = gekko;
            });
        }
    }
}

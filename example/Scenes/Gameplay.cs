// The Gameplay scene: the run of isometric floor tiles, the hero (three Players, one active), the first-time
// tutorial and its countdown, the pause menu, the lose effects, and the pool "pool_level" with the floor tile,
// "TileAdjusterPoint" and every spawn item prefab the FloorTileSpawner lists read.
using System;
using System.Collections.Generic;
using Assets._Project.Code.Scripts.App.Managers;
using Assets._Project.Code.Scripts.App.Managers.Sound;
using Assets._Project.Code.Scripts.General;
using Assets._Project.Code.Scripts.Utils;
using PathologicalGames;
using PrileMex;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using GameSound = Assets._Project.Code.Scripts.GamePlaySound.SoundWrp;
using Grid = Assets._Project.Code.Scripts.Utils.GridLayout;

namespace Example
{
    public static partial class Scenes
    {
        static partial void RegisterGameplay() { Engine.RegisterScene("Gameplay", GameplayScene); }

        static AudioMetaData Sfx(string name, SndGrp group = SndGrp.Fx, float seconds = 0.5f, bool loop = false)
        {
            return new AudioMetaData { clip = Build.Clip(name, seconds), name = name, group = group, loop = loop };
        }

        static void GameplayScene()
        {
            // root "scene" with the gameplay sound
            var scene = Build.Go("scene");
            var sound = Build.Go("stageAndSound", scene.transform).Add<GameSound>(s =>
            {
                s.gameplayMusic = Sfx("gameplay_music", SndGrp.Music, 60f, true);
                s.clickSound = Sfx("click");
                s.softBlipSound = Sfx("soft_blip");
                s.collectMissingItemOld = Sfx("missing_item_old");
                s.collectMissingItemNew = Sfx("missing_item_new");
                s.powerupCollected = Sfx("coin");
                s.powerupActivate = Sfx("powerup_activate");
                s.powerupTheme = Sfx("powerup_theme", SndGrp.Music, 8f);
                s.villainAppears = new[] { Sfx("villain_appears_1", SndGrp.Voice), Sfx("villain_appears_2", SndGrp.Voice) };
                s.twScreenAppear = Sfx("teamwork_appear");
                s.twCharacterSwitch = Sfx("teamwork_switch");
                s.lose = Sfx("lose", SndGrp.Voice, 2f);
                s.loseSFX = Sfx("lose_sfx");
            });

            // camera
            var cam = Build.Camera(6f);
            var camGo = cam.gameObject;
            var camControl = camGo.Add<CameraControl>(c => { c.cam = cam; c.dampTime = 0.1f; });
            var shake = camGo.Add<CameraShake>(s => { s.cam = cam; s.camControl = camControl; s.duration = 0.5f; s.magnitude = 0.2f; s.enableX = true; s.enableY = true; });
            camControl.camShake = shake;
            var motionBlur = camGo.Add<MotionBlur>(b => b.enabled = false);
            var blur = camGo.Add<BlurOptimized>(b => b.enabled = false);
            Transform hud = camGo.transform;

            // managers
            var managers = Build.Go("managers");
            var tileManager = managers.Add<FloorTileManager>();
            var order = managers.Add<SpriteOrderManager>(o => { o.tileManager = tileManager; o.cam = cam; });
            var placements = managers.Add<TileObstaclePlacements>();
            var missingManager = managers.Add<MissingItemManager>();
            var progression = managers.Add<LevelProgression>();

            var poolGo = Build.Go("pool_level");
            var pool = poolGo.Add<SpawnPool>();

            var adjusterGo = Build.Go("tileAdjuster");
            var start = Build.Go("start", adjusterGo.transform);
            var end = Build.Go("end", adjusterGo.transform);
            var limitLeft = Build.Go("limitLeft", start.transform, new Vector3(0, 0, 0));
            var limitRight = Build.Go("limitRight", start.transform, new Vector3(2.56f * 20, 0, 0));
            var pathLeft = Build.Go("pathLeft", adjusterGo.transform).Add<TilePoint>();
            var pathRight = Build.Go("pathRight", adjusterGo.transform).Add<TilePoint>();
            var floorTile = FloorTilePrefab(order, pool);
            var adjuster = adjusterGo.Add<TileAdjusterManager>(a =>
            {
                a.floortileFromPool = floorTile.transform;
                a.cam = cam;
                a.pool = pool;
                a._obstaclePlacements = placements;
                a.pathLeft = pathLeft;
                a.pathRight = pathRight;
                a.start = start.transform;
                a.end = end.transform;
                a.safePathWidth = 8;
                a.widthSection = 20;
                a.heightSection = 20;
            });
            var actions = adjusterGo.Add<TileAdjusterActions>();
            adjuster.actions = actions;
            placements.adjuster = adjuster;
            missingManager.adjuster = adjuster;
            camControl.actions = actions;
            camControl.limitLeft = limitLeft.transform;
            camControl.limitRight = limitRight.transform;
            camControl.target = start.transform;

            var indicator = Build.SpriteGo("pathIndicator", null, Vector3.zero).gameObject.Add<FloorTileItem>(i => { i.spriteOrder = order; i.moveSpeed = 0.15f; });
            var pathFind = managers.Add<PathFind>(p => { p.tileAdjusterManager = adjuster; p.obstaclePlacements = placements; p.pathIndicator = indicator; });

            var villainManager = managers.Add<VillainManager>(v => v.adjuster = adjuster);
            for (int i = 1; i <= 3; i++)
            {
                var vgo = Build.Go("villain" + i);
                Build.SpriteGo("body", vgo.transform, Vector3.zero, 1.5f);
                var anim = vgo.Add<Animator>();
                var mover = vgo.Add<FloorTileItem>(m => { m.spriteOrder = order; m.moveSpeed = 0.2f; m.enableXFlippingOnMove = true; });
                villainManager.villains.Add(vgo.Add<Villain>(v => { v.anim = anim; v.TileMover = mover; v.camControl = camControl; v.onRunAudio = Sfx("villain_run" + i, SndGrp.Voice); }));
            }
            var teamworkManager = managers.Add<TeamworkPowerupManager>(t => t.adjuster = adjuster);

            // HUD on the camera: counters, powerup bars, move buttons, pause button
            var pathCountContainer = Build.SpriteGo("pathCountContainer", hud, new Vector3(-2.3f, 5.3f, 10), 0.8f).gameObject;
            var pathCount = Build.Go("pathCount", pathCountContainer.transform).AddComponent<TextMesh>();
            var pathCounter = pathCountContainer.Add<CounterUI>(c => { c.txt = pathCount; c.bg = Build.SpriteGo("pathCountBg", pathCountContainer.transform, new Vector3(0, 0, 0.1f)).transform; });
            var missingContainer = Build.SpriteGo("missingItemContainer", hud, new Vector3(-2.3f, 4.3f, 10), 0.8f).gameObject;
            var missingCount = Build.Go("missingItemCount", missingContainer.transform).AddComponent<TextMesh>();
            var missingCounter = missingContainer.Add<CounterUI>(c => { c.txt = missingCount; c.bg = Build.SpriteGo("missingItemBg", missingContainer.transform, new Vector3(0, 0, 0.1f)).transform; });

            var powerupUi = Build.Go("powerupBar", hud, new Vector3(0.3f, 5.3f, 10));
            PowerupUIItem Bar(string name) { var img = Build.Ui(name, powerupUi.transform).GetComponent<Image>(); return img.gameObject.Add<PowerupUIItem>(b => b.bar = img); }
            var uiManager = powerupUi.Add<PowerupUIManager>(u =>
            {
                u.Catboy = Bar("barCatboy");
                u.Owlette = Bar("barOwlette");
                u.Gekko = Bar("barGekko");
                u.globalBar = Bar("barGlobal");
                u.normal = Build.SpriteGo("barNormal", powerupUi.transform, Vector3.zero).gameObject;
                u.full = Build.SpriteGo("barFull", powerupUi.transform, Vector3.zero).gameObject;
                u.full.SetActive(false);
            });

            Build.Tappable("btnLeft", hud, new Vector3(-1.7f, -4.5f, 10), 3f).Add<MovePlayer>(m => m.direction = MovePlayer.Move.Left);
            Build.Tappable("btnRight", hud, new Vector3(1.7f, -4.5f, 10), 3f).Add<MovePlayer>(m => m.direction = MovePlayer.Move.Right);
            var btnPause = Build.Tappable("btnPause", hud, new Vector3(2.7f, 5.3f, 10));
            btnPause.Add<PauseToggle>(p => p.pause = true);

            // first-time tutorial: hints and the countdown
            var moveLeft = Build.SpriteGo("moveLeft", hud, new Vector3(-1.7f, -2.5f, 10)).gameObject;
            var moveRight = Build.SpriteGo("moveRight", hud, new Vector3(1.7f, -2.5f, 10)).gameObject;
            var ftGo = Build.Go("firstTime");
            var countdown = Build.Go("countdown", hud, new Vector3(0, 1, 10));
            countdown.SetActive(false);
            var counts = new[] { "count3", "count2", "count1" };
            var countGos = Array.ConvertAll(counts, n => Build.SpriteGo(n, countdown.transform, Vector3.zero, 2f).gameObject);

            // three heroes
            var players = new Dictionary<Global.Hero, Player>();
            foreach (Global.Hero hero in new[] { Global.Hero.Catboy, Global.Hero.Owlette, Global.Hero.Gekko })
                players[hero] = PlayerGo(hero, sound);

            // the hero choice of the teamwork powerup
            var choice = Build.Go("heroChoice", hud, new Vector3(0, 1, 8));
            Build.SpriteGo("heroChoiceBg", choice.transform, new Vector3(0, 0, 1), 6f);
            var grid = Build.Go("heroButtons", choice.transform).Add<Grid>(g => { g.maxRows = 1; g.maxColumns = 3; g.paddingX = 0.3f; g.useRenderer = true; });
            GameObject TwButton(string name, TeamworkPowerButton.Hero hero)
            {
                var b = Build.Tappable(name, grid.transform, Vector3.zero, 1.5f);
                b.Add<TeamworkPowerButton>(t => { t.hero = hero; t.audioOnTouch = Sfx(name + "_vo", SndGrp.Voice); });
                return b;
            }
            var teamwork = managers.Add<TeamworkPower>(t =>
            {
                t.powerupCatboy = players[Global.Hero.Catboy].powerup;
                t.powerupOwlette = players[Global.Hero.Owlette].powerup;
                t.powerupGekko = players[Global.Hero.Gekko].powerup;
                t.pathFind = pathFind;
                t.HeroSelectionModal = choice;
                t.buttonGrid = grid;
                t.btnCatboy = TwButton("btnTwCatboy", TeamworkPowerButton.Hero.Catboy);
                t.btnOwlette = TwButton("btnTwOwlette", TeamworkPowerButton.Hero.Owlette);
                t.btnGekko = TwButton("btnTwGekko", TeamworkPowerButton.Hero.Gekko);
                t.extraCatboy = Build.SpriteGo("extraCatboy", choice.transform, new Vector3(0, -2, 0)).gameObject;
                t.extraOwlette = Build.SpriteGo("extraOwlette", choice.transform, new Vector3(0, -2, 0)).gameObject;
                t.extraGekko = Build.SpriteGo("extraGekko", choice.transform, new Vector3(0, -2, 0)).gameObject;
                t.camShake = shake;
                t.hideOnPowerup = new List<GameObject> { btnPause, powerupUi };
            });
            managers.Add<CharacterManager>(c =>
            {
                c.Player_Catboy = players[Global.Hero.Catboy];
                c.Player_Owlette = players[Global.Hero.Owlette];
                c.Player_Gekko = players[Global.Hero.Gekko];
            });
            managers.Add<SlowMotion>();

            var ft = ftGo.Add<FTGameplay>(f =>
            {
                f.moveLeft = moveLeft;
                f.moveRight = moveRight;
                f.toHideAndShow = new List<GameObject> { pathCountContainer, missingContainer, powerupUi };
                f.afterEffect = countdown;
            });
            countdown.Add<GOSequence>(s =>
            {
                s.elements = countGos;
                s.disablePreviousItem = true;
                s.disableLastItemOnComplete = true;
                s.enableOnCompleteMessage = true;
                s.OnCompleteTarget = ftGo;
                s.message = "FirstTimeDone";
                s.startDelay = 0.35f;
                s.gapDelay = 1f;
            });
            placements.firsttime = ft;

            // the wiring that needs the players
            adjuster.player = players[Global.Hero.Catboy];
            pathFind.powerup = players[Global.Hero.Catboy].powerup;
            actions.levelProgression = progression;
            actions.pathFind = pathFind;
            actions.adjuster = adjuster;
            actions.teamworkPowerup = teamworkManager;
            actions.teamwork = teamwork;
            actions.villainManager = villainManager;
            actions.pool = pool;
            actions.obstaclePlacements = placements;
            actions.spriteOrderManager = order;
            actions.cam = cam;
            foreach (var p in players.Values)
            {
                p.pathCount = pathCount;
                p.pathCountContainer = pathCountContainer;
                p.pathCounterUI = pathCounter;
                p.missingItemCount = missingCount;
                p.missingItemContainer = missingContainer;
                p.missingCounterUI = missingCounter;
                p.camShake = shake;
                p.firstTime = ft;
                p.tileManager = tileManager;
                p.tileAdjusterManager = adjuster;
                p.sound = sound;
                p.powerup.powerupUIManager = uiManager;
                p.powerup.camShake = shake;
                p.powerup.pathFind = pathFind;
                p.powerup.effectBlur = motionBlur;
            }

            // pause menu
            var pauseMenu = Build.Go("pauseMenu", hud, new Vector3(0, 0, 9));
            Build.Tappable("pauseBg", pauseMenu.transform, new Vector3(0, 0, 0.5f), 14f);
            var btnResume = Build.Tappable("btnResume", pauseMenu.transform, new Vector3(0, 2, 0), 1.2f);
            btnResume.Add<PauseToggle>(p => { p.pause = false; p.anim = btnResume.AddComponent<Animator>(); });
            var btnHelp = Build.Tappable("btnHelp", pauseMenu.transform, new Vector3(0, 0.5f, 0), 1.2f);
            btnHelp.Add<HelpMenuToggle>(h => h.anim = btnHelp.AddComponent<Animator>());
            var btnSound = Build.Tappable("btnSound", pauseMenu.transform, new Vector3(0, -1, 0), 1.2f);
            btnSound.Add<SoundButton>(s =>
            {
                s.viewOn = Build.SpriteGo("soundOn", btnSound.transform, Vector3.zero).gameObject;
                s.viewOff = Build.SpriteGo("soundOff", btnSound.transform, Vector3.zero).gameObject;
                s.anim = btnSound.AddComponent<Animator>();
            });
            managers.Add<PauseMenu>(m =>
            {
                m.itemsOnPause = new List<GameObject> { pauseMenu };
                m.itemsOnResume = new List<GameObject> { btnPause };
            });

            // lose effects
            var overlay = Build.SpriteGo("loseOverlay", hud, new Vector3(0, 0, 9.5f), 8f).gameObject;
            managers.Add<LoseEffects>(l => { l.blur = blur; l.overlay = overlay; l.hideOnLose = new[] { btnPause, powerupUi }; });

            // the pool: floor tile, adjuster point and every spawn item
            pool.prefabs.Add(floorTile.transform);
            pool.prefabs.Add(Build.Prefab("TileAdjusterPoint").Add<TileAdjusterPoint>().transform);
            var spawner = floorTile.GetComponent<FloorTileSpawner>();
            FillSpawnItems(spawner, pool, missingManager);
        }

        /// <summary>One hero: Player, PlayerVisuals (Animator, body, switch effect), Powerup, trail, lose modal and powerup extra.</summary>
        static Player PlayerGo(Global.Hero hero, GameSound sound)
        {
            var go = Build.Go("Player_" + hero);
            var body = Build.SpriteGo("body", go.transform, new Vector3(0, 0.5f, 0));
            // the walk sound starts with the moving state's clip and stops with the standing one's
            var anim = go.Add<Animator>(a => a.runtimeAnimatorController = Controller(Clip(1f, PlayerVisuals.ANIMKEY_MOVING, true, (0f, "PlayWalk")), Clip(1f, PlayerVisuals.ANIMKEY_MOVING, false, (0f, "StopWalk"))));
            go.Add<PlayerAudio>(p => { p.sound = sound; p.walk = Sfx("walk"); });
            GameObject Child(string name, bool active) { var c = Build.SpriteGo(name, go.transform, Vector3.zero).gameObject; c.SetActive(active); return c; }
            var trail = Child("trail", true);
            var loseModal = Child("loseModal", false);
            var extra = Child("powerupExtra", false);
            var switchFx = Child("switchFX", false);
            switchFx.Add<LifeLimit>(l => l.lifeLimitInSeconds = 0.5f);
            var fx = Child("powerupFX", false);
            Player player = null;
            var visuals = go.Add<PlayerVisuals>(v => { v.anim = anim; v.body = body; v.characterSwitchFX = switchFx; });
            var powerup = go.Add<Powerup>(p => p.effectsToEnable = new[] { fx });
            player = go.Add<Player>(p =>
            {
                p.trail = trail;
                p.loseModal = loseModal;
                p.powerupExtra = extra;
                p.powerup = powerup;
                p.playerVisuals = visuals;
                p.enableFirstTimeUserJourney = true;
                p.onPowerUpAudio = Sfx(hero + "_powerup_vo", SndGrp.Voice);
            });
            visuals.player = player;
            powerup.player = player;
            return player;
        }

        /// <summary>The floor tile prefab: a RectTransform of one tile (2.56 by 1.28), its sprites, glow effects and spawner.</summary>
        static GameObject FloorTilePrefab(SpriteOrderManager order, SpawnPool pool)
        {
            var go = Build.Prefab("FloorTile", typeof(RectTransform));
            ((RectTransform)go.transform).rect = new Rect(-1.28f, -0.64f, 2.56f, 1.28f);
            var normal = Build.SpriteGo("normal", go.transform, Vector3.zero, 2f);
            var top = Build.SpriteGo("top", go.transform, new Vector3(0, 0.5f, 0), 2f);
            var sides = Build.SpriteGo("sides", go.transform, new Vector3(0, 0, 0), 2f);
            GameObject Effect(string name, float life)
            {
                var e = Build.SpriteGo(name, go.transform, Vector3.zero, 2f).gameObject;
                if (life > 0) e.Add<LifeLimit>(l => { l.lifeLimitInSeconds = life; l.useRealTimeSeconds = false; });
                e.SetActive(false);
                return e;
            }
            var spawner = go.Add<FloorTileSpawner>(s => { s.spriteOrderManager = order; s.pool = pool; });
            var tile = go.Add<FloorTile>(t =>
            {
                t.effectGlow = Effect("glow", 1f);
                t.effectTileGlow = Effect("tileGlow", 0.5f);
                t.effectTileGlowStatic = Effect("tileGlowStatic", 0);
                t.effectDespawn = Effect("despawnFX", 0.5f);
                t.normal = normal;
                t.topSprite = top;
                t.sides = sides;
                t.tileNormal = top.sprite;
                t.tileGrass = Build.Sprite("tileGrass", 2f, 1f);
                ColorUtility.TryParseHtmlString("#384ca0", out t.ColorNormal);
                ColorUtility.TryParseHtmlString("#c0b7e5", out t.ColorBoundry);
                ColorUtility.TryParseHtmlString("#1d2550", out t.ColorStageBoundry);
                ColorUtility.TryParseHtmlString("#78D1EE", out t.ColorHighlight);
                ColorUtility.TryParseHtmlString("#726bbb", out t.ColorSide);
            });
            spawner.tile = tile;
            return go;
        }

        /// <summary>A FloorTileSpawnItem prefab in the pool.</summary>
        static FloorTileSpawnItem Item(SpawnPool pool, string name, Action<FloorTileSpawnItem> wire, bool animated = false, Transform sceneParent = null)
        {
            // a prefab, or an active scene object out of view when the scene holds the item itself
            var go = sceneParent == null ? Build.Prefab(name) : Build.Go(name, sceneParent, new Vector3(0, -1000, 0));
            var sprite = Build.SpriteGo("sprite", go.transform, new Vector3(0, 0.75f, 0), 1.5f);
            var item = go.Add<FloorTileSpawnItem>(i =>
            {
                i.friendlyName = name;
                i.typeToSpawnOn = Global.FloorTileType.Safe;
                if (animated) i.anim = go.AddComponent<Animator>();
            });
            wire(item);
            pool.prefabs.Add(go.transform);
            return item;
        }

        static void Themed(SpawnPool pool, List<FloorTileSpawnItem> list, string name, Action<FloorTileSpawnItem> wire, bool animated = false)
        {
            foreach (var theme in new[] { Global.Theme.City, Global.Theme.Park })
                list.Add(Item(pool, name + "_" + theme.ToString().ToLowerInvariant(), i => { i.typeOfTheme = theme; wire(i); }, animated));
        }

        static void FillSpawnItems(FloorTileSpawner s, SpawnPool pool, MissingItemManager missing)
        {
            Action<FloorTileSpawnItem> boundary = i => { i.typeToSpawnOn = Global.FloorTileType.Boundry; };
            // the clips of the moving obstacles: a car drives by with its sound, a fan turns on and off
            var car = Controller(Clip(4f, null, true, (0.5f, "PlaySound"), (1f, "SetAnimationOn"), (2f, "SetAnimationOff")));
            var fan = Controller(Clip(4f, null, true, (1f, "SetAnimationOn"), (3f, "SetAnimationOff")));
            var carSound = Sfx("car");
            foreach (var side in new[] { "Left", "Right" })
            {
                bool left = side == "Left";
                // boundaries: buildings and trees (a block of four), small ones, boundary obstacles and moving ones
                Themed(pool, left ? s.boundryOnLeft : s.boundryOnRight, "building" + side, i => { boundary(i); i.checkForBlock_4 = true; i.tilesRequired = 4; i.heightInTiles = 3; i.percentageChangeToSpawn = 70; });
                Themed(pool, left ? s.boundryOnLeft : s.boundryOnRight, "lamp" + side, i => { boundary(i); i.percentageChangeToSpawn = 40; });
                (left ? s.smallBoundryOnLeft : s.smallBoundryOnRight).Add(Item(pool, "smallBoundry" + side, i => { boundary(i); i.enableAllThemes = true; i.percentageChangeToSpawn = 100; }));
                Themed(pool, left ? s.boundryOnLeftObstacle : s.boundryOnRightObstacle, "hydrant" + side, i => { boundary(i); i.percentageChangeToSpawn = 30; });
                Themed(pool, left ? s.dynamicObstacleLeft : s.dynamicObstacleRight, "car" + side, i =>
                {
                    boundary(i);
                    i.percentageChangeToSpawn = 20;
                    AddDynamic(i, car);
                    i.gameObject.Add<DynamicAnimAudio>(d => d.sound = carSound);
                }, true);
                // teamwork barrier and icons, smashables
                (left ? s.barriersOnLeft : s.barriersOnRight).Add(Item(pool, "barrier" + side, i => { i.enableAllThemes = true; i.percentageChangeToSpawn = 100; i.setElevatedTile = true; i.allowedForCleanUp = false; }));
                (left ? s.teamworkIconLeft : s.teamworkIconRight).Add(Item(pool, "teamwork" + side, i => { i.enableAllThemes = true; i.isTeamwork = true; i.makesPlayerLose = false; i.isSafePathFriendly = true; i.percentageChangeToSpawn = 100; i.allowedForCleanUp = false; }));
                (left ? s.smashableOnLeft : s.smashableOnRight).Add(Item(pool, "smashable" + side, i => { i.enableAllThemes = true; i.breakable = true; i.percentageChangeToSpawn = 100; }, true));
            }
            // gates and the wall of the theme changes
            s.GateLeftUp = Item(pool, "gateLeftUp", boundary);
            s.GateRightUp = Item(pool, "gateRightUp", boundary);
            s.GateLeftDown = Item(pool, "gateLeftDown", boundary);
            s.GateRightDown = Item(pool, "gateRightDown", boundary);
            s.Wall = Item(pool, "wall", i => { boundary(i); i.setElevatedTile = true; });
            // obstacles on the path, harder ones from Stage3 on (with a countdown from Stage4), moving ones
            Themed(pool, s.obstacle, "crate", i => { });
            Themed(pool, s.obstacle, "spikes", i => { i.forAllDifficulty = false; i.forMinDifficulty = Global.LevelDifficulty.Stage3; i.setElevatedTile = true; });
            Themed(pool, s.obstacle, "bomb", i =>
            {
                i.forAllDifficulty = false;
                i.forMinDifficulty = Global.LevelDifficulty.Stage4;
                i.enableTimeLimit = true;
                i.countDownText = Build.Go("countDown", i.transform).AddComponent<TextMesh>();
            });
            Themed(pool, s.dynamicObstacle, "fan", i =>
            {
                i.makesPlayerLose = false;
                i.dynamicLoseTileSelf = true;
                i.enableAudioInView = true;
                i.audioMeta = Sfx("fan");
                AddDynamic(i, fan);
            }, true);
            // coins
            s.powerups.Add(Item(pool, "coin", i => { i.enableAllThemes = true; i.isPowerup = true; i.makesPlayerLose = false; i.isSafePathFriendly = true; i.consecutiveAllowed = true; i.percentageChangeToSpawn = 100; }));
            // missing items: one scene object a key, its MissingItem (found state read on Awake, marked on pickup) beside
            // the spawner item that the pool copies onto the path
            foreach (var key in MissingItemNames)
            {
                var item = Item(pool, key, i => { i.enableAllThemes = true; i.isMissingItem = true; i.makesPlayerLose = false; i.isSafePathFriendly = true; i.percentageChangeToSpawn = 100; }, sceneParent: missing.transform);
                missing.items.Add(item.gameObject.Add<MissingItem>(m => { m.uniqueKey = key; m.spawnerItem = item; }));
            }
        }

        /// <summary>A moving obstacle: its animator's clip calls FloorTileDynamic to make its tiles deadly, then safe.</summary>
        static void AddDynamic(FloorTileSpawnItem item, RuntimeAnimatorController clips)
        {
            item.anim.runtimeAnimatorController = clips;
            item.gameObject.Add<FloorTileDynamic>(d => d._item = item);
        }

        static RuntimeAnimatorController Controller(params AnimationClip[] clips)
        {
            return new RuntimeAnimatorController { animationClips = clips };
        }

        /// <summary>A looping clip with its events, playing always or while a bool parameter has the value given.</summary>
        static AnimationClip Clip(float length, string whileBool, bool whileValue, params (float time, string function)[] events)
        {
            var clip = new AnimationClip { length = length, whileBool = whileBool, whileValue = whileValue };
            foreach (var e in events) clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.function });
            return clip;
        }
    }
}

/*
 * Builds, entirely in code, the two scenes the game loads by name, and registers a builder for
 * each with EngineHost. BuildGameScene first makes the prefabs through small factory methods that
 * end with EngineHost.MakePrefab, then the camera and backdrop, the managers, the UI canvas with
 * each panel, and last the fields that point from controllers into the UI. Objects are created in
 * the order they must wake, and several panels and objects are switched off right after their
 * children are made, so they start hidden. While making the paid store items it fills
 * StoreCatalogue with their prices, and it defines each achievement type with PlayGamesPlatform.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Builds the game's two scenes in code, since no scene file can exist here: the loader scene and
/// the game scene with every object, prefab and inspector value that the scripts read. Art is a
/// blank placeholder; an animation is a clip length plus the animation event the scripts expect.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Program loads this scene by name at start-up; both names are the keys that Register binds to
    /// the builder methods.
    /// </summary>
    public const string LoaderSceneName = "Loader";
    public const string GameSceneName = "HanabiGame";

    // Game world: orthographic size 8 on a 720 x 1280 screen, so the view spans x -4.5..4.5 and
    // y -8..8 (80 pixels per unit).
    private const float CameraSize = 8f;
    /// <summary>
    /// One unit below the view's bottom edge at y -8, so rockets leave the spawn line off screen.
    /// </summary>
    private const float SpawnY = -9f;

    /// <summary>
    /// Registers both scenes under the names the game loads.
    /// </summary>
    public static void Register()
    {
        // Only delegates are stored here; nothing is built until EngineHost loads a name, and
        // Program calls Register before its first LoadScene.
        EngineHost.RegisterScene(LoaderSceneName, BuildLoaderScene);
        EngineHost.RegisterScene(GameSceneName, BuildGameScene);
    }

    /// <summary>
    /// The loader scene: one object with LoadGameScript, which loads the game scene after a second.
    /// </summary>
    public static void BuildLoaderScene()
    {
        new GameObject("Loader").AddComponent<LoadGameScript>();
    }

    /// <summary>
    /// The game scene. Objects are woken in creation order, so the managers come first, GameLevel
    /// after GameManager, and the UI last.
    /// </summary>
    public static void BuildGameScene()
    {
        // Prefabs (assets: never woken, never in the scene).
        var defaultExplosion = MakeExplosionPrefab("ExplosionClassic", 8, 2f);
        // Each paid item has its own explosion prefab, e.g. Peony with 12 anchors on a 2.5-unit
        // circle; MakeStoreItem also puts each price into StoreCatalogue.
        var storeItems = new List<FireworksStoreItem>
        {
            MakeStoreItem("Peony", "fireworks_peony", "com.hanabi.fireworks.peony", MakeExplosionPrefab("ExplosionPeony", 12, 2.5f), "0.99"),
            MakeStoreItem("Willow", "fireworks_willow", "com.hanabi.fireworks.willow", MakeExplosionPrefab("ExplosionWillow", 6, 3f), "1.99"),
            MakeStoreItem("Ring", "fireworks_ring", "com.hanabi.fireworks.ring", MakeExplosionPrefab("ExplosionRing", 10, 1.5f), "2.99"),
        };
        // Random has no effect of its own; both local items start unlocked and get no store
        // listing.
        var randomItem = MakeLocalItem("Random", "fireworks_random", null);
        // Classic shares defaultExplosion with the rocket prefab made below.
        var defaultItem = MakeLocalItem("Classic", "fireworks_classic", defaultExplosion);

        var explosionPointPrefab = new GameObject("ExplosionPoint");
        // The prefab carries only a ParticleSystem; instances come from the "ExplosionPoint" pool
        // of 40 set up below.
        explosionPointPrefab.AddComponent<ParticleSystem>();
        EngineHost.MakePrefab(explosionPointPrefab);

        var floatingTextPrefab = MakeFloatingTextPrefab();
        // Commands.Show recognises tap hands by this name's prefix.
        var tapHandPrefab = new GameObject("TapHand");
        EngineHost.MakePrefab(tapHandPrefab);

        var rocketPrefab = MakeRocketPrefab(defaultExplosion);
        var balloonPrefab = MakeBalloonPrefab(floatingTextPrefab);
        var coinPrefab = MakeCoinPrefab();
        var beamPrefab = MakeBeamPrefab();
        // Removes itself 0.5 s after it appears; the beam prefab uses 0.3 s.
        var laserHitPrefab = new GameObject("LaserHit");
        laserHitPrefab.AddComponent<BeamData>();
        laserHitPrefab.AddComponent<AutoDestroy>().DestroyTime = 0.5f;
        EngineHost.MakePrefab(laserHitPrefab);

        var giftBallPrefab = MakeGiftBallPrefab();
        var storeItemButtonPrefab = MakeStoreItemButtonPrefab();
        var boosterBadgePrefab = MakeBoosterBadgePrefab();

        // Camera and backdrop.
        var cameraObject = new GameObject("Main Camera");
        // Camera.main finds the camera by this tag, and Commands.ScreenPosition relies on it.
        cameraObject.tag = "MainCamera";
        // The camera sits 10 units in front of the z = 0 plane the game objects use.
        cameraObject.transform.position = new Vector3(0, 0, -10);
        var camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        // On a 720 x 1280 screen, world (0, 4.5), where the two explosion areas meet, appears at
        // screen (360, 1000): 640 + 4.5 × 80.
        camera.orthographicSize = CameraSize;

        var background = new GameObject("Background");
        background.tag = "Background";

        var sky = new GameObject("Sky");
        sky.tag = "Sky";
        // One 2 s state, entered through the "SkyTrigger" name.
        sky.AddComponent<Animator>().AddState("SkyTrigger", 2f);

        // Managers.
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        // Four difficulties whose start scores rise 0, 50, 200, 500; MinDifficultyKind starts from
        // Normal.
        gameManager.Difficulties = MakeDifficulties();
        gameManager.MinDifficultyKind = DifficultyKind.Normal;
        // One line from x -4 to 4, half a unit inside the view's side edges at ±4.5.
        gameManager.SpawnLines = new List<Line>
        {
            new Line { Start = new Vector3(-4f, SpawnY, 0f), End = new Vector3(4f, SpawnY, 0f) },
        };
        // Low area y 1..4.5, high area y 4.5 up past the top of the screen (y 8).
        gameManager.ExplosionAreaHeight1 = 1f;
        gameManager.ExplosionAreaHeight2 = 4.5f;
        gameManager.ExplosionAreaHeight3 = 16f;
        // Only names are set on these textures.
        gameManager.ExplosionAreaLowDownTexture = new Texture { name = "ExplosionAreaLowDown" };
        gameManager.ExplosionAreaHighTexture = new Texture { name = "ExplosionAreaHigh" };
        gameManager.PlanePrefab = MakePlanePrefab();
        // Empty, so nothing extra is instantiated at game start.
        gameManager.InstantiateOnStartGameObjects = new List<GameObject>();

        new GameObject("ScoreManager").AddComponent<ScoreManager>();

        MakeSoundManager();

        var poolManager = new GameObject("ObjectPoolManager").AddComponent<ObjectPoolManager>();
        // The rocket pool's 8 exceeds the largest MaxActiveRocketCount, 6 for Impossible; both
        // pools may grow.
        poolManager.Pools = new List<ObjectPool>
        {
            new ObjectPool { Name = "Rocket", PoolSize = 8, CanGrow = true, PooledObject = rocketPrefab },
            new ObjectPool { Name = "ExplosionPoint", PoolSize = 40, CanGrow = true, PooledObject = explosionPointPrefab },
        };

        // Its reward box, bonus text and prize box are assigned at the end of this method, once
        // the game-over panel exists.
        var adManager = new GameObject("AdManager").AddComponent<AdManager>();

        var iapController = new GameObject("IAPController").AddComponent<IAPController>();
        // Only the three paid items; Random and Classic are given to the store controller instead.
        iapController.StoreItems = storeItems;

        var playServices = new GameObject("GooglePlayServicesController").AddComponent<GooglePlayServicesController>();
        // The game's achievements as the service's console defines them; ninety-nine balloons counts its steps.
        foreach (var type in typeof(Achievement).Assembly.GetTypes().Where(cur => cur.IsSubclassOf(typeof(Achievement))))
        {
            var id = ((Achievement)Activator.CreateInstance(type)).AchievementId;
            // Every other achievement is defined with 0 steps.
            PlayGamesPlatform.Activate().DefineAchievement(id, type == typeof(NinetyNineBalloonsAchievement) ? 99 : 0);
        }

        new GameObject("AchievementManager").AddComponent<AchievementManager>();

        var tutorialManager = new GameObject("TutorialManager").AddComponent<TutorialManager>();
        // The tutorial reuses the same floating text prefab as the balloons.
        tutorialManager.TapHand = tapHandPrefab;
        tutorialManager.FloatingText = floatingTextPrefab;

        new GameObject("InputController").AddComponent<InputController>();

        // The store controller sits on an always-active object; its Awake reads the buy button
        // container, so the store panel starts active and is hidden when the game initialises.
        var store = new GameObject("FireworksStore").AddComponent<FireworksStoreController>();
        // Four sprites for the store's item buttons, plus separate ones for a disabled button and
        // the Random item.
        store.ButtonImages = new List<Sprite> { Art("StoreButton1"), Art("StoreButton2"), Art("StoreButton3"), Art("StoreButton4") };
        store.DisabledButtonImage = Art("StoreButtonDisabled");
        store.RandomButtonImage = Art("StoreButtonRandom");
        store.RandomStoreItem = randomItem;
        store.DefaultStoreItem = defaultItem;
        // The sample explosion shows 1 s after selection at world (0, 3), inside the low area
        // 1..4.5 and at screen y 880 (640 + 3 × 80).
        store.SampleExplosionDelay = 1f;
        store.SampleExplosionPosition = new Vector3(0, 3, 0);
        store.Spacing = 20f;
        store.LockedBuySprite = Art("BuyLocked");
        // The store takes the prefab's StoreButtonController component, not the GameObject.
        store.StoreItemButton = storeItemButtonPrefab.GetComponent<StoreButtonController>();
        // Two clips for the store's sample explosions.
        store.ExplosionSounds = new[] { Sound("SampleExplosion1"), Sound("SampleExplosion2") };

        var gameLevel = new GameObject("GameLevel").AddComponent<GameLevel>();
        // Kept alongside GameManager's settings; GameLevel is created after GameManager, as the
        // summary of this method requires.
        gameLevel.MinRocketPathKindCycle = 3;
        gameLevel.MinPreviousRocketOffset = 1f;
        gameLevel.RocketPrefab = rocketPrefab;
        gameLevel.BonusBalloonPrefab = balloonPrefab;
        gameLevel.CoinPrefab = coinPrefab;
        // Standard paths take 6 s over three waypoints with gentle side offsets of at most 1.2,
        // each ending at y 19.
        gameLevel.StandardRocketPaths = new List<GameObject>
        {
            MakePathPrefab("StandardPath1", 6f, new Vector3(0f, 6f), new Vector3(0.3f, 12f), new Vector3(0f, 19f)),
            MakePathPrefab("StandardPath2", 6f, new Vector3(0.5f, 6f), new Vector3(1f, 12f), new Vector3(1.2f, 19f)),
            MakePathPrefab("StandardPath3", 6f, new Vector3(-0.5f, 6f), new Vector3(-1f, 12f), new Vector3(-1.2f, 19f)),
            MakePathPrefab("StandardPath4", 6f, new Vector3(0.8f, 5f), new Vector3(-0.4f, 11f), new Vector3(0.2f, 19f)),
            MakePathPrefab("StandardPath5", 6f, new Vector3(-0.8f, 5f), new Vector3(0.4f, 11f), new Vector3(-0.2f, 19f)),
        };
        // Special paths are faster, 5.5 s, and swing between ±1.2 or ±1.5 before ending at y 19.
        gameLevel.SpecialRocketPaths = new List<GameObject>
        {
            MakePathPrefab("SpecialPath1", 5.5f, new Vector3(1.2f, 4f), new Vector3(-1.2f, 9f), new Vector3(1.2f, 14f), new Vector3(0f, 19f)),
            MakePathPrefab("SpecialPath2", 5.5f, new Vector3(-1.2f, 4f), new Vector3(1.2f, 9f), new Vector3(-1.2f, 14f), new Vector3(0f, 19f)),
            MakePathPrefab("SpecialPath3", 5.5f, new Vector3(1.5f, 6f), new Vector3(1.5f, 12f), new Vector3(0f, 19f)),
            MakePathPrefab("SpecialPath4", 5.5f, new Vector3(-1.5f, 6f), new Vector3(-1.5f, 12f), new Vector3(0f, 19f)),
            MakePathPrefab("SpecialPath5", 5.5f, new Vector3(1f, 5f), new Vector3(-1f, 10f), new Vector3(1f, 15f), new Vector3(-1f, 19f)),
        };
        // Crazy paths take 6 s but zigzag through up to six waypoints at ±1.5, and some turn back
        // downward, e.g. CrazyPath3 goes from y 5 to y 4.
        gameLevel.CrazyRocketPaths = new List<GameObject>
        {
            MakePathPrefab("CrazyPath1", 6f, new Vector3(1.5f, 3f), new Vector3(-1.5f, 6f), new Vector3(1.5f, 9f), new Vector3(-1.5f, 12f), new Vector3(1.5f, 15f), new Vector3(0f, 19f)),
            MakePathPrefab("CrazyPath2", 6f, new Vector3(-1.5f, 3f), new Vector3(1.5f, 6f), new Vector3(-1.5f, 9f), new Vector3(1.5f, 12f), new Vector3(-1.5f, 15f), new Vector3(0f, 19f)),
            MakePathPrefab("CrazyPath3", 6f, new Vector3(1.5f, 5f), new Vector3(-1f, 4f), new Vector3(-1.5f, 9f), new Vector3(1f, 13f), new Vector3(0f, 19f)),
            MakePathPrefab("CrazyPath4", 6f, new Vector3(-1.5f, 5f), new Vector3(1f, 4f), new Vector3(1.5f, 9f), new Vector3(-1f, 13f), new Vector3(0f, 19f)),
            MakePathPrefab("CrazyPath5", 6f, new Vector3(0f, 4f), new Vector3(1.5f, 8f), new Vector3(-1.5f, 8f), new Vector3(0f, 12f), new Vector3(0f, 19f)),
        };
        // The barrage pair mirror each other in x and, at 4.5 s, are the quickest paths.
        gameLevel.RocketBarragePathLeft = MakePathPrefab("BarragePathLeft", 4.5f, new Vector3(-0.6f, 6f), new Vector3(-1.4f, 12f), new Vector3(-1.8f, 19f));
        gameLevel.RocketBarragePathRight = MakePathPrefab("BarragePathRight", 4.5f, new Vector3(0.6f, 6f), new Vector3(1.4f, 12f), new Vector3(1.8f, 19f));
        // Lasers stand at x ±4 and y -7.5, half a unit above the bottom edge; MakeLaser leaves
        // both inactive.
        gameLevel.Lasers = new List<LaserController>
        {
            MakeLaser("LaserLeft", new Vector3(-4f, -7.5f, 0f), beamPrefab, laserHitPrefab),
            MakeLaser("LaserRight", new Vector3(4f, -7.5f, 0f), beamPrefab, laserHitPrefab),
        };

        // Bonus ball screen (3D part, shown by the bonus panel).
        var bonusScreen3DObject = new GameObject("BonusScreen3D");
        // Its children and fields are set first; the whole object is switched off at the end of
        // this block.
        var bonusScreen3D = bonusScreen3DObject.AddComponent<BonusScreen3D>();
        var bonusScreenEffect = Child("BonusScreenEffect", bonusScreen3DObject.transform);
        var sparkles = Child("Sparkles", bonusScreenEffect.transform);
        // Only the Sparkles object carries this tag.
        sparkles.tag = "RestartParticleSystem";
        sparkles.AddComponent<ParticleSystem>();
        var flashEffect = Child("FlashEffect", bonusScreen3DObject.transform);
        // The flash starts off while its parent effect stays active.
        flashEffect.SetActive(false);
        bonusScreen3D.GiftBall = giftBallPrefab;
        bonusScreen3D.BonusScreenEffect = bonusScreenEffect;
        bonusScreen3D.FlashEffect = flashEffect;
        bonusScreen3DObject.SetActive(false);

        // UI: the canvas "UI" holds the controller, the button handler and every panel.
        var ui = UIObject("UI", null, Vector2.zero, new Vector2(720, 1280));
        var uiController = ui.AddComponent<UIController>();
        var uiHandler = ui.AddComponent<UIHandler>();
        // Gets five texts, one each on the start, game, game-over, bonus and store panels, handed
        // to UIController as an array.
        var coinTexts = new List<Text>();

        // Start menu.
        var startUI = UIObject("StartUI", ui.transform, Vector2.zero, new Vector2(720, 1280));
        var startMenu = UIObject("StartMenu", startUI.transform, Vector2.zero, new Vector2(720, 1280));
        startMenu.AddComponent<StartMenuController>();
        // Play("") passes an empty name, while the Hard and Impossible buttons pass theirs.
        MakeButton("PlayButton", startMenu.transform, new Vector2(0, 0), () => uiHandler.Play(""));
        var playHard = MakeButton("PlayHardButton", startMenu.transform, new Vector2(0, -120), () => uiHandler.Play("Hard"));
        var playImpossible = MakeButton("PlayImpossibleButton", startMenu.transform, new Vector2(0, -240), () => uiHandler.Play("Impossible"));
        // Both start hidden; the same Button objects go into UIController's HardStartButtons and
        // ImpossibleStartButtons lists at the end.
        playHard.gameObject.SetActive(false);
        playImpossible.gameObject.SetActive(false);
        var musicButton = MakeButton("MusicButton", startMenu.transform, new Vector2(-250, -500), () => uiHandler.ToggleMusicMode());
        // Commands.Show prints this Image's sprite name for every MusicIconController it finds.
        musicButton.gameObject.AddComponent<Image>();
        var musicIcon = musicButton.gameObject.AddComponent<MusicIconController>();
        musicIcon.MusicOn = Art("MusicOn");
        musicIcon.MusicOff = Art("MusicOff");
        MakeButton("StoreButton", startMenu.transform, new Vector2(250, -500), () => uiHandler.ShowStore());
        MakeButton("LeaderboardButton", startMenu.transform, new Vector2(-100, -500), () => uiHandler.ShowHighscores());
        MakeButton("AchievementsButton", startMenu.transform, new Vector2(100, -500), () => uiHandler.ShowAchievements());
        MakeGiftBox("GiftBox", startMenu.transform, new Vector2(0, 300), uiHandler);
        coinTexts.Add(MakeText("StartCoinText", startMenu.transform, new Vector2(250, 580), "0"));
        // Only the "not signed in" text starts visible; both go to GooglePlayServicesController's
        // lists at the end.
        var playGamesConnected = MakeText("PlayGamesConnected", startMenu.transform, new Vector2(0, -600), "Play Games: signed in").gameObject;
        playGamesConnected.SetActive(false);
        var playGamesNotConnected = MakeText("PlayGamesNotConnected", startMenu.transform, new Vector2(0, -600), "Play Games: not signed in").gameObject;

        // In-game panel.
        var gameUI = UIObject("GameUI", ui.transform, Vector2.zero, new Vector2(720, 1280));
        var scoreText = MakeText("ScoreText", gameUI.transform, new Vector2(0, 580), "0");
        var multiplierText = MakeText("MultiplierText", gameUI.transform, new Vector2(0, 520), "x1");
        var multiplierAnimator = multiplierText.gameObject.AddComponent<Animator>();
        // Two 0.5 s states, one for each explosion area.
        multiplierAnimator.AddState("HighAreaHitTrigger", 0.5f);
        multiplierAnimator.AddState("LowAreaHitTrigger", 0.5f);
        // A 40-wide column near the left edge (-320 of the 360 half-width); 40 x 40 booster badges
        // fit ten high in its 400 pixels.
        var boosterDisplay = UIObject("BoosterDisplay", gameUI.transform, new Vector2(-320, 560), new Vector2(40, 400));
        MakeButton("PauseButton", gameUI.transform, new Vector2(300, 580), () => uiHandler.PauseGame());
        coinTexts.Add(MakeText("GameCoinText", gameUI.transform, new Vector2(250, 520), "0"));
        // Hidden until a game starts, like the pause, game-over and bonus panels.
        gameUI.SetActive(false);

        // Pause panel.
        var pauseUI = UIObject("PauseUI", ui.transform, Vector2.zero, new Vector2(720, 1280));
        // Resume calls SetLastGameState, the same handler as the bonus and store back buttons.
        MakeButton("ResumeButton", pauseUI.transform, Vector2.zero, () => uiHandler.SetLastGameState());
        pauseUI.SetActive(false);

        // Game-over panel.
        var gameOverUI = UIObject("GameOverUI", ui.transform, Vector2.zero, new Vector2(720, 1280));
        var gameOverBackground = UIObject("GameOverBackground", gameOverUI.transform, Vector2.zero, new Vector2(720, 1280));
        var blurAnimator = gameOverBackground.AddComponent<Animator>();
        // Two 0.3 s states on the game-over background, which UIController also receives.
        blurAnimator.AddState("BlurScreen", 0.3f);
        blurAnimator.AddState("UnBlurScreen", 0.3f);
        gameOverBackground.AddComponent<BlurScreen>();
        var gameOverMenu = gameOverUI.AddComponent<GameOverMenuController>();
        gameOverMenu.ScoreText = MakeText("GameOverScoreText", gameOverUI.transform, new Vector2(0, 400), "0");
        gameOverMenu.HighScoreText = MakeText("GameOverHighScoreText", gameOverUI.transform, new Vector2(0, 320), "0");
        var newHighScoreBanner = MakeText("NewHighScoreBanner", gameOverUI.transform, new Vector2(0, 480), "New High Score!").gameObject;
        newHighScoreBanner.SetActive(false);
        // The menu takes an array, though only one banner exists; it starts hidden.
        gameOverMenu.NewHighScoreBanner = new[] { newHighScoreBanner };
        // Stacks the prize box, gift box and ad reward box at y 150, 0 and -150; both the prize
        // and ad boxes start hidden.
        var centerArea = UIObject("CenterArea", gameOverUI.transform, Vector2.zero, new Vector2(720, 600));
        var centerAreaController = centerArea.AddComponent<GameOverMenuCenterAreaController>();
        var prizeBox = UIObject("PrizeBox", centerArea.transform, new Vector2(0, 150), new Vector2(600, 120));
        MakeButton("PrizeButton", prizeBox.transform, Vector2.zero, () => uiHandler.ShowPrize());
        prizeBox.SetActive(false);
        var gameOverGiftBox = MakeGiftBox("GameOverGiftBox", centerArea.transform, new Vector2(0, 0), uiHandler);
        var adRewardBox = UIObject("AdRewardBox", centerArea.transform, new Vector2(0, -150), new Vector2(600, 120));
        // Calls AdManager directly rather than going through UIHandler.
        MakeButton("RewardVideoButton", adRewardBox.transform, Vector2.zero, () => adManager.ShowRewardVideo());
        adRewardBox.SetActive(false);
        centerAreaController.PrizeBoxUI = prizeBox;
        centerAreaController.BonusBoxUI = gameOverGiftBox;
        var coinBonusText = MakeText("GameOverCoinBonusText", gameOverUI.transform, new Vector2(0, -300), "Bonus coins!");
        // One unnamed 2 s state; the text starts hidden and is listed in DeactivateOnEnable.
        coinBonusText.gameObject.AddComponent<Animator>().AddState(null, 2f);
        coinBonusText.gameObject.SetActive(false);
        gameOverMenu.DeactivateOnEnable = new List<GameObject> { coinBonusText.gameObject };
        // The retry buttons repeat the start menu's three play calls.
        MakeButton("RetryButton", gameOverUI.transform, new Vector2(0, -450), () => uiHandler.Play(""));
        var retryHard = MakeButton("RetryHardButton", gameOverUI.transform, new Vector2(0, -550), () => uiHandler.Play("Hard"));
        var retryImpossible = MakeButton("RetryImpossibleButton", gameOverUI.transform, new Vector2(0, -650), () => uiHandler.Play("Impossible"));
        retryHard.gameObject.SetActive(false);
        retryImpossible.gameObject.SetActive(false);
        MakeButton("GameOverStoreButton", gameOverUI.transform, new Vector2(250, -450), () => uiHandler.ShowStore());
        coinTexts.Add(MakeText("GameOverCoinText", gameOverUI.transform, new Vector2(250, 580), "0"));
        gameOverUI.SetActive(false);

        // Bonus panel (gift ball and prize ball).
        var bonusUI = UIObject("BonusUI", ui.transform, Vector2.zero, new Vector2(720, 1280));
        var bonusScreen = bonusUI.AddComponent<BonusScreen>();
        // The panel holds the inactive 3D object made above.
        bonusScreen.BonusScreen3D = bonusScreen3DObject;
        bonusScreen.GiftIcon = UIObject("GiftIcon", bonusUI.transform, new Vector2(0, 500), new Vector2(100, 100));
        bonusScreen.GiftIcon.SetActive(false);
        bonusScreen.PrizeIcon = UIObject("PrizeIcon", bonusUI.transform, new Vector2(0, 500), new Vector2(100, 100));
        bonusScreen.PrizeIcon.SetActive(false);
        // BonusScreen3D looks its Text up while it is inactive, which finds only the object itself.
        var bonusCoinUI = MakeText("BonusCoinUI", bonusUI.transform, new Vector2(0, 300), "0").gameObject;
        bonusCoinUI.SetActive(false);
        var prizeUI = UIObject("PrizeUI", bonusUI.transform, new Vector2(0, 300), new Vector2(600, 200));
        MakeText("PrizeText", prizeUI.transform, Vector2.zero, "");
        // The retry notice starts hidden inside the prize view.
        MakeText("TryagainText", prizeUI.transform, new Vector2(0, -60), "Already unlocked - try again").gameObject.SetActive(false);
        prizeUI.SetActive(false);
        var ballButton = UIObject("BallButton", bonusUI.transform, new Vector2(0, -400), new Vector2(300, 120));
        MakeButton("OpenBallButton", ballButton.transform, Vector2.zero, () => bonusScreen3D.OpenBall());
        // The prize ball's firework is set active first, then a game starts with an empty
        // difficulty name.
        var prizeActivateButton = MakeButton("PrizeActivateButton", bonusUI.transform, new Vector2(0, -400), () =>
        {
            bonusScreen3D.SetPrizeBallFireworkToActive();
            uiHandler.Play("");
        });
        prizeActivateButton.gameObject.SetActive(false);
        // Both this button and the game-over PrizeButton call ShowPrize.
        var nextPrizeButton = MakeButton("NextPrizeButton", bonusUI.transform, new Vector2(0, -520), () => uiHandler.ShowPrize());
        nextPrizeButton.gameObject.SetActive(false);
        var bonusBackButton = MakeButton("BonusBackButton", bonusUI.transform, new Vector2(-300, 580), () => uiHandler.SetLastGameState());
        coinTexts.Add(MakeText("BonusUICoinText", bonusUI.transform, new Vector2(250, 580), "0"));
        // Assigned after the panel's children exist, since these fields point into BonusUI.
        bonusScreen3D.BonusCoinUI = bonusCoinUI;
        bonusScreen3D.PrizeUI = prizeUI;
        bonusScreen3D.GiftButton = ballButton;
        bonusScreen3D.ActivateButton = prizeActivateButton.gameObject;
        bonusScreen3D.NextPrizeButton = nextPrizeButton.gameObject;
        bonusScreen3D.BackButton = bonusBackButton;
        // Hidden last, after every child and reference is in place.
        bonusUI.SetActive(false);

        // Store panel: active at wake (see FireworksStore above).
        var storeUI = UIObject("StoreUI", ui.transform, Vector2.zero, new Vector2(720, 1280));
        // A 720 x 300 strip, 100 pixels above the panel's centre.
        var scrollObject = UIObject("StoreScroll", storeUI.transform, new Vector2(0, 100), new Vector2(720, 300));
        // The cast holds because UIObject always adds a RectTransform.
        var itemContainer = (RectTransform)UIObject("ItemContainer", scrollObject.transform, Vector2.zero, new Vector2(720, 300)).transform;
        var scrollRect = scrollObject.AddComponent<ScrollRect>();
        scrollRect.content = itemContainer;
        // Shares the scroll area's position (0, 100), so it marks the centre of the visible strip.
        var centerReference = (RectTransform)UIObject("CenterReference", storeUI.transform, new Vector2(0, 100), new Vector2(10, 10)).transform;
        // Commands.Drag finds this component to simulate swipes on the list.
        var scrollController = scrollObject.AddComponent<StoreScrollController>();
        scrollController.ScrollingPanel = itemContainer;
        scrollController.CenterReference = centerReference;
        scrollController.ScrollRect = scrollRect;
        var buyContainer = UIObject("BuyButtonContainer", storeUI.transform, new Vector2(0, -250), new Vector2(300, 120));
        var buyButton = MakeButton("BuyButton", buyContainer.transform, Vector2.zero, () => uiHandler.BuySelectedFireworksType());
        // Inside the buy container, the button is tagged "Button" and the lock icon "Icon".
        buyButton.gameObject.tag = "Button";
        var buyIcon = UIObject("BuyLockIcon", buyContainer.transform, Vector2.zero, new Vector2(60, 60));
        buyIcon.tag = "Icon";
        buyIcon.AddComponent<Image>().sprite = Art("BuyIcon");
        MakeText("BuyPriceText", buyContainer.transform, new Vector2(0, -70), "");
        var storeActivateButton = MakeButton("StoreActivateButton", storeUI.transform, new Vector2(0, -400), () => uiHandler.ActivateSelectedFireworksType());
        MakeButton("RestoreButton", storeUI.transform, new Vector2(250, -550), () => iapController.RestorePurchases());
        MakeButton("StoreBackButton", storeUI.transform, new Vector2(-300, 580), () => uiHandler.SetLastGameState());
        coinTexts.Add(MakeText("StoreCoinText", storeUI.transform, new Vector2(250, 580), "0"));
        // Assigned after the panel exists; the existing note explains why StoreUI stays active.
        store.BuyButtonContainer = buyContainer;
        store.ActivateButton = storeActivateButton.gameObject;
        store.ItemContainer = itemContainer;
        store.ScrollRect = scrollRect;
        store.ScrollRectSnapController = scrollController;

        // Wiring that needs the UI.
        uiController.ScoreText = scoreText;
        uiController.MultiplierText = multiplierText;
        // The five coin texts collected on the way, in panel order.
        uiController.CoinTexts = coinTexts.ToArray();
        uiController.StartUI = startUI;
        uiController.PauseUI = pauseUI;
        uiController.GameUI = gameUI;
        uiController.StoreUI = storeUI;
        uiController.BonusUI = bonusUI;
        uiController.GameOverUI = gameOverUI;
        uiController.BoosterDisplay = boosterDisplay;
        uiController.BoosterUIPrefab = boosterBadgePrefab;
        uiController.GameOverBackground = gameOverBackground;
        // Each list pairs a start-menu button with its game-over retry button.
        uiController.HardStartButtons = new List<Button> { playHard, retryHard };
        uiController.ImpossibleStartButtons = new List<Button> { playImpossible, retryImpossible };
        uiController.BoosterIcons = new List<BoosterIcon>();
        // One icon per BoosterKind for which Booster.IsInstantBooster is false, with a sprite
        // named "Booster" followed by the kind's name.
        foreach (BoosterKind kind in Enum.GetValues(typeof(BoosterKind)))
        {
            if (!Booster.IsInstantBooster(kind))
            {
                uiController.BoosterIcons.Add(new BoosterIcon { BoosterKind = kind, Icon = Art("Booster" + kind) });
            }
        }

        adManager.AdRewardBox = adRewardBox;
        // The same text object that GameOverMenuController deactivates on enable.
        adManager.GameOverCoinBonusText = coinBonusText.gameObject;
        adManager.PrizeBoxUI = prizeBox;

        // Filled here because the panel texts were made after the controller.
        playServices.ActivateIfConnected = new List<GameObject> { playGamesConnected };
        playServices.ActivateIfNotConnected = new List<GameObject> { playGamesNotConnected };
    }

    // ----- game settings -----

    private static List<Difficulty> MakeDifficulties()
    {
        // Arguments are start score, most rockets at once, and the shortest and longest delay
        // between rockets, e.g. Normal: 3 rockets every 1.2 to 2.0 s.
        var normal = MakeDifficulty(DifficultyKind.Normal, 0, 3, 1.2f, 2.0f);
        var medium = MakeDifficulty(DifficultyKind.Medium, 50, 4, 1.0f, 1.8f);
        // Medium adds rocket fans to Normal's settings.
        medium.IsRocketFanEnabled = true;
        var hard = MakeDifficulty(DifficultyKind.Hard, 200, 5, 0.8f, 1.5f);
        hard.IsRocketFanEnabled = true;
        // Hard enables each pattern switch used here, and its fans and barrages run at 1.2 speed.
        hard.IsDoubleRocketFanEnabled = true;
        hard.IsRocketBarrageEnabled = true;
        hard.IsCrazyRocketsEnabled = true;
        hard.RocketFanSpeed = 1.2f;
        hard.RocketBarrageSpeed = 1.2f;
        var impossible = MakeDifficulty(DifficultyKind.Impossible, 500, 6, 0.6f, 1.2f);
        impossible.IsRocketFanEnabled = true;
        impossible.IsDoubleRocketFanEnabled = true;
        impossible.IsRocketBarrageEnabled = true;
        impossible.IsCrazyRocketsEnabled = true;
        impossible.RocketFanSpeed = 1.4f;
        impossible.RocketBarrageSpeed = 1.4f;
        // Impossible raises fan and barrage speed to 1.4 and shortens the balloon delay to 3..5 s
        // from the shared 4..7 s.
        impossible.RisingBalloonDelayMin = 3f;
        impossible.RisingBalloonDelayMax = 5f;
        return new List<Difficulty> { normal, medium, hard, impossible };
    }

    private static Difficulty MakeDifficulty(DifficultyKind kind, int startScore, int maxRockets, float minDelay, float maxDelay)
    {
        // Values every difficulty shares unless changed after this call; DisabledBoosters starts
        // empty.
        return new Difficulty
        {
            DifficultyKind = kind,
            StartScore = startScore,
            MaxActiveRocketCount = maxRockets,
            DisabledBoosters = new List<BoosterKind>(),
            RocketBarrageSize = 6,
            RocketFanSize = 4,
            RocketFanSpeed = 1f,
            RocketBarrageSpeed = 1f,
            RocketPatternOffsetScore = 60,
            // The crazy range stays at least 2..3 wide so the Crazy Rockets booster (-2/-3) keeps it valid.
            CrazyRocketRangeMin = 3,
            CrazyRocketRangeMax = 5,
            SpecialRocketRangeMin = 3,
            SpecialRocketRangeMax = 5,
            SplitterRocketRangeMin = 3,
            SplitterRocketRangeMax = 5,
            CoinDropsRangeMin = 2,
            CoinDropsRangeMax = 4,
            RisingBalloonDelayMin = 4f,
            RisingBalloonDelayMax = 7f,
            MinRocketDelayInSeconds = minDelay,
            MaxRocketDelayInSeconds = maxDelay,
            MaxRocketPathDurationOffset = 0.5f,
            RocketHitPrecision = 0.8f,
            QuickStartProbability = 3,
        };
    }

    private static FireworksStoreItem MakeStoreItem(string name, string generalId, string googlePlayId, GameObject effect, string price)
    {
        // Items are ScriptableObject instances; the object name and DefaultName are the same.
        var item = ScriptableObject.CreateInstance<FireworksStoreItem>();
        item.name = name;
        item.DefaultName = name;
        item.GeneralID = generalId;
        item.GooglePlayID = googlePlayId;
        item.FireworksEffect = effect;
        // Paid items start locked; only Random and Classic start unlocked.
        item.DefaultIsUnlocked = false;
        // The stand-in store sells it; the store title carries a suffix that IAPController strips.
        StoreCatalogue.Set(generalId, name + " (Hanabi Fireworks)", decimal.Parse(price, CultureInfo.InvariantCulture), "$" + price, "USD");
        return item;
    }

    private static FireworksStoreItem MakeLocalItem(string name, string generalId, GameObject effect)
    {
        var item = ScriptableObject.CreateInstance<FireworksStoreItem>();
        item.name = name;
        item.DefaultName = name;
        item.GeneralID = generalId;
        item.FireworksEffect = effect;
        item.DefaultIsUnlocked = true;
        return item;
    }

    // ----- prefabs -----

    private static GameObject MakeExplosionPrefab(string name, int anchorCount, float radius)
    {
        // All explosion prefabs share a Speed of 8.
        var root = new GameObject(name);
        root.AddComponent<ExplosionScript>().Speed = 8f;
        Child("ExplosionLight", root.transform).AddComponent<Light>();
        for (var i = 0; i < anchorCount; i++)
        {
            // Anchors are evenly spaced on a circle: with 8 anchors of radius 2, anchor 1 sits at
            // 45° (1.41, 1.41) and anchor 2 at 90° (0, 2).
            var angle = i * 2f * Mathf.PI / anchorCount;
            var anchor = Child("Anchor" + i, root.transform);
            // Each anchor, and nothing else in the prefab, carries this tag.
            anchor.tag = "ExplosionTag";
            anchor.transform.localPosition = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
        }
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakeRocketPrefab(GameObject explosion)
    {
        var root = new GameObject("Rocket");
        var rocket = root.AddComponent<RocketController>();
        // One colour for each special, crazy and splitter rocket variant.
        rocket.SpecialColor = new Color(0.3f, 0.6f, 1f, 1f);
        rocket.SpecialSplitterColor = new Color(0.6f, 0.3f, 1f, 1f);
        rocket.CrazyColor = new Color(1f, 0.3f, 0.3f, 1f);
        rocket.CrazySplitterColor = new Color(1f, 0.3f, 0.8f, 1f);
        rocket.SplitterColor = new Color(1f, 0.8f, 0.2f, 1f);
        rocket.ExplosionEffect = explosion;
        // Three explosion clips for the rocket.
        rocket.ExplosionClips = new[] { Sound("Explosion1"), Sound("Explosion2"), Sound("Explosion3") };
        // Trail, light and tip are plain children with one component each.
        Child("Trail", root.transform).AddComponent<ParticleSystem>();
        Child("RocketLight", root.transform).AddComponent<Light>();
        Child("Tip", root.transform).AddComponent<SpriteRenderer>();

        // Split parts fly outwards: the center set spreads both ways, the "left" set (rocket near
        // the right edge) goes left, the "right" set goes right.
        rocket.SplitExplosionsCenter = new[]
        {
            MakeSplitExplosionPrefab("SplitExplosionCenter", new Vector3(-2.5f, 0.5f), new Vector3(0f, 2.5f), new Vector3(2.5f, 0.5f)),
        };
        // Each side gets one prefab with three parts.
        rocket.SplitExplosionsLeft = new[]
        {
            MakeSplitExplosionPrefab("SplitExplosionLeft", new Vector3(-2.5f, 0.5f), new Vector3(-1.5f, 2.2f), new Vector3(0f, 2.5f)),
        };
        rocket.SplitExplosionsRight = new[]
        {
            MakeSplitExplosionPrefab("SplitExplosionRight", new Vector3(2.5f, 0.5f), new Vector3(1.5f, 2.2f), new Vector3(0f, 2.5f)),
        };
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakeSplitExplosionPrefab(string name, params Vector3[] targets)
    {
        var root = new GameObject(name);
        root.AddComponent<SplitExplosionController>();
        for (var i = 0; i < targets.Length; i++)
        {
            // Children are numbered from 1: SplitPath1, SplitPath2, and so on.
            var path = Child("SplitPath" + (i + 1), root.transform);
            var tween = path.AddComponent<DOTweenPath>();
            // Two waypoints: 60 % of the target, then the target, so (-2.5, 0.5) becomes (-1.5,
            // 0.3) then (-2.5, 0.5).
            tween.wps = new List<Vector3> { targets[i] * 0.6f, targets[i] };
            tween.duration = 3f;
            // Each part flies for 3 s, slowing toward the end.
            tween.easeType = Ease.OutQuad;
            var part = Child("SplitPart", path.transform);
            // Commands.Show reports each active object holding this controller as a split part.
            part.AddComponent<SplitExplosionPartController>().ExplosionClips = new[] { Sound("SplitPartExplosion") };
            part.AddComponent<SpriteRenderer>();
        }
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakePathPrefab(string name, float duration, params Vector3[] waypoints)
    {
        var root = new GameObject(name);
        // InSine starts the rocket slowly and speeds it up along the waypoints.
        var path = root.AddComponent<DOTweenPath>();
        path.wps = new List<Vector3>(waypoints);
        path.duration = duration;
        path.easeType = Ease.InSine;
        // Same duration as the path, so the controller's default matches the tween it drives.
        root.AddComponent<TweenController>().DefaultDuration = duration;
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakeFloatingTextPrefab()
    {
        // FloatingTextController on the root; the text, its animation and FloatingText (which
        // destroys its parent when the animation ends) on the first child, which also holds the
        // orbs the multiplier tutorial looks up.
        var root = new GameObject("FloatingText");
        // Floating text appears half a unit above where it is placed.
        root.AddComponent<FloatingTextController>().OffsetY = 0.5f;
        var text = Child("Text", root.transform);
        text.AddComponent<TextMesh>();
        text.AddComponent<MeshRenderer>();
        text.AddComponent<FloatingText>();
        // One unnamed 1.5 s state whose "Destroy" event ends the text.
        text.AddComponent<Animator>().AddState(null, 1.5f, "Destroy");
        // Both orbs start hidden.
        Child("BlueOrb", text.transform).SetActive(false);
        Child("RedOrb", text.transform).SetActive(false);
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakeBalloonPrefab(GameObject floatingText)
    {
        var root = new GameObject("Balloon");
        var balloon = root.AddComponent<BonusCrateController>();
        // Commands.Show reads these three children's activeSelf to name the balloon's look.
        balloon.GoodBonus = Child("GoodBonus", root.transform);
        balloon.BadBonus = Child("BadBonus", root.transform);
        balloon.InstantBonus = Child("InstantBonus", root.transform);
        balloon.FloatingText = floatingText;
        balloon.BalloonInflateSound = Sound("BalloonInflate");
        // Balloon movement settings: hit precision, how far it drifts sideways and its push
        // strength.
        balloon.HitPrecision = 1f;
        balloon.MaxMovementX = 3f;
        balloon.ForceStrength = 0.15f;
        var body = root.AddComponent<Rigidbody>();
        // A light body with drag 1.
        body.mass = 0.075f;
        body.drag = 1f;
        // A 0.5 s "FadeOut" state whose "Destroy" event ends the balloon.
        root.AddComponent<Animator>().AddState("FadeOut", 0.5f, "Destroy");
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakeCoinPrefab()
    {
        var root = new GameObject("Coin");
        var coin = root.AddComponent<CoinController>();
        coin.CoinSound = Sound("Coin");
        coin.HitPrecision = 1f;
        // A coin lasts 5 s; its fade state runs 0.8 s and raises "Destroy".
        coin.Duration = 5f;
        root.AddComponent<Animator>().AddState("FadeOut", 0.8f, "Destroy");
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakeBeamPrefab()
    {
        var root = new GameObject("LaserBeam");
        root.AddComponent<BeamData>();
        root.AddComponent<AutoDestroy>().DestroyTime = 0.3f;
        // The beam's line is its single child.
        Child("BeamLine", root.transform).AddComponent<BeamLine>();
        EngineHost.MakePrefab(root);
        return root;
    }

    private static LaserController MakeLaser(string name, Vector3 position, GameObject beam, GameObject hit)
    {
        var laserObject = new GameObject(name);
        laserObject.transform.position = position;
        // The laser carries its own BeamData, as do the beam and hit prefabs.
        laserObject.AddComponent<BeamData>();
        var laser = laserObject.AddComponent<LaserController>();
        laser.BeamPrefab = beam;
        laser.HitEffectPrefab = hit;
        laser.LaserSound = Sound("Laser");
        // Inactive when returned; each laser is placed at its position before this.
        laserObject.SetActive(false);
        return laser;
    }

    private static GameObject MakeGiftBallPrefab()
    {
        var root = new GameObject("GiftBall");
        var animator = root.AddComponent<Animator>();
        animator.AddState("OnEnter", 1f);
        // The "OnClick" state raises "RaiseGiftBallOpened" at the end of its 1 s.
        animator.AddState("OnClick", 1f, "RaiseGiftBallOpened");
        root.AddComponent<GiftBallController>();
        // A 1.5-unit collider.
        root.AddComponent<CircleCollider2D>().radius = 1.5f;
        var mesh = Child("GiftBallMesh", root.transform).AddComponent<MeshRenderer>();
        // Two materials on one mesh, body then ribbon.
        mesh.sharedMaterials = new[] { NamedMaterial("GiftBallBody"), NamedMaterial("GiftBallRibbon") };
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakeStoreItemButtonPrefab()
    {
        // Made with a RectTransform so the cast on the next line holds.
        var root = new GameObject("StoreItemButton", typeof(RectTransform));
        ((RectTransform)root.transform).sizeDelta = new Vector2(160, 160);
        root.AddComponent<Image>();
        root.AddComponent<Button>();
        var animator = root.AddComponent<Animator>();
        animator.AddState("IsSelected", 0.2f);
        animator.AddState("IsUnselected", 0.2f);
        root.AddComponent<StoreButtonController>();
        // 100 pixels down places the label below the 160-tall button, whose bottom edge is at -80.
        MakeText("Label", root.transform, new Vector2(0, -100), "");
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakeBoosterBadgePrefab()
    {
        // A null parent leaves the badge a root object, as a prefab must be.
        var root = UIObject("BoosterBadge", null, Vector2.zero, new Vector2(40, 40));
        root.AddComponent<Image>();
        root.AddComponent<BoosterUI>();
        UIObject("BoosterIcon", root.transform, Vector2.zero, new Vector2(32, 32)).AddComponent<Image>();
        EngineHost.MakePrefab(root);
        return root;
    }

    private static GameObject MakePlanePrefab()
    {
        var root = new GameObject("ExplosionAreaPlane");
        root.AddComponent<MeshRenderer>();
        EngineHost.MakePrefab(root);
        return root;
    }

    private static void MakeSoundManager()
    {
        var root = new GameObject("SoundManager");
        var sound = root.AddComponent<SoundManager>();
        // Five effect sources start without a clip; the other five get a named one.
        sound.SfxSource = Source("SfxSource", root, null);
        sound.SfxSourceLaser = Source("SfxSourceLaser", root, null);
        sound.SfxSourceCoin = Source("SfxSourceCoin", root, null);
        sound.SfxSourceBalloonInflate = Source("SfxSourceBalloonInflate", root, null);
        sound.SfxSourceBalloonDeflate = Source("SfxSourceBalloonDeflate", root, null);
        sound.SfxSourceSplitter = Source("SfxSourceSplitter", root, "Splitter");
        sound.SfxSourceBonus = Source("SfxSourceBonus", root, "Bonus");
        sound.SfxSourceBonusOpen = Source("SfxSourceBonusOpen", root, "BonusOpen");
        sound.SfxSourceHighscore = Source("SfxSourceHighscore", root, "Highscore");
        // Commands.Show reports whether this source is playing.
        sound.MusicSource = Source("MusicSource", root, "Music");
    }

    private static GameObject MakeGiftBox(string name, Transform parent, Vector2 position, UIHandler uiHandler)
    {
        // A 400 x 120 box: the text sits 40 pixels above centre and the button 20 below.
        var box = UIObject(name, parent, position, new Vector2(400, 120));
        var giftBox = box.AddComponent<BonusGiftBox>();
        giftBox.GiftButtonBoxText = MakeText(name + "Text", box.transform, new Vector2(0, 40), "Free Gift");
        // The box keeps the button's GameObject; its click opens the bonus panel.
        giftBox.GiftButton = MakeButton(name + "Button", box.transform, new Vector2(0, -20), () => uiHandler.ShowBonus()).gameObject;
        return box;
    }

    // ----- small helpers -----

    private static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        // With worldPositionStays false, the child keeps its local transform, so positions set
        // afterwards are relative to the parent.
        child.transform.SetParent(parent, false);
        return child;
    }

    private static GameObject UIObject(string name, Transform parent, Vector2 position, Vector2 size)
    {
        // Always made with a RectTransform, so callers may cast the transform.
        var go = new GameObject(name, typeof(RectTransform));
        var rect = (RectTransform)go.transform;
        if (parent != null)
        {
            // Without a parent the object stays at the scene root, as the canvas and the badge
            // prefab do.
            rect.SetParent(parent, false);
        }
        // anchoredPosition is relative to the parent's anchors, e.g. (0, 580) is 580 pixels above
        // the canvas centre.
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
        return go;
    }

    private static Button MakeButton(string name, Transform parent, Vector2 position, UnityAction onClick)
    {
        // Every button gets the same 200 x 100 size.
        var button = UIObject(name, parent, position, new Vector2(200, 100)).AddComponent<Button>();
        // Click's onClick.Invoke calls exactly these listeners.
        button.onClick.AddListener(onClick);
        return button;
    }

    private static Text MakeText(string name, Transform parent, Vector2 position, string value)
    {
        // Every text gets a 400 x 60 rect.
        var text = UIObject(name, parent, position, new Vector2(400, 60)).AddComponent<Text>();
        text.text = value;
        return text;
    }

    private static AudioSource Source(string name, GameObject parent, string clip)
    {
        var source = Child(name, parent.transform).AddComponent<AudioSource>();
        if (clip != null)
        {
            // Only sources given a clip name get a clip.
            source.clip = Sound(clip);
        }
        return source;
    }

    private static Sprite Art(string name)
    {
        // Only the name is set; Commands.Show prints it for music icons.
        return new Sprite { name = name };
    }

    private static AudioClip Sound(string name)
    {
        return new AudioClip { name = name };
    }

    private static Material NamedMaterial(string name)
    {
        // Uses the built-in "Standard" shader; only the name tells the materials apart.
        return new Material(Shader.Find("Standard")) { name = name };
    }
}

/*
 * Runs one level of play. It spawns rockets on tweened paths, keeps the related bonuses, coins,
 * boosters and split explosions, and resets them all at game over. SpawnRocketsRoutine is the
 * normal loop: it spawns one rocket at a time, up to a cap, and steps a set of CountDowns that
 * decide each rocket's kind and path family. Score changes can pause that loop for a rocket
 * pattern (barrage, fan or double fan). Each pattern routine waits for the field to clear and then
 * restarts the loop by name. Event handlers keep the tracking lists in step with rockets, balloons
 * and boosters as they are destroyed or end.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameLevel : MonoBehaviour
{
    /// <summary>
    /// Seconds between successive rockets inside a barrage or fan.
    /// </summary>
    private const float RocketPatternRocketDelay = 0.5f;

    #region Fields from Unity

    /// <summary>
    /// How many recent path indices per path family are excluded from the next pick. Each family's
    /// list needs more paths than this, otherwise every index can be excluded.
    /// </summary>
    public int MinRocketPathKindCycle = 3;
    /// <summary>
    /// Smallest horizontal gap kept from the previous spawn x where the chosen spawn line's range
    /// allows it.
    /// </summary>
    public float MinPreviousRocketOffset = 1f;
    public int RocketPoolSize = 5;
    public GameObject RocketBarragePathLeft;
    public GameObject RocketBarragePathRight;
    public GameObject BonusBalloonPrefab;
    public GameObject RocketPrefab;
    public GameObject CoinPrefab;
    public List<GameObject> StandardRocketPaths;
    public List<GameObject> SpecialRocketPaths;
    public List<GameObject> CrazyRocketPaths;
    public List<LaserController> Lasers;

    #endregion

    #region Fields

    /// <summary>
    /// These countdowns are stepped once per ordinary rocket, or by score for the pattern
    /// countdown. When ready, they pick the kind and path family of the next rocket.
    /// </summary>
    private CountDown _rocketPatternCountDown;
    private CountDown _specialRocketCountDown;
    private CountDown _crazyRocketCountDown;
    private CountDown _splitterRocketCountDown;
    private CountDown _coinCountDown;
    private float _lastRocketSpawnPositionX;
    private string _lastUsedFireworksTypeID;

    /// <summary>
    /// Split explosions left by rockets. They are kept so ExplodeAllRockets can set them off, and
    /// dropped when their splitter reports destruction.
    /// </summary>
    private List<SplitExplosionController> _activeSplitExplosions = new List<SplitExplosionController>();
    /// <summary>
    /// Instantiated path objects, each carrying one pooled rocket as a child. Their count caps
    /// normal spawning, and patterns wait for the list to empty.
    /// </summary>
    private List<GameObject> _activeRocketPaths = new List<GameObject>();
    /// <summary>
    /// Recently used path indices per family, at most MinRocketPathKindCycle each. GetRocketPath
    /// keeps these bounded.
    /// </summary>
    private Queue<int> _lastUsedRocketPaths = new Queue<int>();
    private Queue<int> _lastUsedSpecialRocketPaths = new Queue<int>();
    private Queue<int> _lastUsedCrazyRocketPaths = new Queue<int>();

    private List<Booster> _activeBoosters = new List<Booster>();
    private List<GameObject> _floatingBonusBalloons = new List<GameObject>();
    private List<GameObject> _activeCoins = new List<GameObject>();
    /// <summary>
    /// The last one or two patterns chosen while more than one pattern is enabled. It is used to
    /// stop one pattern from running three times in a row.
    /// </summary>
    private List<string> _lastRocketPatterns = new List<string>();

    #endregion

    #region Properties

    /// <summary>
    /// Set in Awake. If several instances awaken, the last one to do so is the instance.
    /// </summary>
    public static GameLevel Instance { get; private set; }

    public FireworksStoreItem ActiveFireworksType { get; private set; }

    /// <summary>
    /// Destroyed Unity objects compare equal to null, so this filter and the ones below skip
    /// entries whose objects are gone but not yet removed from the lists.
    /// </summary>
    private IEnumerable<Booster> ActiveBoosters { get { return _activeBoosters.Where(cur => cur != null); } }

    public IEnumerable<BonusCrateController> FloatingBonusBalloons
    {
        get
        {
            return _floatingBonusBalloons
                .Where(cur => cur != null)
                .Select(cur => cur.GetComponent<BonusCrateController>());
        }
    }

    /// <summary>
    /// Each path's rocket is found as a child of the path object.
    /// </summary>
    public IEnumerable<RocketController> ActiveRockets
    {
        get
        {
            return _activeRocketPaths
                .Where(cur => cur != null)
                .Select(cur => cur.GetComponentInChildren<RocketController>());
        }
    }

    #endregion

    #region Event Handling

    private void Awake()
    {
        Instance = this;
        AttachToEvents();
        // The pattern countdown gets one value while the others get a min, a max and a flag. Crazy
        // rockets start paused when the difficulty disables them.
        _rocketPatternCountDown = new CountDown(Difficulty.Current.RocketPatternOffsetScore);
        _specialRocketCountDown = new CountDown(Difficulty.Current.SpecialRocketRangeMin, Difficulty.Current.SpecialRocketRangeMax, true);
        _splitterRocketCountDown = new CountDown(Difficulty.Current.SplitterRocketRangeMin, Difficulty.Current.SplitterRocketRangeMax, true);
        _coinCountDown = new CountDown(Difficulty.Current.CoinDropsRangeMin, Difficulty.Current.CoinDropsRangeMax, true);
        _crazyRocketCountDown = new CountDown(Difficulty.Current.CrazyRocketRangeMin, Difficulty.Current.CrazyRocketRangeMax, true);
        _crazyRocketCountDown.IsPaused = !Difficulty.Current.IsCrazyRocketsEnabled;
    }

    private void AttachToEvents()
    {
        EventManager.GameStateChanged.AttachHandler(EventManager_GameStateChanged, HandlerPriority.Normal);
        EventManager.RocketDestroyed.AttachHandler(RocketDestroyed_Event, HandlerPriority.Normal);
        EventManager.DifficultyChanged.AttachHandler(DifficultyChanged_Event, HandlerPriority.Normal);
        EventManager.ScoreChanged.AttachHandler(ScoreChanged_Event, HandlerPriority.Normal);
        EventManager.SplitterDestroyed.AttachHandler(SplitterDestroyed_Event, HandlerPriority.Normal);
        EventManager.BonusBalloonDestroyed.AttachHandler(BonusBalloonDestroyed_Event, HandlerPriority.Normal);
        EventManager.BoosterDeactivated.AttachHandler(BoosterDeactivated_Event, HandlerPriority.Normal);
        EventManager.StoreItemsInitialized.AttachHandler(StoreItemsInitialized_Event, HandlerPriority.Normal);
        EventManager.TutorialFinished.AttachHandler(TutorialFinished_Event, HandlerPriority.Normal);
    }

    /// <summary>
    /// Spawning is held back during the first-rocket tutorial and starts only once that tutorial
    /// reports it has finished.
    /// </summary>
    private void TutorialFinished_Event(object sender, TutorialFinishedEventArgs e)
    {
        if (e.TutorialType == typeof(FirstRocketTutorial))
        {
            StartCoroutine("SpawnRocketsRoutine");
        }
    }

    private void DetachFromEvents()
    {
        EventManager.GameStateChanged.DetachHandler(EventManager_GameStateChanged);
        EventManager.RocketDestroyed.DetachHandler(RocketDestroyed_Event);
        EventManager.DifficultyChanged.DetachHandler(DifficultyChanged_Event);
        EventManager.ScoreChanged.DetachHandler(ScoreChanged_Event);
        EventManager.SplitterDestroyed.DetachHandler(SplitterDestroyed_Event);
        EventManager.BonusBalloonDestroyed.DetachHandler(BonusBalloonDestroyed_Event);
        EventManager.BoosterDeactivated.DetachHandler(BoosterDeactivated_Event);
        EventManager.StoreItemsInitialized.DetachHandler(StoreItemsInitialized_Event);
        EventManager.TutorialFinished.DetachHandler(TutorialFinished_Event);
    }

    /// <summary>
    /// Handlers are detached so the static event manager does not call into a destroyed level.
    /// </summary>
    void OnDestroy()
    {
        DetachFromEvents();
    }

    void Start()
    {
        // Setting the default saves over the saved choice, so the choice is read first for the
        // store's initialised event.
        _lastUsedFireworksTypeID = PlayerPrefs.GetString(Constants.PlayerPrefActiveFireworksType);
        SetActiveFireworksType(FireworksStoreController.Instance.DefaultStoreItem);
    }

    /// <summary>
    /// Restores the saved fireworks only if the store lists an item with that ID and the item is
    /// available. Otherwise the default set in Start stays active.
    /// </summary>
    private void StoreItemsInitialized_Event(object sender, StoreItemsInitializedEventArgs e)
    {
        if (string.IsNullOrEmpty(_lastUsedFireworksTypeID)) return;

        var lastUsedFireworksType = e.Items.FirstOrDefault(cur => cur.GeneralID == _lastUsedFireworksTypeID);
        if (lastUsedFireworksType != null && lastUsedFireworksType.IsAvailable)
        {
            SetActiveFireworksType(lastUsedFireworksType);
        }
    }

    /// <summary>
    /// The effect is written to the prefab and to every rocket already in the pool, so new and
    /// recycled rockets both use it. The choice is then saved and announced.
    /// </summary>
    public void SetActiveFireworksType(FireworksStoreItem storeItem)
    {
        if (storeItem == null) return;
        ActiveFireworksType = storeItem;
        RocketPrefab.GetComponent<RocketController>().ExplosionEffect = storeItem.FireworksEffect;
        var rocketPool = ObjectPoolManager.GetPool("Rocket");
        foreach (var cur in rocketPool.Pool)
        {
            cur.GetComponent<RocketController>().ExplosionEffect = storeItem.FireworksEffect;
        }
        PlayerPrefs.SetString(Constants.PlayerPrefActiveFireworksType, storeItem.GeneralID);
        PlayerPrefs.Save();
        EventManager.SelectedFireworksTypeChanged.Raise(this, new StoreItemEventArgs
        {
            StoreItem = storeItem
        });
    }

    /// <summary>
    /// A balloon appears at the splitter's position only when the player destroyed it. The
    /// explosion stops being tracked either way.
    /// </summary>
    private void SplitterDestroyed_Event(object sender, SplitterDestroyedEventArgs e)
    {
        if (e.WasDestroyedByPlayer)
        {
            _floatingBonusBalloons.Add(Instantiate(BonusBalloonPrefab, e.Position, Quaternion.identity));
        }

        _activeSplitExplosions.Remove(e.SplitExplosion);
    }

    /// <summary>
    /// Pattern scoring runs only when at least one pattern is enabled. The score change is passed
    /// in negated.
    /// </summary>
    private void ScoreChanged_Event(object sender, ScoreChangedEventArgs e)
    {
        if (Difficulty.Current.IsRocketBarrageEnabled ||
            Difficulty.Current.IsRocketFanEnabled ||
            Difficulty.Current.IsDoubleRocketFanEnabled)
        {
            _rocketPatternCountDown.UpdateCount(-e.Change);
            if (_rocketPatternCountDown.IsReady)
            {
                // The normal loop is stopped first so it spawns nothing during the pattern.
                // GetRocketPattern returns a method name, and StartCoroutine starts it by that
                // name.
                StopCoroutine("SpawnRocketsRoutine");
                StartCoroutine(GetRocketPattern());
            }
        }
    }

    /// <summary>
    /// Lists the enabled patterns and picks one at random. With two or more enabled, a pattern
    /// chosen twice in a row is removed from this pick and the history is cleared. Example: history
    /// [Fan, Fan] with Barrage and Fan enabled gives Barrage, and the history becomes [Barrage].
    /// With exactly one pattern, the history is not touched.
    /// </summary>
    private string GetRocketPattern()
    {
        var curRocketPatterns = new List<string>();

        if (Difficulty.Current.IsRocketBarrageEnabled)
        {
            curRocketPatterns.Add("SpawnRocketBarrageRoutine");
        }

        if (Difficulty.Current.IsRocketFanEnabled)
        {
            curRocketPatterns.Add("SpawnRocketFanRoutine");
        }

        if (Difficulty.Current.IsDoubleRocketFanEnabled)
        {
            curRocketPatterns.Add("SpawnDoubleRocketFanRoutine");
        }

        var isAlternating = curRocketPatterns.Count > 1;
        if (isAlternating)
        {
            if (_lastRocketPatterns.Count == 2 && _lastRocketPatterns[0] == _lastRocketPatterns[1])
            {
                curRocketPatterns.Remove(_lastRocketPatterns[0]);
                _lastRocketPatterns.Clear();
            }

            // Keeps the history at two entries once the new pick is added.
            if (_lastRocketPatterns.Count == 2)
            {
                _lastRocketPatterns.RemoveAt(0);
            }
        }

        var rocketPattern = curRocketPatterns[UnityEngine.Random.Range(0, curRocketPatterns.Count)];

        if (isAlternating)
        {
            _lastRocketPatterns.Add(rocketPattern);
        }

        return rocketPattern;
    }

    private IEnumerator SpawnDoubleRocketFanRoutine()
    {
        // The fan starts only after every rocket on screen is gone.
        yield return new WaitWhile(() => _activeRocketPaths.Any());

        yield return RunRocketFan(true);

        // Restarting the normal loop by name hands control back after the pattern ends. The double
        // fan and the barrage do the same.
        StopCoroutine("SpawnDoubleRocketFanRoutine");
        StartCoroutine("SpawnRocketsRoutine");
    }

    private IEnumerator SpawnRocketFanRoutine()
    {
        yield return new WaitWhile(() => _activeRocketPaths.Any());

        yield return RunRocketFan(false);

        StopCoroutine("SpawnRocketFanRoutine");
        StartCoroutine("SpawnRocketsRoutine");
    }


    /// <summary>
    /// Spreads RocketFanSize rockets evenly across the spawn width. Example: spawn x from -3 to 3
    /// with size 6 gives an offset of 1 and rockets at -3, -2 … 2. The two-way fan then runs a
    /// second sweep from 3 leftwards.
    /// </summary>
    private IEnumerator RunRocketFan(bool twoWay)
    {
        var spawnLength = ScreenHelper.Instance.MaxSpawnPositionX - ScreenHelper.Instance.MinSpawnPositionX;
        var rocketOffset = spawnLength / Difficulty.Current.RocketFanSize;

        yield return SpawnSingleRocketFan(ScreenHelper.Instance.MinSpawnPositionX, rocketOffset, RocketBarragePathRight);

        if (twoWay)
        {
            yield return SpawnSingleRocketFan(ScreenHelper.Instance.MaxSpawnPositionX, -rocketOffset, RocketBarragePathLeft);
        }
    }

    /// <summary>
    /// Spawns each rocket at the top spawn height and the largest spawn-line depth. Settings are
    /// changed on the path prefab before each Instantiate, so every copy takes that moment's
    /// duration and ease.
    /// </summary>
    private IEnumerator SpawnSingleRocketFan(float startX, float rocketOffset, GameObject rocketBarragePath)
    {
        GameObject rocketPath = null;
        var rocketPool = ObjectPoolManager.GetPool("Rocket");
        var doTween = rocketBarragePath.GetComponent<DOTweenPath>();

        // The duration is scaled by multiplication, so it is reset to the default first. Without
        // this, each pattern would compound the previous scaling.
        ResetDuration(doTween);

        // A higher speed shortens the tween. Example: a 4 s default at speed 2 becomes 2 s.
        doTween.duration *= (1f / Difficulty.Current.RocketFanSpeed);
        var startY = GameManager.Instance.SpawnLines[0].Start.y;
        var startZ = GameManager.Instance.SpawnLines.Select(cur => cur.Start.z).Max();

        for (var i = 0; i < Difficulty.Current.RocketFanSize; ++i)
        {
            doTween.easeType = RandomHelper.GetRandom(Ease.OutCirc, Ease.OutCubic, Ease.OutQuad);
            rocketPath = Instantiate(rocketBarragePath, new Vector3(startX, startY, startZ), Quaternion.identity);
            var rocket = rocketPool.GetPooledObject();
            rocket.transform.SetParent(rocketPath.transform, false);
            rocket.GetComponent<RocketController>().InitRotation();
            rocket.SetActive(true);
            _activeRocketPaths.Add(rocketPath);
            startX += rocketOffset;
            yield return new WaitForSeconds(RocketPatternRocketDelay);
        }
    }

    /// <summary>
    /// Takes the unscaled duration from the TweenController on the same object.
    /// </summary>
    private void ResetDuration(DOTweenPath path)
    {
        path.duration = path.GetComponent<TweenController>().DefaultDuration;
    }

    /// <summary>
    /// Alternates left and right barrage paths near the screen centre, one rocket per delay. Each
    /// rocket picks a fresh ease, shared by both prefabs.
    /// </summary>
    private IEnumerator SpawnRocketBarrageRoutine()
    {
        yield return new WaitWhile(() => _activeRocketPaths.Any());
        var rocketPool = ObjectPoolManager.GetPool("Rocket");
        var doTweenLeft = RocketBarragePathLeft.GetComponent<DOTweenPath>();
        var doTweenRight = RocketBarragePathRight.GetComponent<DOTweenPath>();

        ResetDuration(doTweenLeft);
        ResetDuration(doTweenRight);

        doTweenLeft.duration *= (1f / Difficulty.Current.RocketBarrageSpeed);
        doTweenRight.duration *= (1f / Difficulty.Current.RocketBarrageSpeed);
        GameObject rocketPath = null;
        var startY = GameManager.Instance.SpawnLines[0].Start.y;
        var isLeftNext = true;

        for (var i = 0; i < Difficulty.Current.RocketBarrageSize; ++i)
        {
            var curEase = RandomHelper.GetRandom(Ease.OutQuad, Ease.OutCubic, Ease.OutQuart, Ease.OutQuint);
            doTweenLeft.easeType = curEase;
            doTweenRight.easeType = curEase;

            if (isLeftNext)
            {
                rocketPath = Instantiate(RocketBarragePathLeft, new Vector3(-0.5f, startY), Quaternion.identity);
            }
            else
            {
                rocketPath = Instantiate(RocketBarragePathRight, new Vector3(0.5f, startY), Quaternion.identity);
            }

            var rocket = rocketPool.GetPooledObject();
            rocket.transform.SetParent(rocketPath.transform, false);

            rocket.GetComponent<RocketController>().InitRotation();
            rocket.SetActive(true);

            _activeRocketPaths.Add(rocketPath);

            isLeftNext = !isLeftNext;

            yield return new WaitForSeconds(RocketPatternRocketDelay);
        }

        StopCoroutine("SpawnRocketBarrageRoutine");
        StartCoroutine("SpawnRocketsRoutine");
    }

    /// <summary>
    /// Applies the new difficulty's ranges to every countdown. The pattern countdown gets the same
    /// value for min and max.
    /// </summary>
    private void DifficultyChanged_Event(object sender, ValueChangedEventArgs<Difficulty> e)
    {
        _specialRocketCountDown.Set(e.New.SpecialRocketRangeMin, e.New.SpecialRocketRangeMax);
        _splitterRocketCountDown.Set(e.New.SplitterRocketRangeMin, e.New.SplitterRocketRangeMax);
        _coinCountDown.Set(e.New.CoinDropsRangeMin, e.New.CoinDropsRangeMax);
        _rocketPatternCountDown.Set(e.New.RocketPatternOffsetScore, e.New.RocketPatternOffsetScore);
        _crazyRocketCountDown.Set(e.New.CrazyRocketRangeMin, e.New.CrazyRocketRangeMax);
        _crazyRocketCountDown.IsPaused = !Difficulty.Current.IsCrazyRocketsEnabled;
        // Rising balloons run only at Medium difficulty or above and are stopped below it.
        if (e.New.DifficultyKind >= DifficultyKind.Medium)
        {
            StartCoroutine("SpawnRisingBalloons");
        }
        else
        {
            StopCoroutine("SpawnRisingBalloons");
        }
    }

    /// <summary>
    /// Loops until stopped, waiting a random delay from the difficulty range before each balloon.
    /// </summary>
    private IEnumerator SpawnRisingBalloons()
    {
        while (true)
        {
            var waitTime = UnityEngine.Random.Range(Difficulty.Current.RisingBalloonDelayMin, Difficulty.Current.RisingBalloonDelayMax);
            yield return new WaitForSeconds(waitTime);
            SpawnRisingBalloon();
        }
    }

    /// <summary>
    /// Rising balloons come from the spawn area with fixed extents. They cannot grant good or
    /// instant boosters.
    /// </summary>
    private void SpawnRisingBalloon()
    {
        var spawnPosition = GetSpawnLocation(2f, 2f);
        var balloon = Instantiate(BonusBalloonPrefab, spawnPosition, Quaternion.identity);
        var controller = balloon.GetComponent<BonusCrateController>();
        controller.GoodBoosterDisabled = true;
        controller.InstantBoosterDisabled = true;
        _floatingBonusBalloons.Add(balloon);
    }

    private void RocketDestroyed_Event(object sender, RocketDestroyedEventArgs e)
    {
        // Tutorial rockets are handled outside this level and are not tracked here.
        if (e.IsTutorialRocket) return;

        // A coin appears only when the player destroyed a coin-drop rocket.
        if (e.DestroyedByPlayer && e.Rocket.IsCoinDrop)
        {
            _activeCoins.Add(Instantiate(CoinPrefab, e.Position, Quaternion.identity));
        }

        if (e.Rocket.ActiveSplitExplosion != null)
        {
            _activeSplitExplosions.Add(e.Rocket.ActiveSplitExplosion);
        }

        // The path is read from the rocket before the rocket goes back to the pool. The path is
        // then untracked and destroyed.
        var rocketPath = e.Rocket.ParentPath;
        ObjectPoolManager.ReturnToPool(e.Rocket.gameObject);

        if (rocketPath != null)
        {
            _activeRocketPaths.Remove(rocketPath);
            Destroy(rocketPath);
        }
    }

    /// <summary>
    /// Pausing leaves the coroutines running. Any state other than Playing or Paused stops all of
    /// them, and GameOver also clears the level.
    /// </summary>
    private void EventManager_GameStateChanged(object sender, ValueChangedEventArgs<GameState> e)
    {
        if (e.New == GameState.Playing)
        {
            // Without that tutorial active, spawning starts as soon as play begins; resuming from
            // pause finds it still running.
            if (e.Old != GameState.Paused && !TutorialManager.Instance.IsActive<FirstRocketTutorial>())
            {
                StartCoroutine("SpawnRocketsRoutine");
            }

            // A new run at the difficulty the last one ended on raises no DifficultyChanged, so the
            // rising balloons that the end of that run stopped are started again here.
            if (e.Old != GameState.Paused && Difficulty.Current.DifficultyKind >= DifficultyKind.Medium)
            {
                StopCoroutine("SpawnRisingBalloons");
                StartCoroutine("SpawnRisingBalloons");
            }
        }
        else if (e.New != GameState.Paused)
        {
            StopAllCoroutines();
        }

        if (e.New == GameState.GameOver)
        {
            ResetLevel();
        }
    }

    /// <summary>
    /// Every rocket is exploded through a copy of the list, since the list may change while the
    /// loop runs. All tracking lists, boosters, balloons and coins are then cleared.
    /// </summary>
    private void ResetLevel()
    {
        foreach (var cur in _activeRocketPaths.ToList())
        {
            var rocket = cur.GetComponentInChildren<RocketController>();
            rocket.Explode(false, true);
        }

        _activeRocketPaths.Clear();
        _lastUsedRocketPaths.Clear();
        _lastUsedSpecialRocketPaths.Clear();
        _lastUsedCrazyRocketPaths.Clear();

        foreach (var cur in ActiveBoosters.ToList())
        {
            cur.Deactivate();
        }

        foreach (var cur in _floatingBonusBalloons.ToList())
        {
            Destroy(cur);
        }

        foreach (var cur in _activeCoins.ToList())
        {
            Destroy(cur);
        }

        _activeBoosters.Clear();
        _floatingBonusBalloons.Clear();
        _activeCoins.Clear();
    }

    /// <summary>
    /// Sets off the stored split explosions first and then every rocket, each with the opposite
    /// pair of flags to ResetLevel.
    /// </summary>
    public void ExplodeAllRockets()
    {
        foreach (var cur in _activeSplitExplosions.ToList())
        {
            if (cur == null)
            {
                // The first dead entry found clears every null entry at once. The loop runs over a
                // copy, so removing entries here is allowed.
                _activeSplitExplosions.RemoveAll(expl => expl == null);
            }
            else
            {
                cur.ExplodeAll();
            }
        }

        foreach (var cur in _activeRocketPaths.ToList())
        {
            var rocket = cur.GetComponentInChildren<RocketController>();
            rocket.Explode(true, false);
        }
    }

    /// <summary>
    /// The balloon is untracked whether or not the player popped it, but only a player pop grants
    /// its booster. Each booster type appears at most once in the list.
    /// </summary>
    private void BonusBalloonDestroyed_Event(object sender, BonusBalloonDestroyedEventArgs e)
    {
        _floatingBonusBalloons.Remove(((BonusCrateController)sender).gameObject);
        if (!e.ByPlayer) return;

        var boosterType = Booster.GetBoosterType(e.BoosterKind);
        var existingBooster = ActiveBoosters
            .FirstOrDefault(cur => cur.GetType() == boosterType);

        if (existingBooster != null)
        {
            // Catching a booster type that is already present restarts it instead of adding a
            // second copy.
            existingBooster.Reset();
        }
        else
        {
            // Boosters are built through their parameterless constructor from the type that the
            // booster kind maps to.
            var booster = (Booster)Activator.CreateInstance(boosterType);
            _activeBoosters.Add(booster);
            EventManager.BoosterAdded.Raise(this, new BoosterAddedEventArgs
            {
                Booster = booster
            });
        }
    }

    private void BoosterDeactivated_Event(object sender, BoosterDeactivatedEventArgs e)
    {
        _activeBoosters.Remove(e.Booster);
    }

    /// <summary>
    /// Counts a booster only if it is of the matching type and also reports itself active.
    /// </summary>
    public bool IsBoosterEnabled(BoosterKind boosterKind)
    {
        var boosterType = Booster.GetBoosterType(boosterKind);
        return ActiveBoosters.Any(cur => cur.IsActive && cur.GetType() == boosterType);
    }

    /// <summary>
    /// Deactivates the first booster of the matching type, whether or not it is active. Removal
    /// from the list follows through BoosterDeactivated_Event.
    /// </summary>
    public void DisableBooster(BoosterKind boosterKind)
    {
        var boosterType = Booster.GetBoosterType(boosterKind);
        var existingBooster = ActiveBoosters.FirstOrDefault(cur => cur.GetType() == boosterType);
        if (existingBooster != null)
        {
            existingBooster.Deactivate();
        }
    }

    void Update()
    {
        // When the time scale is zero, booster timers stand still. Iterating a copy lets a booster
        // be removed while its timer updates.
        if (Time.timeScale == 0) return;
        foreach (var cur in ActiveBoosters.ToList())
        {
            cur.UpdateTime();
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Runs until stopped: a random wait, then a wait until the active-path count is below the cap,
    /// then one rocket.
    /// </summary>
    private IEnumerator SpawnRocketsRoutine()
    {
        while(true)
        {
            var minDelay = Difficulty.Current.MaxRocketDelayInSeconds;
            var maxDelay = Difficulty.Current.MinRocketDelayInSeconds;
            // The DoubleRocketCount booster swaps in a fixed 0.2–1 s delay and doubles the cap
            // below. Example: a cap of 4 becomes 8.
            if (IsBoosterEnabled(BoosterKind.DoubleRocketCount))
            {
                minDelay = 0.2f;
                maxDelay = 1f;
            }
            var waitTime = UnityEngine.Random.Range(minDelay, maxDelay);
            yield return new WaitForSeconds(waitTime);
            
            yield return new WaitWhile(() => 
            {
                var maxRockets = Difficulty.Current.MaxActiveRocketCount;
                if (IsBoosterEnabled(BoosterKind.DoubleRocketCount))
                {
                    maxRockets *= 2;
                }
                return _activeRocketPaths.Count >= maxRockets;
            });
            // InitRocket reads the countdowns before they step, so a ready countdown shapes this
            // rocket and only then advances.
            var rocket = InitRocket();
            _activeRocketPaths.Add(rocket.ParentPath);
            // Each ordinary rocket advances the countdowns once. The coin countdown is held while
            // both the splitter and coin countdowns are ready (taken before they step), because the
            // splitter takes precedence and the coin drop would otherwise be used up.
            var isCoinHeld = _splitterRocketCountDown.IsReady && _coinCountDown.IsReady;
            _splitterRocketCountDown.UpdateCount();
            _specialRocketCountDown.UpdateCount();
            _crazyRocketCountDown.UpdateCount();
            if (!isCoinHeld)
            {
                _coinCountDown.UpdateCount();
            }
        }
    }

    /// <summary>
    /// The rocket's kind follows a fixed priority. Crazy comes first, then special and then the
    /// plain kinds, and within each group splitter wins over coin drop. Example: special and coin
    /// ready but splitter not gives SpecialCoinDrop. Both InitRocket and GetRocketPath use the same
    /// crazy test, so the kind always matches the path family.
    /// </summary>
    private RocketController InitRocket()
    {
        var rocketPath = InitRocketPath();
        var rocket = ObjectPoolManager.GetPool("Rocket").GetPooledObject();
        rocket.transform.SetParent(rocketPath.transform, false);
        var rocketController = rocket.GetComponent<RocketController>();
        rocketController.InitRotation();
        // A rocket is crazy when its own countdown is ready, or when the CrazyRockets booster is
        // on and the special countdown is ready.
        var isCrazyRocket = _crazyRocketCountDown.IsReady || 
            (IsBoosterEnabled(BoosterKind.CrazyRockets) && _specialRocketCountDown.IsReady);
        if (isCrazyRocket && _splitterRocketCountDown.IsReady)
        {
            rocketController.RocketKind = RocketKind.CrazySplitter;
        }
        else if (isCrazyRocket && _coinCountDown.IsReady)
        {
            rocketController.RocketKind = RocketKind.CrazyCoinDrop;
        }
        else if (isCrazyRocket)
        {
            rocketController.RocketKind = RocketKind.Crazy;
        }
        else if (_specialRocketCountDown.IsReady && _splitterRocketCountDown.IsReady)
        {
            rocketController.RocketKind = RocketKind.SpecialSplitter;
        }
        else if (_specialRocketCountDown.IsReady && _coinCountDown.IsReady)
        {
            rocketController.RocketKind = RocketKind.SpecialCoinDrop;
        }
        else if (_specialRocketCountDown.IsReady)
        {
            rocketController.RocketKind = RocketKind.Special;
        }
        else if (_splitterRocketCountDown.IsReady)
        {
            rocketController.RocketKind = RocketKind.Splitter;
        }
        else if (_coinCountDown.IsReady)
        {
            rocketController.RocketKind = RocketKind.CoinDrop;
        }
        else
        {
            rocketController.RocketKind = RocketKind.None;
        }

        rocket.SetActive(true);
        return rocketController;
    }

    /// <summary>
    /// Random.Range on ints excludes the max, so a quick start happens with a chance of 1 in
    /// (probability + 1). Example: a value of 3 gives OutQuad one time in four. The prefab itself
    /// is changed.
    /// </summary>
    private void SetRandomRocketPathEaseType(GameObject rocketPathPrefab)
    {
        var doTween = rocketPathPrefab.GetComponent<DOTweenPath>();
        var isQuickStart = UnityEngine.Random.Range(0, Difficulty.Current.QuickStartProbability + 1) == 0;
        if (isQuickStart)
        {
            doTween.easeType = Ease.OutQuad;
        }
        else
        {
            doTween.easeType = Ease.InSine;
        }
    }

    /// <summary>
    /// Chooses a path prefab and then a spawn point. It records that x for the next spacing check
    /// and varies the duration by up to ± the offset. Example: a 5 s default with offset 1 lies
    /// between 4 and 6 s.
    /// </summary>
    private GameObject InitRocketPath()
    {
        var rocketPath = GetRocketPath();
        var spawnLocation = GetSpawnLocation(rocketPath);
        // GetSpawnLocation reads the previous x before this line overwrites it.
        _lastRocketSpawnPositionX = spawnLocation.x;
        var doTween = rocketPath.GetComponent<DOTweenPath>();
        ResetDuration(doTween);
        doTween.duration = UnityEngine.Random.Range(doTween.duration - Difficulty.Current.MaxRocketPathDurationOffset,
            doTween.duration + Difficulty.Current.MaxRocketPathDurationOffset);
        return Instantiate(rocketPath, spawnLocation, Quaternion.identity);
    }

    private GameObject GetRocketPath()
    {
        List<GameObject> paths = StandardRocketPaths;
        Queue<int> usedPaths = _lastUsedRocketPaths; 

        var isCrazyRocket = _crazyRocketCountDown.IsReady ||
            (IsBoosterEnabled(BoosterKind.CrazyRockets) && _specialRocketCountDown.IsReady);
        if (isCrazyRocket)
        {
            paths = CrazyRocketPaths;
            usedPaths = _lastUsedCrazyRocketPaths;
        }
        else if (_specialRocketCountDown.IsReady)
        {
            paths = SpecialRocketPaths;
            usedPaths = _lastUsedSpecialRocketPaths;
        }

        // Candidate indices are the family's indices minus those used recently. Example: 5 paths,
        // cycle 3 and used [0, 2, 4] leave 1 or 3. The oldest index drops out once the queue goes
        // past the cycle length.
        var possibleValues = paths.Select((cur, idx) => idx).Except(usedPaths).ToList();
        var nextValue = possibleValues[UnityEngine.Random.Range(0, possibleValues.Count())];
        usedPaths.Enqueue(nextValue);
        if (usedPaths.Count > MinRocketPathKindCycle)
        {
            usedPaths.Dequeue();
        }
        var result = paths.ElementAt(nextValue);

        SetRandomRocketPathEaseType(result);
        return result;
    }

    private Vector3 GetSpawnLocation(GameObject rocketPath)
    {
        var tween = rocketPath.GetComponent<TweenController>();
        // Init runs before the extents are read.
        tween.Init();
        return GetSpawnLocation(tween.ExtendsLeft, tween.ExtendsRight);
    }

    /// <summary>
    /// Picks a random spawn line, limits x to both the screen bounds (adjusted by the extents) and
    /// the line's x span, and picks y and z independently within the line's ranges.
    /// </summary>
    private Vector3 GetSpawnLocation(float extendsLeft, float extendsRight)
    {
        var spawnLine = GameManager.Instance.SpawnLines[UnityEngine.Random.Range(0, GameManager.Instance.SpawnLines.Count)];
        var maxX = ScreenHelper.Instance.MaxSpawnPositionX - extendsRight;
        var minX = ScreenHelper.Instance.MinSpawnPositionX - extendsLeft;

        var lineMinX = Mathf.Max(minX, spawnLine.Start.x < spawnLine.End.x ? spawnLine.Start.x : spawnLine.End.x);
        var lineMaxX = Mathf.Min(maxX, spawnLine.Start.x > spawnLine.End.x ? spawnLine.Start.x : spawnLine.End.x);
        var lineMinY = spawnLine.Start.y < spawnLine.End.y ? spawnLine.Start.y : spawnLine.End.y;
        var lineMaxY = spawnLine.Start.y > spawnLine.End.y ? spawnLine.Start.y : spawnLine.End.y;
        var lineMinZ = spawnLine.Start.z < spawnLine.End.z ? spawnLine.Start.z : spawnLine.End.z;
        var lineMaxZ = spawnLine.Start.z > spawnLine.End.z ? spawnLine.Start.z : spawnLine.End.z;

        var lineY = UnityEngine.Random.Range(lineMinY, lineMaxY);
        var lineZ = UnityEngine.Random.Range(lineMinZ, lineMaxZ);
        var lineX = UnityEngine.Random.Range(lineMinX, lineMaxX);
        // If the new x is within MinPreviousRocketOffset of the last spawn, it is pushed to that
        // distance on the same side. Clamping can leave it closer. Example: last 1.0, offset 1 and
        // random 1.4 give 2.0, clamped to 1.8 if the line ends there.
        var offset = Mathf.Abs(lineX - _lastRocketSpawnPositionX);
        if (offset < MinPreviousRocketOffset)
        {
            if (lineX > _lastRocketSpawnPositionX)
            {
                lineX = Mathf.Clamp(_lastRocketSpawnPositionX + MinPreviousRocketOffset, lineMinX, lineMaxX);
            }
            else
            {
                lineX = Mathf.Clamp(_lastRocketSpawnPositionX - MinPreviousRocketOffset, lineMinX, lineMaxX);
            }
        }
        return new Vector3(lineX, lineY, lineZ);
    }

    /// <summary>
    /// Turns on the game object of every listed laser. DisableLasers below turns them off the same
    /// way.
    /// </summary>
    internal void EnableLasers()
    {
        foreach (var cur in Lasers)
        {
            cur.gameObject.SetActive(true);
        }
    }

    internal void DisableLasers()
    {
        foreach (var cur in Lasers)
        {
            cur.gameObject.SetActive(false);
        }
    }
    #endregion
}

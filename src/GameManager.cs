/*
 * Runs the game-wide state: it tracks the current game state and difficulty, fades Time.timeScale
 * for time-stop effects and builds the explosion-area background planes. Game state changes go
 * through SetGameState, which raises BeforeGameStateChanged and then GameStateChanged; its own
 * GameStateChanged handler sets timeScale for Paused and Playing. Difficulty follows the score:
 * each ScoreChanged event picks the matching Difficulty entry and raises DifficultyChanged when
 * the entry changes. Awake attaches the handlers before raising a zero score, so an initial
 * difficulty is chosen at startup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }
    public bool IsTimeStopped { get; private set; }
    public bool IsBackgroundInitialized { get; private set; }
    /// <summary>
    /// The flag changes at once, while the scale fades over fadeDuration. The running fade is
    /// stopped by name first, so a newer call always replaces an older one.
    /// </summary>
    internal void ResumeTime(float fadeDuration, float targetTimeScale = 1)
    {
        IsTimeStopped = false;
        StopCoroutine("FadeTimeRoutine");
        // The string form of StartCoroutine accepts one argument and is what lets StopCoroutine
        // find the routine by name, so both values are packed into an array.
        StartCoroutine("FadeTimeRoutine", new float[] { fadeDuration, targetTimeScale });
    }

    internal void StopTime(float fadeDuration, float targetTimeScale = 0)
    {
        IsTimeStopped = true;
        StopCoroutine("FadeTimeRoutine");
        StartCoroutine("FadeTimeRoutine", new float[] { fadeDuration, targetTimeScale });
    }

    /// <summary>
    /// The rate is computed once from the scale at the start, so the fade is linear. Example: going
    /// from 1 to 0 over 0.5 s gives -2 per second, and a 0.016 s frame lowers the scale by 0.032.
    /// </summary>
    private IEnumerator FadeTimeRoutine(object data)
    {
        var input = (float[])data;
        var fadeDuration = input[0];
        var targetTimeScale = input[1];
        
        var isGoingDown = targetTimeScale < Time.timeScale;
        var scalePerSecond = (targetTimeScale - Time.timeScale) / fadeDuration;
        while (Time.timeScale != targetTimeScale)
        {
            // Unscaled time is used because scaled delta time shrinks, and reaches zero at
            // timeScale 0, as the scale falls. The value is kept between 0 and 100.
            var newScale = Mathf.Clamp(Time.timeScale + scalePerSecond * Time.unscaledDeltaTime, 0, 100);
            // Capping at the target stops the last step from overshooting, so the loop condition
            // can reach exact equality and end.
            if (isGoingDown)
            {
                newScale = Mathf.Max(targetTimeScale, newScale);
            }
            else
            {
                newScale = Mathf.Min(targetTimeScale, newScale);
            }
            Time.timeScale = newScale;
            yield return null;
        } 
    }
    
    public bool DisableGaveOver;
    public Color SpawnZoneColor = Color.green;
    public float SpawnZoneMarginLeft = 0.5f;
    public float SpawnZoneMarginRight = 1.4f;

    public GameState CurrentState { get; private set; }
    public Difficulty CurrentDifficulty { get; private set; }
    public DifficultyKind MinDifficultyKind;
    public List<Difficulty> Difficulties;

    public Color ExplosionAreaColor = Color.red;
    public float ExplosionAreaHeight1 = 1;
    public float ExplosionAreaHeight2 = 2;
    public float ExplosionAreaHeight3 = 16;
    public Texture ExplosionAreaLowDownTexture;
    public Texture ExplosionAreaHighTexture;
    public List<Line> SpawnLines;
    public Color SpawnLineColor = Color.yellow;
    public GameObject PlanePrefab;
    public List<GameObject> InstantiateOnStartGameObjects;

    private Difficulty MinDifficulty
    {
        // Takes the first entry in list order whose kind is at least MinDifficultyKind. LINQ First
        // throws if no entry qualifies.
        get { return Difficulties.First(cur => cur.DifficultyKind >= MinDifficultyKind); }
    }

    private void Awake()
    {
        Instance = this;
        Screen.orientation = ScreenOrientation.Portrait;
        AttachToEvents();
        InitAppStart();

        EventManager.ScoreChanged.Raise(this, new ScoreChangedEventArgs()
        {
            NewScore = 0
        });
    }

    private void AttachToEvents()
    {
        EventManager.GameStateChanged.AttachHandler(EventManager_GameStateChanged);
        EventManager.ScoreChanged.AttachHandler(ScoreChanged_Event);
    }

    private void DetachFromEvents()
    {
        EventManager.GameStateChanged.DetachHandler(EventManager_GameStateChanged);
        EventManager.ScoreChanged.DetachHandler(ScoreChanged_Event);
    }

    void OnDestroy()
    {
        DetachFromEvents();
    }

    private GameState _lastState;

    private void InitAppStart()
    {
        foreach (var prefab in InstantiateOnStartGameObjects)
        {
            // Spawns each prefab ten screen-right widths along x, outside the view, with an
            // AutoDestroy component added.
            var go = Instantiate(prefab, new Vector3(ScreenHelper.Instance.Right * 10, 0), Quaternion.identity);
            go.AddComponent<AutoDestroy>();
        }
    }

    private void Start()
    {
        // raise 'FirstGameStart' event and store that it was played once
        if (PlayerPrefs.GetInt(Constants.PlayerPrefIsNotFirstGameStart) != 1)
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so this runs only on the first
            // launch and the stored 1 suppresses it afterwards.
            EventManager.FirstGameStart.Raise(this, new EventArgs());
            PlayerPrefs.SetInt(Constants.PlayerPrefIsNotFirstGameStart, 1);
            PlayerPrefs.Save();
        }

        SetGameState(GameState.Initializing);
    }

    private void ScoreChanged_Event(object sender, ScoreChangedEventArgs e)
    {
        var oldDifficulty = CurrentDifficulty;

        // Chooses the entry with the highest StartScore not above the new score. Example: starts
        // 0, 50, 100 and score 70 give the 50 entry. If several share that StartScore, the first
        // in the list wins. A score below every start keeps the current difficulty and raises
        // nothing.
        var possibleDifficulties = Difficulties.Where(cur => cur.StartScore <= e.NewScore).ToList();
        if (!possibleDifficulties.Any())
        {
            return;
        }

        var scoreThreshold = possibleDifficulties.Max(cur => cur.StartScore);
        CurrentDifficulty = Difficulties.First(cur => cur.StartScore == scoreThreshold);

        // MinDifficulty acts as a floor: if its StartScore is 100, a score of 70 still plays at
        // that level.
        if (MinDifficulty.StartScore > CurrentDifficulty.StartScore)
        {
            CurrentDifficulty = MinDifficulty;
        }


        if (oldDifficulty != CurrentDifficulty)
        {
            EventManager.DifficultyChanged.Raise(this, new ValueChangedEventArgs<Difficulty>()
            {
                Old = oldDifficulty,
                New = CurrentDifficulty,
            });
        }
    }
    void EventManager_GameStateChanged(object sender, ValueChangedEventArgs<GameState> e)
    {
        // Only Paused and Playing touch timeScale; any other state leaves it unchanged.
        if (e.New == GameState.Paused)
        {
            Time.timeScale = 0;
        }
        else if (e.New == GameState.Playing)
        {
            Time.timeScale = 1;
        }
    }

    public void SetGameState(GameState state, bool ignoreCurrentState = false)
    {
        // Repeated requests for the same state are dropped unless ignoreCurrentState forces the
        // events to be raised again.
        if (CurrentState == state && !ignoreCurrentState)
            return;

        // Listeners of this event still see the old state in CurrentState.
        EventManager.BeforeGameStateChanged.Raise(this, new ValueChangedEventArgs<GameState>()
        {
            Old = CurrentState,
            New = state,
        });

        // _lastState changes only on a real transition. A forced repeat therefore reports the
        // earlier previous state as Old, for example Playing when Paused is raised again after
        // Playing to Paused.
        if (CurrentState != state)
        {
            _lastState = CurrentState;
            CurrentState = state;
        }


        EventManager.GameStateChanged.Raise(this, new ValueChangedEventArgs<GameState>()
        {
            Old = _lastState,
            New = state,
        });
    }

    public void SetLastGameState()
    {
        // Going back also makes the state being left the new _lastState, so two calls in a row
        // switch back and forth.
        SetGameState(_lastState);
    }

    public void InitExplosionAreaBackgrounds()
    {
        if (IsBackgroundInitialized)
        {
            return;
        }

        const float explosionPlaneDistance = 13f;
        // This is the full visible width of the orthographic camera, so each plane spans the
        // screen.
        var worldWidth = Camera.main.orthographicSize * Camera.main.aspect * 2;


        var backgroundTransform = GameObject.FindGameObjectsWithTag("Background").First().transform;
        var planeHigh = Instantiate(PlanePrefab);
        planeHigh.name = "ExplosionAreaHigh";
        planeHigh.transform.localScale = new Vector3(worldWidth, ExplosionAreaHeight3 - ExplosionAreaHeight2, 1);
        // With the y scale taken as the plane's height, the centre sits half a height below
        // Height3. With the defaults this gives height 14 and centre 9, spanning 2 to 16, and the
        // second plane spans 1 to 2. A z of 13 places both at the same depth.
        planeHigh.transform.position = new Vector3(0, (ExplosionAreaHeight3 - planeHigh.transform.localScale.y * 0.5f), explosionPlaneDistance);
        // The world position is set before parenting, and SetParent keeps the world placement by
        // default.
        planeHigh.transform.SetParent(backgroundTransform);

        var planeMedium = Instantiate(PlanePrefab);
        planeMedium.name = "ExplosionAreaLowDown";
        planeMedium.transform.localScale = new Vector3(worldWidth, ExplosionAreaHeight2 - ExplosionAreaHeight1, 1);
        planeMedium.transform.position = new Vector3(0, ExplosionAreaHeight2 - planeMedium.transform.localScale.y * 0.5f, explosionPlaneDistance);
        planeMedium.transform.SetParent(backgroundTransform);

        SetExplosionTexture(planeHigh, ExplosionAreaHighTexture);
        SetExplosionTexture(planeMedium, ExplosionAreaLowDownTexture);

        IsBackgroundInitialized = true;
    }

    private void SetExplosionTexture(GameObject explosionObject, Texture texture)
    {
        var renderer = explosionObject.GetComponentInChildren<Renderer>();
        // Each plane gets its own additive material so that its own texture can be set on it.
        renderer.material = new Material(Shader.Find("Mobile/Particles/Additive"));
        renderer.material.SetTexture("_MainTex", texture);
    }
}

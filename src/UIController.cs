/*
 * Drives the game UI from EventManager events. It shows the panel that matches each game state,
 * and mirrors score, coins and combo multiplier into text fields. It reveals harder start buttons
 * when achievements unlock, and stacks one BoosterUI per timed booster. Awake publishes Instance
 * and attaches every handler, and OnDestroy detaches them. Other code plays the multiplier and
 * background animations through the internal Animate methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    public Text GameOverScoreText;
    public Text ScoreText;

    public Text[] CoinTexts;
    public Text MultiplierText;

    public GameObject StartUI;
    public GameObject PauseUI;
    public GameObject GameUI;
    public GameObject StoreUI;
    public GameObject BonusUI;
    public GameObject GameOverUI;

    public GameObject BoosterDisplay;
    public GameObject BoosterUIPrefab;
    public GameObject GameOverBackground;

    public List<Button> HardStartButtons;
    public List<Button> ImpossibleStartButtons;

    public List<BoosterIcon> BoosterIcons;

    private Animator _multiplierTextAnimator;

    private Animator _gameOverBackgroundAnimator;

    public static UIController Instance { get; private set; }

    void Awake()
    {
        // Each Awake overwrites Instance, so the controller that woke most recently is the one
        // others reach.
        Instance = this;

        AttachToEvents();
        // MultiplierText and GameOverBackground must carry Animators, because the Animate methods
        // use these cached references.
        _multiplierTextAnimator = MultiplierText.GetComponent<Animator>();
        _gameOverBackgroundAnimator = GameOverBackground.GetComponent<Animator>();
    }

    private void AttachToEvents()
    {
        EventManager.GameStateChanged.AttachHandler(EventManager_GameStateChanged, HandlerPriority.Normal);
        EventManager.ScoreChanged.AttachHandler(ScoreChanged_Event, HandlerPriority.Normal);
        EventManager.BoosterAdded.AttachHandler(BoosterAdded_Event, HandlerPriority.Normal);
        EventManager.BoosterDeactivated.AttachHandler(BoosterDeactivated_Event, HandlerPriority.Normal);
        EventManager.CoinCountChanged.AttachHandler(CoinCountChanged_Event, HandlerPriority.Normal);
        EventManager.ComboMultiplierChanged.AttachHandler(ComboMultiplierChanged_Event, HandlerPriority.Normal);

        EventManager.AchievementUnlocked.AttachHandler(AchievementUnlocked_Event, HandlerPriority.Normal);
    }

    /// <summary>
    /// Must name the same handlers as AttachToEvents, so none stays attached after this object is
    /// destroyed.
    /// </summary>
    private void DetachFromEvents()
    {
        EventManager.GameStateChanged.DetachHandler(EventManager_GameStateChanged);
        EventManager.ScoreChanged.DetachHandler(ScoreChanged_Event);
        EventManager.BoosterAdded.DetachHandler(BoosterAdded_Event);
        EventManager.BoosterDeactivated.DetachHandler(BoosterDeactivated_Event);
        EventManager.CoinCountChanged.DetachHandler(CoinCountChanged_Event);
        EventManager.ComboMultiplierChanged.DetachHandler(ComboMultiplierChanged_Event);

        EventManager.AchievementUnlocked.DetachHandler(AchievementUnlocked_Event);
    }

    void OnDestroy()
    {
        DetachFromEvents();
    }

    /// <summary>
    /// GettingTheHangOfIt reveals the Hard start buttons and NailedIt the Impossible ones; other
    /// achievements change nothing.
    /// </summary>
    private void AchievementUnlocked_Event(object sender, AchievementUnlockedEventArgs e)
    {
        if (e.Achievement is GettingTheHangOfItAchievement)
        {
            foreach (var button in HardStartButtons)
            {
                button.gameObject.SetActive(true);
            }
        }
        else if (e.Achievement is NailedItAchievement)
        {
            foreach (var button in ImpossibleStartButtons)
            {
                button.gameObject.SetActive(true);
            }
        }
    }

    private void BoosterDeactivated_Event(object sender, BoosterDeactivatedEventArgs e)
    {
        RefreshBoosterDisplay();
    }

    private void BoosterAdded_Event(object sender, BoosterAddedEventArgs e)
    {
        // Instant boosters get no timer entry.
        if (e.Booster.IsInstant)
        {
            return;
        }

        var obj = Instantiate(BoosterUIPrefab);
        // After SetParent the new entry is the last child, which RefreshBoosterDisplay places
        // below the others.
        obj.transform.SetParent(BoosterDisplay.transform);

        var boosterUI = obj.GetComponent<BoosterUI>();
        // First throws if no BoosterIcon matches the booster's kind, so every kind that can be
        // added needs an icon entry.
        boosterUI.Init(e.Booster, BoosterIcons.First(cur => cur.BoosterKind == e.Booster.Kind).Icon);

        // The starting position takes x from specialPaddingTop (8) and y from the count of earlier
        // children; RefreshBoosterDisplay then overwrites y and keeps x.
        int indexesPreviouslyIn = BoosterDisplay.transform.childCount - 1;

        int specialPaddingTop = 8;

        var rectTransform = obj.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector3(specialPaddingTop, indexesPreviouslyIn);
        // SetParent keeps world scale by default, so the scale is reset to one under the new
        // parent.
        rectTransform.localScale = Vector3.one;

        RefreshBoosterDisplay();
    }

    private void ScoreChanged_Event(object sender, ScoreChangedEventArgs e)
    {
        ScoreText.text = string.Format("{0}", e.NewScore);
    }

    /// <summary>
    /// HideAll runs first, so after any change at most one panel is shown, and none for None.
    /// </summary>
    private void EventManager_GameStateChanged(object sender, ValueChangedEventArgs<GameState> e)
    {
        HideAll();
        if (e.New == GameState.Initializing)
        {
            StartUI.SetActive(true);
        }
        else if (e.New == GameState.Playing)
        {
            GameUI.SetActive(true);

            // Resuming from Paused keeps the booster entries and the multiplier color; reaching
            // Playing from any other state clears them.
            if (e.Old != GameState.Paused)
            {
                Reset();
            }
        }
        else if (e.New == GameState.Paused)
        {
            PauseUI.SetActive(true);
        }
        else if (e.New == GameState.GameOver)
        {
            GameOverUI.SetActive(true);
        }
        else if (e.New == GameState.Bonus || e.New == GameState.Prize)
        {
            BonusUI.SetActive(true);
        }
        else if (e.New == GameState.Store)
        {
            StoreUI.SetActive(true);
        }
    }

    private void HideAll()
    {
        PauseUI.SetActive(false);
        StartUI.SetActive(false);
        GameUI.SetActive(false);
        StoreUI.SetActive(false);
        GameOverUI.SetActive(false);
        BonusUI.SetActive(false);
    }

    /// <summary>
    /// Restores the multiplier text to the same light blue used for good boosters and destroys
    /// every booster entry.
    /// </summary>
    private void Reset()
    {
        MultiplierText.color = new Color32(210, 238, 255, 255);

        foreach (Transform child in BoosterDisplay.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Stacks unfinished entries downward from y 0, each one entry height plus 4 below the last;
    /// with 40-high entries the third sits at y -88.
    /// </summary>
    private void RefreshBoosterDisplay()
    {
        int padding = 4;
        int indexesPreviouslyIn = 0;

        foreach (Transform child in BoosterDisplay.transform)
        {
            //has to be done because the boosters are destroyed at the end of the frame(see https://docs.unity3d.com/ScriptReference/Object.Destroy.html) 
            if (child.GetComponent<BoosterUI>().Booster.IsFinished)
            {
                continue;
            }

            var rectTransform = child.GetComponent<RectTransform>();
            float myY = indexesPreviouslyIn * (rectTransform.sizeDelta.y + padding);
            rectTransform.anchoredPosition = new Vector3(rectTransform.anchoredPosition.x, -myY); 

            indexesPreviouslyIn++;
        }
    }

    private void CoinCountChanged_Event(object sender, CoinCountChangedEventArgs e)
    {
        foreach (var item in CoinTexts)
        {
            item.text = String.Format("{0}", e.Coins);
        }
    }

    private void ComboMultiplierChanged_Event(object sender, ComboMultiplierChangedEventArgs e)
    {
        // For example, a multiplier of 3 shows as x3.
        MultiplierText.text = string.Format("x{0}", e.Multiplier);
    }

    /// <summary>
    /// Trigger names must match the parameters in the multiplier text's Animator controller.
    /// </summary>
    internal void AnimateHighAreaMultiplier()
    {
        this._multiplierTextAnimator.SetTrigger("HighAreaHitTrigger");
    }

    internal void AnimateLowAreaMultiplier()
    {
        this._multiplierTextAnimator.SetTrigger("LowAreaHitTrigger");
    }

    /// <summary>
    /// Trigger names must match the parameters in the game over background's Animator controller.
    /// </summary>
    internal void AnimateScreenBlur()
    {
        _gameOverBackgroundAnimator.SetTrigger("BlurScreen");
    }

    internal void AnimateScreenUnBlur()
    {
        _gameOverBackgroundAnimator.SetTrigger("UnBlurScreen");
    }
}

/*
 * Keeps the score, combo multiplier, coins and high score, driven by events. Destroyed rockets and
 * splitter parts add points based on the height of the hit. The points are multiplied by the combo
 * multiplier and by two with DoublePoints, and player hits set the next multiplier. Coins and the
 * high score are saved to PlayerPrefs on every change. A new game, a Playing state not coming from
 * Paused, resets the score. Game over, handled before the state change is announced, records and
 * posts the high score.
 */
using System;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    private const int DefaultMultiplier = 1;
    private const int LowMultiplier = 2;
    private const int HighMultiplier = 3;
    public int HighAreaScorePoints = 10;
    public int LowAreaScorePoints = 5;
    public int NoneAreaScorePoints = 1;
    private const int MaxCoinCount = 9999;

    private int _Score;
    private int _Coins;
    private int _CurrentComboMultiplier = DefaultMultiplier;

    public static ScoreManager Instance { get; private set; }
    public int LastScore { get; private set; }
    public int HighScore { get; private set; }
    public bool IsNewHighScore { get; private set; }

    public int Score
    {
        get { return _Score; }
        // Raises ScoreChanged on every assignment, even with an unchanged value. Change is the
        // difference from the previous score.
        private set
        {
            LastScore = _Score;
            _Score = value;
            EventManager.ScoreChanged.Raise(this, new ScoreChangedEventArgs()
            {
                NewScore = value,
                Change = value - LastScore,
            });

        }
    }

    public int Coins
    {
        get { return _Coins; }
        private set
        {
            // Only real changes are saved and announced, and each one calls PlayerPrefs.Save.
            if (_Coins != value)
            {
                _Coins = value;
                PlayerPrefs.SetInt(Constants.PlayerPrefCoins, value);
				PlayerPrefs.Save();
                EventManager.CoinCountChanged.Raise(this, new CoinCountChangedEventArgs
                {
                    Coins = value
                });
            }
        }
    }

    public int CurrentComboMultiplier
    {
        get
        {
            return _CurrentComboMultiplier;
        }
        set
        {
            if (_CurrentComboMultiplier != value)
            {
                _CurrentComboMultiplier = value;
                EventManager.ComboMultiplierChanged.Raise(this, new ComboMultiplierChangedEventArgs()
                {
                    Multiplier = value,
                });
            }
        }
    }

    private void Awake()
    {
        Instance = this;
        AttachToEvents();
    }

    private void AttachToEvents()
    {
        EventManager.GameStateChanged.AttachHandler(EventManager_GameStateChanged);
        EventManager.BeforeGameStateChanged.AttachHandler(EventManager_BeforeGameStateChanged);
        EventManager.RocketDestroyed.AttachHandler(RocketDestroyed_Event);
        EventManager.SplitterPartDestroyed.AttachHandler(SplitterDestroyed_Event);
        EventManager.CoinCollected.AttachHandler(CoinCollected_Event);
    }

    private void DetachFromEvents()
    {
        EventManager.GameStateChanged.DetachHandler(EventManager_GameStateChanged);
        EventManager.BeforeGameStateChanged.DetachHandler(EventManager_BeforeGameStateChanged);
        EventManager.RocketDestroyed.DetachHandler(RocketDestroyed_Event);
        EventManager.SplitterPartDestroyed.DetachHandler(SplitterDestroyed_Event);
        EventManager.CoinCollected.DetachHandler(CoinCollected_Event);
    }

    void OnDestroy()
    {
        DetachFromEvents();
    }

    private void Start()
    {
        HighScore = PlayerPrefs.GetInt(Constants.PlayerPrefHighScore, 0);
        Coins = PlayerPrefs.GetInt(Constants.PlayerPrefCoins, 0);
    }

    private void CoinCollected_Event(object sender, EventArgs e)
    {
        // Each step goes through the setter, so going past 9999 first stores and announces 10000,
        // then the clamp writes 9999 again.
        Coins++;
        if (Coins > MaxCoinCount)
        {
            Coins = MaxCoinCount;
        }
    }

    public void AddCoins(int amount)
    {
        Coins += amount;
        if (Coins > MaxCoinCount)
        {
            Coins = MaxCoinCount;
        }
        
    }

    public void RemoveCoins(int amount)
    {
        Coins -= amount;
        if (Coins < 0)
        {
            Coins = 0;
        }
    }

    private void SplitterDestroyed_Event(object sender, SplitterDestroyedEventArgs e)
    {
        // Splitter parts score only when the player destroyed them, and such hits always update
        // the multiplier.
        if (e.WasDestroyedByPlayer)
        {
            AddHit(e.Position, true);
        }
    }

    private void RocketDestroyed_Event(object sender, RocketDestroyedEventArgs e)
    {
        if(e.IgnoreScore)
            return;

        // Rockets lost without the player still score, but only player kills change the
        // multiplier.
        AddHit(e.Position, e.DestroyedByPlayer);
    }

    private void AddHit(Vector3 position, bool calculateMultiplier)
    {
        var area = GetExplosionArea(position.y);
        var basePoints = GetAreaScore(position.y, area);
        var boosterMultiplier = GameLevel.Instance.IsBoosterEnabled(BoosterKind.DoublePoints) ? 2 : 1;
        // Points use the multiplier from before this hit; the hit only sets the next one. Example:
        // a High hit at multiplier 1 without the booster gives 10 × 1 × 1 = 10, and the next hit
        // is multiplied by 3.
        Score += basePoints * CurrentComboMultiplier * boosterMultiplier;

        if (calculateMultiplier)
        {
            CalculateCurrentMultiplier(area);

            if (area == ExplosionAreaKind.High)
            {
                UIController.Instance.AnimateHighAreaMultiplier();
            }
            else if (area == ExplosionAreaKind.Low)
            {
                UIController.Instance.AnimateLowAreaMultiplier();
            }
        }
    }

    void EventManager_BeforeGameStateChanged(object sender, ValueChangedEventArgs<GameState> e)
    {
        // Handled on the Before event, so IsNewHighScore and HighScore are current when
        // GameStateChanged listeners run.
        if (e.New == GameState.GameOver)
        {
            GameOver();
        }
    }

    void EventManager_GameStateChanged(object sender, ValueChangedEventArgs<GameState> e)
    {
        // Resuming from Paused keeps the running score; any other way into Playing starts from
        // zero.
        if (e.New == GameState.Playing && e.Old != GameState.Paused)
        {
            Reset();
        }
    }

    internal void SetHighScore(int newHighscore)
    {
        if (newHighscore > HighScore)
        {
            HighScore = newHighscore;
            PlayerPrefs.SetInt(Constants.PlayerPrefHighScore, newHighscore);
			PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Calculates the amount of points based on the y-axis position of the rocket.
    /// The low and the high explosion area give their fixed amount of points.
    /// In the none explosion area the earned points grow step by step in the upper half 
    /// between the screen bottom and the low explosion area.
    /// </summary>
    private int GetAreaScore(float y, ExplosionAreaKind area)
    {
        if (area == ExplosionAreaKind.Low)
        {
            return LowAreaScorePoints;
        }
        if (area == ExplosionAreaKind.High)
        {
            return HighAreaScorePoints;
        }

        // destroyed in none area
        var absExplosionAreaHeight = GameManager.Instance.ExplosionAreaHeight1 - ScreenHelper.Instance.Bottom;
        float scoreTargetValue = absExplosionAreaHeight * 0.5f;
        float screenDisplacement = y - ScreenHelper.Instance.Bottom;
        if (screenDisplacement >= scoreTargetValue)
        {
            var step = LowAreaScorePoints - NoneAreaScorePoints - 1;
            var curAreaHeight = scoreTargetValue / step;
            var stepIndex = Mathf.FloorToInt((screenDisplacement - scoreTargetValue) / curAreaHeight);
            return stepIndex + NoneAreaScorePoints;
        }
        return NoneAreaScorePoints;
    }

    private void CalculateCurrentMultiplier(ExplosionAreaKind area)
    {
        var currentMultiplier = CurrentComboMultiplier;

        // The multiplier for the next hit depends only on where this one landed; a hit outside
        // both areas resets it to 1.
        if (area == ExplosionAreaKind.Low)
        {
            CurrentComboMultiplier = LowMultiplier;
        }
        else if (area == ExplosionAreaKind.High)
        {
            CurrentComboMultiplier = HighMultiplier;
        }
        else
        {
            CurrentComboMultiplier = DefaultMultiplier;
        }

        // The setter already raised ComboMultiplierChanged; this second event adds the old value.
        if (currentMultiplier != CurrentComboMultiplier)
        {
            EventManager.MultiplierChanged.Raise(this, new ValueChangedEventArgs<int>()
            {
                Old = currentMultiplier,
                New = CurrentComboMultiplier,
            });
        }
    }

    private void Reset()
    {
        // The setter raises ScoreChanged with 0, which makes the difficulty fall back toward its
        // lowest entry. LastScore is cleared afterwards because the setter left the old score in
        // it.
        Score = 0;
        LastScore = 0;
        CurrentComboMultiplier = DefaultMultiplier;
    }

    public static ExplosionAreaKind GetExplosionArea(float y)
    {
        // The ranges are half-open. With the defaults, y = 1.5 is Low, y = 2 is High, and y = 16
        // or more is None, as is anything below 1.
        if (y >= GameManager.Instance.ExplosionAreaHeight1 && y < GameManager.Instance.ExplosionAreaHeight2)
        {
            return ExplosionAreaKind.Low;
        }
        if (y >= GameManager.Instance.ExplosionAreaHeight2 && y < GameManager.Instance.ExplosionAreaHeight3)
        {
            return ExplosionAreaKind.High;
        }

        return ExplosionAreaKind.None;
    }

    internal void GameOver()
    {
        IsNewHighScore = Score > HighScore;
        if(IsNewHighScore)
            SetHighScore(Score);
        // Posts the stored best score, which equals the final score only when that score is a new
        // high.
        GooglePlayServicesController.Instance.PostScore(HighScore);
    }
}

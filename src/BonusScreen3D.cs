/*
 * Runs the gift ball reveal for the Bonus and Prize game states. Enabling spawns and tints a fresh
 * ball and listens for touches. A tap on the ball, or OpenBall called from a button, plays its
 * opening animation and stops touch handling. The GiftBallOpened event only sets a flag, and the
 * next Update runs OnBallOpened. That shows the effects and pays out coins in Bonus, or a random
 * firework for 100 coins in Prize. Disabling removes the ball and any prize firework and resets
 * the buttons and panels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BonusScreen3D : MonoBehaviour
{
    public const int MIN_COINS = 40;
    public const int MAX_COINS = 120;
    
    public GameObject GiftBall;
    public GameObject BonusCoinUI;
    public GameObject PrizeUI;

    public GameObject BonusScreenEffect;
    public GameObject FlashEffect;

    public GameObject GiftButton;
    public GameObject ActivateButton;
    public GameObject NextPrizeButton;
    public Button BackButton;

    private Button _giftButtonController;
    private GameObject _giftBall;
    private GameObject _prizeTryagain;
    private Animator _giftBallAnim;

    private Text _bonusCoinUIText;
    private Text _prizeUIText;

    private int _randomCoins;
    private int _giftTableNumber;

    private BonusBallColor _bonusBallColor;
    private ExplosionScript _explosionScript;
    private FireworksStoreItem _prizeFirework;

    /// <summary>
    /// Set by the GiftBallOpened handler and cleared in Update, so the reveal runs once from Update
    /// rather than inside the event handler.
    /// </summary>
    private bool _IsGiftBallOpen;

    /// <summary>
    /// These are the bonus effect's child particle systems tagged RestartParticleSystem. Their
    /// emission is turned on at each reveal and off again about a second later.
    /// </summary>
    private List<ParticleSystem> _restartParticleSystems;

    private void Update()
    {
        if (_IsGiftBallOpen == true)
        {
            OnBallOpened();

            _IsGiftBallOpen = false;
        }
    }

    void Awake()
    {
        _restartParticleSystems = BonusScreenEffect.GetComponentsInChildren<ParticleSystem>()
            .Where(cur => cur.tag == "RestartParticleSystem")
            .ToList();
        
        _giftButtonController = GiftButton.GetComponentInChildren<Button>();
    }

    private void OnEnable()
    {
        AttachToEvents();

        // A new ball is made on every enable and destroyed after the reveal or on disable.
        _giftBall = Instantiate(GiftBall, new Vector3(0f, 0f, -12f), Quaternion.identity);
        _giftBallAnim = _giftBall.GetComponent<Animator>();

        if (GameManager.Instance.CurrentState == GameState.Bonus)
        {
            _bonusCoinUIText = BonusCoinUI.GetComponentInChildren<Text>();
            _giftTableNumber = PlayerPrefs.GetInt(Constants.PlayerPrefGiftTableNumber, 0);
            _bonusBallColor = Constants.BonusBallColors[Random.Range(0, Constants.BonusBallColors.Count)];
        }
        else if (GameManager.Instance.CurrentState == GameState.Prize)
        {
            _prizeUIText = PrizeUI.transform.Find("PrizeText").GetComponent<Text>();
            _prizeTryagain = PrizeUI.transform.Find("TryagainText").gameObject;
            _bonusBallColor = Constants.PrizeBallColor;
        }

        _giftBallAnim.SetTrigger("OnEnter");

        var giftBallRenderers = _giftBall.GetComponentsInChildren<Renderer>();
        
        foreach (var rend in giftBallRenderers)
        {
            // Colours are written to the shared materials, so every renderer using those materials
            // takes them, not only this ball.
            foreach (var mat in rend.sharedMaterials)
            {
                if (mat.name == "GiftBallBody")
                {
                    mat.color = _bonusBallColor.ball;
                }
                else if (mat.name == "GiftBallRibbon")
                {
                    mat.SetColor("_EmisColor", _bonusBallColor.ribbon);
                }
            }
        }
    }

    void AttachToEvents()
    {
        EventManager.Touch.AttachHandler(Touch_Event, HandlerPriority.Normal);
        EventManager.GiftBallOpened.AttachHandler(GiftBallOpened_Event, HandlerPriority.Normal);
    }
    
    void DetachFromEvents()
    {
        EventManager.Touch.DetachHandler(Touch_Event);
        EventManager.GiftBallOpened.DetachHandler(GiftBallOpened_Event);
    }
    
    void GiftBallOpened_Event(object sender, System.EventArgs e)
    {
        _IsGiftBallOpen = true;
    }

    void OnDestroy()
    {
        DetachFromEvents();
    }

    void OnDisable()
    {
        // Handlers are detached here and in OnDestroy; each enable attaches them again.
        DetachFromEvents();

        if (_explosionScript != null)
        {
            _explosionScript.Destroy();
        }

        if (_giftBall != null)
        {
            Destroy(_giftBall);
        }

        FlashEffect.SetActive(false);
        BonusCoinUI.SetActive(false);
        PrizeUI.SetActive(false);
        BonusScreenEffect.SetActive(false);
        // Puts the buttons and panels back to their pre-reveal state for the next enable.
        GiftButton.SetActive(true);
        ActivateButton.SetActive(false);
        NextPrizeButton.SetActive(false);
    }

    void Touch_Event(object sender, TouchEventArgs e)
    {
        foreach (var touch in e.Touches)
        {
            var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.Position), Vector2.zero);
            // The raycast has zero direction, so it only finds a 2D collider under the touch
            // point. The first touch on the ball opens it and later touches are ignored.
            if (hit.collider && hit.collider.gameObject == _giftBall)
            {
                OpenBall();
                return;
            }
        }
    }

    void OnBallOpened()
    {
        FlashEffect.SetActive(true);
        BonusScreenEffect.SetActive(true);
        GiftButton.SetActive(false);
        // Turns back on the buttons that OpenBall disabled during the opening animation.
        BackButton.interactable = true;
        _giftButtonController.interactable = true;

        if (GameManager.Instance.CurrentState == GameState.Bonus)
        {
            BonusBallOpened();
        }
        else if (GameManager.Instance.CurrentState == GameState.Prize)
        {
            PrizeBallOpened();
        }

        foreach (var ps in _restartParticleSystems)
        {
            var emission = ps.emission;
            emission.enabled = true;
        }

        SoundManager.Instance.PlayBonusBall();

        StartCoroutine(HideBallEffects());
    }

    IEnumerator HideBallEffects()
    {
        // Removes the ball half a second after the reveal, then stops the restart emission half a
        // second later.
        yield return new WaitForSeconds(0.5f);
        
        Destroy(_giftBall);

        if (_restartParticleSystems.Any())
        {
            yield return new WaitForSeconds(0.5f);

            foreach (var ps in _restartParticleSystems)
            {
                var emission = ps.emission;
                
                emission.enabled = false;
            }
        }
    }

    void BonusBallOpened()
    {
        // The upper bound is exclusive, so the payout is 40 to 119 coins.
        _randomCoins = Random.Range(MIN_COINS, MAX_COINS);
        _bonusCoinUIText.text = _randomCoins.ToString();
        
        ScoreManager.Instance.AddCoins(_randomCoins);

        // Moves to the next gift wait entry and stays on the last one once reached: with a
        // five-entry table the index stops at 4.
        if (_giftTableNumber != Constants.GiftTimeTable.Length - 1)
        {
            _giftTableNumber++;
        }

        // Stored as text; BonusGiftBox parses it back with DateTime.Parse to measure the wait.
        PlayerPrefs.SetString(Constants.PlayerPrefGiftTime, UnbiasedTime.Instance.Now().ToString());
        PlayerPrefs.SetInt(Constants.PlayerPrefGiftTableNumber, _giftTableNumber);
        PlayerPrefs.Save();

        BonusCoinUI.SetActive(true);
    }

    void PrizeBallOpened()
    {
        // get a random firework selection
        _prizeFirework = IAPController.Instance.AvailableStoreItems.ElementAt(Random.Range(0, IAPController.Instance.AvailableStoreItems.Count()));
        
        // Each prize costs 100 coins; the next-prize button below appears only if another 100
        // remain.
        ScoreManager.Instance.RemoveCoins(100);

        // The try-again text shows when the drawn firework was already unlocked before this draw.
        _prizeTryagain.SetActive(_prizeFirework.IsUnlocked);
        IAPController.Instance.UnlockLocal(_prizeFirework);
        FireworksStoreController.Instance.SelectOnLoad = _prizeFirework;

        var firework = Instantiate(_prizeFirework.FireworksEffect, new Vector3(0, 3, 0), Quaternion.identity);
        _explosionScript = firework.GetComponentInChildren<ExplosionScript>();
        // The firework is held frozen for display and destroyed through _explosionScript on
        // disable.
        _explosionScript.IsFrozen = true;
        _explosionScript.ExplosionColor = Constants.GetRandomExplosionColor();

        _prizeUIText.text = _prizeFirework.name;
        PrizeUI.SetActive(true);
        ActivateButton.SetActive(true);

        if (ScoreManager.Instance.Coins >= 100)
        {
            NextPrizeButton.SetActive(true);
        }
    }

    /// <summary>
    /// Uses the firework drawn by the most recent PrizeBallOpened.
    /// </summary>
    public void SetPrizeBallFireworkToActive()
    {
        GameLevel.Instance.SetActiveFireworksType(_prizeFirework);
    }

    public void OpenBall()
    {
        // Detaching touch first stops a second tap from restarting the opening while it animates.
        // The back and gift buttons stay off until OnBallOpened.
        EventManager.Touch.DetachHandler(Touch_Event);
        BackButton.interactable = false;
        _giftButtonController.interactable = false;
        _giftBallAnim.SetTrigger("OnClick");
        SoundManager.Instance.PlayBonusBallOpen();
    }
}

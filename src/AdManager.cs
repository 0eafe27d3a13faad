/*
 * Loads a top banner and a rewarded video ad through the Google Mobile Ads API and turns rewarded
 * video events into game UI changes. Awake stores the singleton, requests both ads, then
 * subscribes the video handlers. The banner stays hidden until ShowBanner is called. When a video
 * loads, the reward box appears. When it opens, the next video is requested at once and the box
 * hides. A reward adds coins through ScoreManager, shows the bonus text for the length of its
 * animation and shows the prize box at 100 coins or more.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    private const string adUnitIdBanner = "YOUR_BANNER_AD_UNIT_ID";
    private const string adUnitIdReward = "YOUR_REWARD_AD_UNIT_ID";
    public GameObject AdRewardBox;
    public GameObject GameOverCoinBonusText;
    public GameObject PrizeBoxUI;
    public static AdManager Instance { get; private set; }

    private BannerView _bannerView;
    private RewardBasedVideoAd _rewardBasedVideo;
    /// <summary>
    /// Guards against subscribing the handlers to the shared rewarded video object more than once,
    /// which would run each handler several times per event.
    /// </summary>
    private bool _rewardBasedEventHandlersSet;

    void Awake()
    {
        Instance = this;
        RequestBanner();
        RequestRewardBasedVideo();
        // Must run after RequestRewardBasedVideo, because that call is what assigns
        // _rewardBasedVideo.
        RewardBasedVideoHandlers();
    }

    private void RequestBanner()
    {
        // Each call makes a new BannerView; the earlier one is destroyed first.
        if (_bannerView != null)
        {
            _bannerView.Destroy();
        }
        _bannerView = new BannerView(adUnitIdBanner, AdSize.Banner, AdPosition.Top);

        AdRequest request = new AdRequest.Builder().Build();
        // Load the banner with the request.
        _bannerView.LoadAd(request);
        // The banner loads hidden and only appears through ShowBanner.
        _bannerView.Hide();
    }

    private void RequestRewardBasedVideo()
    {
        if (_rewardBasedVideo == null)
            _rewardBasedVideo = RewardBasedVideoAd.Instance;

        AdRequest request = new AdRequest.Builder().Build();
        // Load the rewarded video ad with the request.
        _rewardBasedVideo.LoadAd(request, adUnitIdReward);
    }

    private void RewardBasedVideoHandlers()
    {
        if (!_rewardBasedEventHandlersSet)
        {
            _rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            _rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            _rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            _rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            _rewardBasedEventHandlersSet = true;
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        AdRewardBox.SetActive(true);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        // The same ad object is reused, so loading here lets the Loaded handler show the reward
        // box again once the next video is ready.
        RequestRewardBasedVideo();    // Immediately request for new video
        AdRewardBox.SetActive(false);
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        ScoreManager.Instance.AddCoins((int)args.Amount);
        GameOverCoinBonusText.SetActive(true);
        // Checked after adding the coins, so a reward that takes the total from 90 to 110 shows
        // the prize box.
        if (ScoreManager.Instance.Coins >= 100)
            PrizeBoxUI.SetActive(true);
        StartCoroutine(BonusTextCoroutine());
    }

    IEnumerator BonusTextCoroutine()
    {
        // Reads the length of the state that layer 0 is in right after the text was activated, and
        // hides the text after that long.
        float animationLength = GameOverCoinBonusText.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(animationLength);
        GameOverCoinBonusText.SetActive(false);
    }

    internal void ShowBanner()
    {
        _bannerView.Show();
    }

    internal void HideBanner()
    {
        _bannerView.Hide();
    }

    internal void RequestAds()
    {
        RequestBanner();
        RequestRewardBasedVideo();
    }

    public void ShowRewardVideo()
    {
        _rewardBasedVideo.Show();
    }
}

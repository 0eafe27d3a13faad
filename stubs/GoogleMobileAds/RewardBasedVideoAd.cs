// Stand-in for the Google Mobile Ads rewarded video (GoogleMobileAds.Api.RewardBasedVideoAd), written for this project
// so the game builds and runs without the ads SDK. A load completes on a later frame; showing a loaded video rewards
// RewardAmount coins at once.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd _instance;

        private bool _loaded;

        private RewardBasedVideoAd()
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdStarted;

        public event EventHandler<Reward> OnAdRewarded;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RewardBasedVideoAd();
                }
                return _instance;
            }
        }

        /// <summary>Amount of the reward a shown video grants (default 50).</summary>
        public static double RewardAmount { get; set; } = 50;

        /// <summary>Drops the singleton (with its handlers) and restores the reward settings.</summary>
        public static void ResetForTests()
        {
            _instance = null;
            RewardAmount = 50;
        }

        /// <summary>Number of videos shown by this instance.</summary>
        public int ShownCount { get; private set; }

        /// <summary>Raises OnAdLoaded on a later frame, never inside this call.</summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            EngineHost.Later(() =>
            {
                _loaded = true;
                if (OnAdLoaded != null)
                {
                    OnAdLoaded(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>Plays a loaded video: opening, started, rewarded. Does nothing when none is loaded.</summary>
        public void Show()
        {
            if (!_loaded)
            {
                return;
            }

            _loaded = false;
            ShownCount++;
            if (OnAdOpening != null)
            {
                OnAdOpening(this, EventArgs.Empty);
            }
            if (OnAdStarted != null)
            {
                OnAdStarted(this, EventArgs.Empty);
            }
            if (OnAdRewarded != null)
            {
                OnAdRewarded(this, new Reward { Type = "coins", Amount = RewardAmount });
            }
        }
    }
}

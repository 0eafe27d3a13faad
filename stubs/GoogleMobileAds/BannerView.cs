// Stand-in for the Google Mobile Ads banner (GoogleMobileAds.Api.BannerView and its client), written for this project
// so the game builds and runs without the ads SDK. The client keeps whether the banner is on screen.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        private readonly GoogleMobileAds.Common.BannerClient _client;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _client = new GoogleMobileAds.Common.BannerClient();
            _client.CreateBannerView(adUnitId, adSize, position);
        }

        /// <summary>The client this view forwards to (for tests).</summary>
        public GoogleMobileAds.Common.BannerClient Client
        {
            get { return _client; }
        }

        public void LoadAd(AdRequest request)
        {
            _client.LoadAd(request);
        }

        public void Show()
        {
            _client.ShowBannerView();
        }

        public void Hide()
        {
            _client.HideBannerView();
        }

        public void Destroy()
        {
            _client.DestroyBannerView();
        }
    }
}

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Banner client of the stand-in: a created banner is on screen until hidden or destroyed; LoadAd answers
    /// OnAdLoaded on a later frame.
    /// </summary>
    public class BannerClient : IBannerClient
    {
        private static readonly List<BannerClient> _created = new List<BannerClient>();

        public event EventHandler<EventArgs> OnAdLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public event EventHandler<EventArgs> OnAdOpening;

        public event EventHandler<EventArgs> OnAdClosed;

        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>Every client created since the last ResetForTests, oldest first.</summary>
        public static IReadOnlyList<BannerClient> Created
        {
            get { return _created; }
        }

        public static BannerClient LastCreated
        {
            get { return _created.Count > 0 ? _created[_created.Count - 1] : null; }
        }

        public static void ResetForTests()
        {
            _created.Clear();
        }

        public bool IsVisible { get; private set; }

        public bool IsDestroyed { get; private set; }

        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            IsVisible = true;
            _created.Add(this);
        }

        public void LoadAd(AdRequest request)
        {
            EngineHost.Later(() =>
            {
                if (!IsDestroyed && OnAdLoaded != null)
                {
                    OnAdLoaded(this, EventArgs.Empty);
                }
            });
        }

        public void ShowBannerView()
        {
            IsVisible = !IsDestroyed;
        }

        public void HideBannerView()
        {
            IsVisible = false;
        }

        public void DestroyBannerView()
        {
            IsDestroyed = true;
            IsVisible = false;
        }
    }
}

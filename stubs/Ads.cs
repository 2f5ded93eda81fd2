// Stand-ins for the ad services (UnityEngine.Advertisements and GoogleMobileAds.Api), which are not
// rebuilt: ads are ready once initialized or loaded, Show logs the ad to standard error and
// reports on a later frame. See README.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool _initialized;

        /// <summary>Set only by a test: the next ad shown is skipped.</summary>
        public static bool SkipNext;

        internal static ShowResult NextResult()
        {
            var result = SkipNext ? ShowResult.Skipped : ShowResult.Finished;
            SkipNext = false;
            return result;
        }

        public static void Initialize(string gameId, bool testMode) => _initialized = true;

        public static bool IsReady() => _initialized;

        public static bool IsReady(string placementId) => _initialized;

        public static void Show(ShowOptions options) => Show("video", options);

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("ad shown: " + placementId);
            var result = NextResult();
            Engine.Post(() => options?.resultCallback?.Invoke(result));
        }
    }
}

namespace GoogleMobileAds.Api
{
    using UnityEngine.Advertisements;

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
        public string Type = "stars";
        public double Amount = 1;
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd _instance = new RewardBasedVideoAd();
        bool _loaded;

        public static RewardBasedVideoAd Instance => _instance;

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId) => _loaded = true;

        public bool IsLoaded() => _loaded;

        /// <summary>Rewards (unless skipped), then closes, on a later frame; the ad is used
        /// up.</summary>
        public void Show()
        {
            Debug.Log("rewarded video shown");
            _loaded = false;
            bool rewarded = Advertisement.NextResult() == ShowResult.Finished;
            Engine.Post(() =>
            {
                if (rewarded)
                    OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class InterstitialAd
    {
        string _adUnitId;
        bool _loaded;

        public InterstitialAd(string adUnitId) => _adUnitId = adUnitId;

        public void LoadAd(AdRequest request) => _loaded = true;

        public bool IsLoaded() => _loaded;

        public void Show()
        {
            Debug.Log("interstitial shown: " + _adUnitId);
            _loaded = false;
        }
    }
}

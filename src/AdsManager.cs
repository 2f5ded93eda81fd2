/*
 * Shows ads from two networks, Unity Ads and Google Mobile Ads, through static methods. Init loads
 * a Google interstitial and a Google rewarded video, and hooks the rewarded video's events. The
 * show methods store the caller's callbacks in two shared static fields. Whichever network's
 * result handler fires later runs one of them at most once and clears both. Rewarded video prefers
 * the Unity "rewardedVideo" placement and falls back to Google. Skippable and interstitial ads
 * share one cooldown timestamp and are suppressed once the remove-ads flag is stored in
 * PlayerData.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using GoogleMobileAds.Api;

public static class AdsManager
{

    /// <summary>
    /// Minimum Time.time gap, in seconds, between any two interstitial-style ads, whether a Unity
    /// skippable ad or a Google interstitial.
    /// </summary>
    private const float TimeBetweenInterstitialAds = 180f;
    /// <summary>
    /// Holds the Time.time of the last interstitial-style ad; 0 means none has been shown, and both
    /// show methods let an ad through at once in that case.
    /// </summary>
    private static float _lastInterstitialAdTime = 0;

    /// <summary>
    /// Pending callbacks; a new ShowVideoAd or ShowSkippableVideoAd call overwrites them, and
    /// handlers null them after running one.
    /// </summary>
    private static UnityAction _onVideoCompletedAction;
    private static UnityAction _onVideoSkippedAction;

    /// <summary>
    /// One shared Google rewarded video object, loaded in Init and reloaded after every close.
    /// </summary>
    static RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;

    /// <summary>
    /// Stored through PlayerData, so it persists between sessions; the private setter leaves
    /// RemoveAds as the only way to set it.
    /// </summary>
    public static bool IsRemoveAdsPurchased
    {
        get
        {
            return PlayerData.GetBool(PlayerPrefsKeys.IsRemoveAdsPurchased);
        }
        private set
        {
            PlayerData.SetBool(PlayerPrefsKeys.IsRemoveAdsPurchased, value);
        }
    }

    public static UnityEvent AnalyticsOnAdsRemovedPurchased = new UnityEvent();

    public static void RemoveAds()
    {
        // The event fires before the flag is stored, so listeners still read IsRemoveAdsPurchased
        // as false.
        AnalyticsOnAdsRemovedPurchased.Invoke();
        IsRemoveAdsPurchased = true;
    }
    public static void UpdateAdsPurchase()
    {
    }

    /// <summary>
    /// Checks only the Unity placement, not the Google fallback that ShowVideoAd can also use.
    /// </summary>
    public static bool IsVideoReady
    {
        get
        {
           return Advertisement.IsReady("rewardedVideo");
        }
    }
    public static bool IsSkippableVideoReady
    {
        get
        {
            return Advertisement.IsReady();
        }
    }

    public static bool IsInterstitialReady
    {
        get
        {
            return interstitial != null && interstitial.IsLoaded();
        }
    }


    /// <summary>
    /// Guards Init so that calling it again does not subscribe the handlers twice or start
    /// duplicate loads.
    /// </summary>
    static bool _isInitialized = false;

    public static void Init()
    {
        if( _isInitialized)
        {
            return;
        }

        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);

        RequestInterstitial();
        RequestRewardBasedVideo();

        // If the reward event comes before the close event, the reward handler has already cleared
        // the skipped callback, so the close handler runs nothing.
        rewardBasedVideo.OnAdRewarded += RewardBasedVideo_OnAdRewarded;
        rewardBasedVideo.OnAdClosed += RewardBasedVideo_OnAdClosed;

        _isInitialized = true;
    }

    /// <summary>
    /// Runs and clears the skipped callback when the Google rewarded video closes without a reward,
    /// drops the completed one and loads the next video.
    /// </summary>
    private static void RewardBasedVideo_OnAdClosed(object sender, EventArgs e)
    {
        _onVideoCompletedAction = null;
        if (_onVideoSkippedAction != null)
        {
            _onVideoSkippedAction();
            _onVideoSkippedAction = null;
        }
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// Runs the completed callback and drops the skipped one, so a following close does not also
    /// report a skip.
    /// </summary>
    private static void RewardBasedVideo_OnAdRewarded(object sender, Reward e)
    {
        if (_onVideoCompletedAction != null)
        {
            _onVideoCompletedAction();
            _onVideoCompletedAction = null;
        }
        _onVideoSkippedAction = null;
    }

    public static void ShowVideoAd(UnityAction onVideoCompleted = null, UnityAction onVideoSkipped = null)
    {
        Debug.Log(Advertisement.IsReady());
        // When neither network has a video ready, nothing is shown and neither callback is ever
        // called.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            _onVideoCompletedAction = onVideoCompleted;

            _onVideoSkippedAction = onVideoSkipped;
            ShowOptions so = new ShowOptions();
            // The Unity result goes to HandleShowResult, which picks the callback from the
            // outcome.
            so.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", so);
        }
        else if (rewardBasedVideo.IsLoaded())
        {
            _onVideoCompletedAction = onVideoCompleted;

            _onVideoSkippedAction = onVideoSkipped;
            rewardBasedVideo.Show();
        }
    }

    /// <summary>
    /// Calls onFinished at once when ads are removed, no Unity ad is ready, or the cooldown has not
    /// passed; otherwise it is deferred until the ad's result.
    /// </summary>
    public static void ShowSkippableVideoAd( UnityAction onFinished = null )
    {
        if(IsRemoveAdsPurchased)
        {
            if (onFinished != null)
            {
                onFinished();
                onFinished = null;
            }

            return;
        }
        if(Advertisement.IsReady())
        {
            // With the last ad at 100s: at 250s, 250 - 100 = 150, which is below 180, so no ad is
            // shown; at 280s, the gap of 180 allows one. The == 0 test lets the first ad through
            // even in the first 180s of play.
            if( Time.time - _lastInterstitialAdTime >= TimeBetweenInterstitialAds || _lastInterstitialAdTime == 0 )
            {
                _onVideoSkippedAction = onFinished;
                Advertisement.Show( new ShowOptions(){resultCallback = HandleShowResult } );
                // The cooldown is counted from when the ad starts, not from when it closes.
                _lastInterstitialAdTime = Time.time;

                return;
            }
        }

        if (onFinished != null)
        {
            onFinished();
            onFinished = null;
        }
    }


    public static void ShowInterstatialAd()
    {

        if (IsRemoveAdsPurchased)
        {
            return;
        }

        // Expects Init to have created interstitial first.
        if (interstitial.IsLoaded())
        {
            if( Time.time - _lastInterstitialAdTime >= TimeBetweenInterstitialAds || _lastInterstitialAdTime == 0 )
            {
                interstitial.Show();
                _lastInterstitialAdTime = Time.time;
                // Replaces the shown interstitial with a freshly loading one for the next call.
                RequestInterstitial();
            }
            else
            {
            }
        }
    }

    static InterstitialAd interstitial;

    private static void RequestInterstitial()
    {


        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        // Every call creates a new InterstitialAd and drops the reference to the previous one.
        interstitial = new InterstitialAd(adUnitId);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    private static void RequestRewardBasedVideo()
    {
        string adUnitId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd(request, adUnitId);
    }


    /// <summary>
    /// Failed drops the completed callback and runs the skipped one, so the caller goes on as after
    /// a skip.
    /// </summary>
    private static void HandleShowResult( ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                {
                    _onVideoCompletedAction = null;
                    goto case ShowResult.Skipped;
                }
            case ShowResult.Skipped:
                { 
                    if (_onVideoSkippedAction != null)
                    {
                        _onVideoSkippedAction();
                        _onVideoSkippedAction = null;
                    }
                    break;
                }
            // ShowSkippableVideoAd sets only the skipped callback, so a finished skippable ad
            // still resumes its caller through the else branch.
            case ShowResult.Finished:
                {
                    if (_onVideoCompletedAction != null)
                    {
                        _onVideoCompletedAction();
                        _onVideoCompletedAction = null;

                    }
                    else if (_onVideoSkippedAction != null)
                    {
                        _onVideoSkippedAction();
                        _onVideoSkippedAction = null;
                    }

                    break;
                }
            default:
                {
                    break;
                }

        }
    }

}

/*
 * Reports gameplay, purchase and login events to Unity Analytics as custom events. The reports are
 * driven by static events on GameManager, StarLord, AdsManager, BallSkinCustomizer and KiiManager.
 * Start subscribes every handler, and OnDestroy flushes pending events and removes the same
 * handlers. Most handlers send one event at once. The game-session handlers instead build up
 * state: start time, summed pause time, stars collected and spawn counts per basket type.
 * OnGameOverHandler then turns that state into a play-time event and a level-stats event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class AnalyticsTrackerInGame : MonoBehaviour
{
    /// <summary>
    /// Display names for the special basket types; OnGameOverHandler reads indexes 0 through 6, so
    /// the array needs at least seven entries.
    /// </summary>
    [SerializeField]
    string[] BasketsNames;
    const string watchContinueVideoId = "Continue Video Watched";
    const string playTimeEventId = "Game Play Time";
    const string starCollectedEventId = "Star Collected";
    const string levelStatsEventId = "Level stats";
    const string shareEventId = "Share";
    /// <summary>
    /// These suffixes start with a space because they are appended after a variable part, such as a
    /// basket name, user name or star count.
    /// </summary>
    const string basketEventId = " Basket";
    const string registerFacebookEventId = " Facebook user";
    const string registerWithNoFacebookEventId = " user";
    const string starsPackagePurchasedEventId = " \"Stars Package\" Purchased";
    const string removeAdsPurchasedEventId = "\"Remove Ads\" Purchased";
    const string skinUnlockedEventId = "skin Purchased";
    /// <summary>
    /// Time.time when the current game began; it is also set in Start, so a game-over that arrives
    /// before any game-began event measures from scene start.
    /// </summary>
    float _timeStartGame = 0f;
    /// <summary>
    /// Seconds spent paused in the current game, added on each resume and cleared after game over.
    /// </summary>
    float totalPauseTime = 0f;
    float _timeStartPause;
    bool _isPaused = false;
    int starsCollected = 0;
    /// <summary>
    /// Spawn counts per basket type: slot 0 counts normal baskets, and slots 1 to 7 count the
    /// special baskets named by BasketsNames[0] to [6].
    /// </summary>
    int[] sprecialBasketsCounter = new int[8];
    private void Start()
    {
        _timeStartGame = Time.time;
        GameManager.AnalyticsOnGameLost.AddListener(OnGameOverHandler);

        GameManager.AnalyticsOnGameBegan.AddListener(OnGameBegunHandler);
        GameManager.AnalyticsOnGamePaused.AddListener(OnGamePausedHandler);
        GameManager.AnalyticsOnGameUnPaused.AddListener(OnGameResumedHandler);
        GameManager.AnalyticsOnContinueGame.AddListener(OnContinueGameHandler);
        GameManager.AnalyticsOnShare.AddListener(OnShareHandler);
        GameManager.AnalyticsOnSpecialBasketSpawned.AddListener(OnBasketSpawnCounter);
        StarLord.AnalyticsOnStarsCollected.AddListener(OnStarsCollected);
        StarLord.AnalyticsOnStarsPurchased.AddListener(OnStarsPurchased);
        AdsManager.AnalyticsOnAdsRemovedPurchased.AddListener(OnRemoveAdsPurchased);
        BallSkinCustomizer.AnalyticsOnSkinUnlocked.AddListener(OnSkinUnlockedHandler);
        KiiManager.AnalyticsOnFacebookRegisterCheck.AddListener(OnFasebookUserRegistered);
        KiiManager.AnalyticsOnLoginWithoutFacebook.AddListener(OnUndefinedUserRegistered);
    }

    private void OnShareHandler()
    {
        Analytics.CustomEvent(shareEventId);
    }

    private void OnFasebookUserRegistered(string userName)
    {
        // The event name is the user name followed by the suffix constant, so each user name
        // yields its own event.
        Analytics.CustomEvent(userName + registerFacebookEventId);
    }

    private void OnUndefinedUserRegistered(string userName)
    {
        Analytics.CustomEvent(userName + registerWithNoFacebookEventId);
    }

    private void OnSkinUnlockedHandler(int ballIndex)
    {
        // Example: index 3 gives the event name Ball[3]'s skin Purchased.
        Analytics.CustomEvent("Ball[" + ballIndex + "]'s skin Purchased");
    }

    private void OnRemoveAdsPurchased()
    {
        Analytics.CustomEvent(removeAdsPurchasedEventId);
    }

    private void OnStarsCollected(int starsNumber)
    {
        starsCollected += starsNumber;
    }

    private void OnStarsPurchased(int StarsNumber)
    {
        // Example: a 500-star package gives the event name 500 "Stars Package" Purchased.
        Analytics.CustomEvent(StarsNumber + starsPackagePurchasedEventId);
    }

    void OnGamePausedHandler()
    {
        _isPaused = true;
        Debug.Log("analytics game paused");
        _timeStartPause = Time.time;
    }
    void OnGameResumedHandler()
    {
        // Only a resume that follows a pause adds time, so a repeated resume event does not count
        // the same pause twice.
        if (_isPaused)
        {
            Debug.Log("analytics game resumed");
            totalPauseTime += Time.time - _timeStartPause;
            _isPaused = false;
        }
    }

    void OnGameBegunHandler()
    {
        Debug.Log("analytics game begun");
        _timeStartGame = Time.time;
        // Spawn counts are cleared here when a game begins, while pause time and stars are cleared
        // after game over.
        for (int i = 0; i < sprecialBasketsCounter.Length; i++)
        {
            sprecialBasketsCounter[i] = 0;
        }
    }
    void OnGameOverHandler()
    {
        Debug.Log("analytics game over");
        // Worked example: a game that began at 10 s and was lost at 70 s with 15 s paused reports
        // 45 s of play.
        var playTime = Time.time - _timeStartGame - totalPauseTime;
        Dictionary<string, object> myDic;
        myDic = new Dictionary<string, object>
        {
            { "Play Time", playTime }
        };
        Analytics.CustomEvent(playTimeEventId, myDic);
        // The score is read from a GameManager on this same GameObject.
        myDic = new Dictionary<string, object>
        {
            { "Normal Baskets", sprecialBasketsCounter[0] },
            { "Special " + BasketsNames[0] + basketEventId, sprecialBasketsCounter[1] },
            { "Special " + BasketsNames[1] + basketEventId, sprecialBasketsCounter[2] },
            { "Special " + BasketsNames[2] + basketEventId, sprecialBasketsCounter[3] },
            { "Special " + BasketsNames[3] + basketEventId, sprecialBasketsCounter[4] },
            { "Special " + BasketsNames[4] + basketEventId, sprecialBasketsCounter[5] },
            { "Special " + BasketsNames[5] + basketEventId, sprecialBasketsCounter[6] },
            { "Special " + BasketsNames[6] + basketEventId, sprecialBasketsCounter[7] },
            { "Stars Collected", starsCollected },
            { "Score", GetComponent<GameManager>().Score }
        };
        Analytics.CustomEvent(levelStatsEventId, myDic);

        // Cleared after sending so the next game starts its pause and star totals at zero.
        totalPauseTime = 0f;
        starsCollected = 0;
    }

    private void OnContinueGameHandler()
    {
        Analytics.CustomEvent(watchContinueVideoId);
    }

    private void OnBasketSpawnCounter(int index)
    {
        // Indexes outside 0 to 7 are ignored instead of throwing.
        if (index < 0 || index >= sprecialBasketsCounter.Length)
            return;
        sprecialBasketsCounter[index]++;
    }

    private void OnDestroy()
    {
        // Pending events are flushed before the handlers are removed; each RemoveListener below
        // matches an AddListener in Start.
        Analytics.FlushEvents();
        GameManager.AnalyticsOnGameLost.RemoveListener(OnGameOverHandler);

        GameManager.AnalyticsOnGameBegan.RemoveListener(OnGameBegunHandler);
        GameManager.AnalyticsOnGamePaused.RemoveListener(OnGamePausedHandler);
        GameManager.AnalyticsOnGameUnPaused.RemoveListener(OnGameResumedHandler);
        GameManager.AnalyticsOnContinueGame.RemoveListener(OnContinueGameHandler);
        GameManager.AnalyticsOnShare.RemoveListener(OnShareHandler);
        GameManager.AnalyticsOnSpecialBasketSpawned.RemoveListener(OnBasketSpawnCounter);
        StarLord.AnalyticsOnStarsCollected.RemoveListener(OnStarsCollected);
        StarLord.AnalyticsOnStarsPurchased.RemoveListener(OnStarsPurchased);
        AdsManager.AnalyticsOnAdsRemovedPurchased.RemoveListener(OnRemoveAdsPurchased);
        BallSkinCustomizer.AnalyticsOnSkinUnlocked.RemoveListener(OnSkinUnlockedHandler);
        KiiManager.AnalyticsOnFacebookRegisterCheck.RemoveListener(OnFasebookUserRegistered);
        KiiManager.AnalyticsOnLoginWithoutFacebook.RemoveListener(OnUndefinedUserRegistered);
    }
}

/*
 * Checks the rules under the jobs: scoring streaks, flame effects, way point and trajectory maths,
 * and the cached deltas of user data. It also covers error paths such as refused receipts, skipped
 * ads, a cancelled login, and special baskets that end the ball. Most tests launch the game, then
 * force a case by setting private fields through SetField before scripting input with Run.
 * NextSpecial is the one helper of its own and is called before Play so that the first special
 * basket is the chosen one.
 */
using System.Collections.Generic;
using System.Linq;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void PerfectAndBounceStreaksAddUpAndShowTheirLabels()
    {
        Start();
        Run("click Play");
        // The asserted sums: a first perfect catch adds 2, and a second perfect with a bounce adds
        // 3 + 2, giving 7. A non-perfect bounce then adds 1 + 3 under BOUNCE +2, giving 11, and a
        // plain catch adds 1, giving 12.
        Catch();
        Assert.Equal(2, Game.Score);
        Assert.Equal("PERFECT", Find<Text>("Perfect Popup Text").text);
        Catch(bounce: true);
        Assert.Equal(2 + 3 + 2, Game.Score);
        Assert.Equal("PERFECT x2", Find<Text>("Perfect Popup Text").text);
        Assert.Equal("BOUNCE", Find<Text>("Bounce Popup Text").text);
        Catch(perfect: false, bounce: true);
        Assert.Equal(7 + 1 + 3, Game.Score);
        Assert.Equal("BOUNCE +2", Find<Text>("Bounce Popup Text").text);
        Catch(perfect: false);
        Assert.Equal(11 + 1, Game.Score);
        Assert.Equal("+1", Find<Text>("Score Popup Text").text);
    }

    [Fact]
    public void PerfectStreakTurnsOnTheFlamesTrailAndStarsAndANormalCatchResetsThem()
    {
        Start();
        // A break score of 1000 keeps special baskets out of this run.
        SetField(Game, "_specialBasketsBreakScore", 1000);
        Run("click Play");
        bool[] Flames() => new[] { 1, 2, 3 }.Select(i => Find("Flame " + i).activeSelf).ToArray();
        // The flames light one by one on the 2nd, 3rd and 4th perfect catch in a row, the trail
        // from the 2nd and the ball stars at the 4th. One plain catch turns all of them off.
        Catch();
        Assert.Equal(new[] { false, false, false }, Flames());
        Catch();
        Assert.Equal(new[] { true, false, false }, Flames());
        Assert.True(Find<TrailRenderer>("Ball").enabled);
        Catch();
        Assert.Equal(new[] { true, true, false }, Flames());
        Catch();
        Assert.Equal(new[] { true, true, true }, Flames());
        Assert.True(Find("Ball Stars").activeSelf);
        Catch(perfect: false);
        Assert.Equal(new[] { false, false, false }, Flames());
        Assert.False(Find("Ball Stars").activeSelf);
    }

    [Fact]
    public void WayPointFailsBetweenCloseBasketsAndElseLiesAboveTheirLine()
    {
        Start();
        // Baskets at (0,0) and (1.5,3) with radii 1 and 3 are too close: the call fails and leaves
        // the point at zero.
        Assert.False(Game.GetWayPoint(new Vector2(0, 0), new Vector2(1.5f, 3), 1, 3, out var none));
        Assert.Equal(Vector2.zero, none);
        // Moving each centre inward by its radius gives (-1.5,40) and (1.5,0). The point must lie
        // between those x values and above the line joining them, whose slope is -40/3.
        Assert.True(Game.GetWayPoint(new Vector2(-2, 40), new Vector2(2, 0), 0.5f, 0.5f, out var point));
        Assert.InRange(point.x, -1.5f, 1.5f);
        Assert.True(point.y > (1.5f - point.x) * 40 / 3);
        // The same for (-1,300) and (1,302), whose line is y = 301 + x, with the point no higher
        // than 303.
        Assert.True(Game.GetWayPoint(new Vector2(-2, 300), new Vector2(2, 302), 1, 301, out point));
        Assert.InRange(point.y, 301 + point.x, 303);
    }

    [Fact]
    public void TrajectoryBouncesOffTheWall()
    {
        Start();
        // A far drag to the right throws toward the left wall. No dot may pass x = -2.8, and since
        // the first and last dots lie right of the leftmost one, the path turns back there.
        Run("click Play", "down 540 960", "move 1040 800");
        var xs = Engine.Objects.Where(g => g.name == "Dot(Clone)").Select(g => g.transform.position.x).ToList();
        Assert.True(xs.Min() >= -2.8f - 1e-3f);
        Assert.True(xs[0] > xs.Min() && xs.Last() > xs.Min());
    }

    [Fact]
    public void UserDataCachesChangesAsDeltasAndAppliesThem()
    {
        Start();
        var data = new UserData();
        // InitLocal records the current values, and the two changes after it become deltas. The
        // second CacheChanges adds nothing, so each list holds one entry: 12 stars and ball 2.
        data.InitLocal();
        PlayerData.SetInt(PlayerPrefsKeys.StarsCount, 12);
        new BallSkinCustomizer.PlayerPrefsBoolArray("is_unlocked_array")[2] = true;
        data.CacheChanges();
        data.CacheChanges();
        Assert.Equal(new[] { 12 }, PlayerData.GetIntArray("stars"));
        Assert.Equal(new[] { 2 }, PlayerData.GetIntArray("unlock_ball"));
        var cloud = new UserData { Stars = 5, Balls = new List<int> { 0 } };
        // Applying the cache to cloud data of 5 stars and ball 0 gives 5 + 12 = 17 stars and balls
        // 0 and 2; after DeleteCache there is nothing to apply.
        Assert.True(cloud.UpdateFromCache());
        Assert.Equal(17, cloud.Stars);
        Assert.Equal(new[] { 0, 2 }, cloud.Balls);
        cloud.DeleteCache();
        Assert.False(cloud.UpdateFromCache());
        // CacheAll stores the full state instead: 12 stars and balls 0 and 2.
        data.CacheAll();
        Assert.Equal(new[] { 12 }, PlayerData.GetIntArray("stars"));
        Assert.Equal(new[] { 0, 2 }, PlayerData.GetIntArray("unlock_ball"));
    }

    [Fact]
    public void TooFewStarsForASkinOpensTheStarShop()
    {
        Start();
        // Skin 2 with no stars opens the star shop, leaves the skin locked and keeps ball 0 in
        // use.
        Run("click OpenSkins", "click \"Skin 2\"");
        Assert.True(Find("StarShop").activeSelf);
        Assert.False(Find("Skin 2/Ball").activeSelf);
        Assert.Equal("ball 0", Find<SpriteRenderer>("Ball").sprite.name);
    }

    [Fact]
    public void PurchaseWithARefusedReceiptGrantsNothing()
    {
        Start();
        const string removeAds = "com.emotion.spaceballdunk.removeads";
        UnityPurchasing.Receipts[removeAds] = "forged";
        // A receipt the game refuses leaves ads on and the Restore button shown.
        UnityPurchasing.DeliverPurchase(removeAds);
        Run("wait 0.1");
        Assert.False(AdsManager.IsRemoveAdsPurchased);
        Assert.True(Find("Restore").activeSelf);
    }

    [Fact]
    public void SkippedAdEndsTheGame()
    {
        Start();
        Run("click Play");
        Catch();
        Throw();
        Run("enter GameOver");
        // With the next ad skipped, Watch ends in the game over menu instead of a revive.
        Advertisement.SkipNext = true;
        Run("click Watch", "wait 0.1");
        Assert.True(Find("GameOverMenu").activeSelf);
    }

    [Fact]
    public void LeaderboardShowsThePlayerBelowTheListInTheOwnRow()
    {
        WriteFacebookAccounts();
        Start(facebook: "1001");
        // Eleven other scores of 100 to 110 sit above the player's 2, so the player is 12th.
        for (int i = 0; i < 11; i++)
        {
            var score = Kii.Bucket("Leaderboard").NewKiiObject();
            score["facebookId"] = "90" + i;
            score["score"] = 100 + i;
            score.Save(null);
        }
        Run("click Login", "wait 0.3");
        PlayRound(1);
        Run("click OpenLeaderboard", "wait 0.3");
        // Only ten rows show, topped by 110, so the player appears in the separate Me row with
        // rank 12.
        Assert.Equal("110", Find<Text>("Row 1/Score").text);
        Assert.True(Find("Row 10").activeSelf);
        Assert.True(Find("Leaderboard/Me").activeSelf);
        Assert.Equal(new[] { "12", "2", "Me" }, new[] { "Rank", "Score", "Name" }.Select(t => Find<Text>("Leaderboard/Me/" + t).text));
    }

    [Fact]
    public void LeaderboardWithoutFacebookOpensTheLoginMessage()
    {
        Start();
        // Without Facebook, the leaderboard opens the login message instead. The two data calls
        // still reach their callbacks once each, so calls ends at 2.
        Run("click OpenLeaderboard");
        Assert.True(Find("LoginMessage").activeSelf);
        Assert.False(Find("UI/Leaderboard").activeSelf);
        int calls = 0;
        KiiManager.Instance.GetLeaderboard((users, me) => calls++);
        KiiManager.Instance.GetHighScore(score => calls++);
        Run("wait 0.1");
        Assert.Equal(2, calls);
    }

    [Fact]
    public void CancelledFacebookLoginKeepsTheButton()
    {
        Start();
        // Start was given no Facebook id, so the login does not complete and the button stays.
        Run("click Login", "wait 0.1");
        Assert.True(Find("MainMenu/Login").activeSelf);
        Assert.False(Find("LoadingMenu").activeSelf);
        Assert.False(KiiManager.Instance.IsFacebook);
    }

    [Fact]
    public void FacebookAccountOfAnotherUserMovesThereAndMergesTheData()
    {
        WriteFacebookAccounts();
        // Device 1 links id 1001, scores 2, gets 75 stars from three ads and spends 50 on Skin 1,
        // leaving 25.
        Start("device-1", "1001");
        Run("click Login", "wait 0.3");
        PlayRound(1);
        for (int i = 0; i < 3; i++)
            Run("click OpenStarShop", "click WatchAd", "wait 0.1", "click StarShop/Close");
        Run("click OpenSkins", "click \"Skin 1\"", "wait 0.1");
        Start("device-2", "1001");
        // Device 2 earns 25 stars of its own and then logs in with the same id. It becomes device
        // 1, and 25 + 25 gives 50 stars, with the skin and the best score of 2 carried over.
        Run("click OpenStarShop", "click WatchAd", "wait 0.1", "click Close", "click Login", "wait 0.3");
        Assert.Equal("device-1", KiiUser.CurrentUser.Username);
        Assert.Equal(50, Stars);
        Assert.Equal(50, CloudData("device-1").Stars);
        Assert.Equal(new[] { 0, 1 }, CloudData("device-1").Balls);
        Assert.Equal("2", Find<Text>("MainMenu/Best").text);
        Assert.False(Find("MainMenu/Login").activeSelf);
    }

    /// <summary>Makes the next basket the special one of that index.</summary>
    void NextSpecial(int index)
    {
        // A break score of -1 lets special baskets come from the start, a chance of 100 makes the
        // next one special, and the array shrinks to the chosen entry.
        SetField(Game, "_specialBasketsBreakScore", -1);
        SetField(Game, "_specialBasketProbability", 100f);
        SetField(Game, "_SpecialBaskets", new[] { ((LeftRightBasket[])Field(Game, "_SpecialBaskets"))[index] });
    }

    [Fact]
    public void MovingBasketPlacesItsDotsBesideIt()
    {
        Start();
        NextSpecial(0);
        Run("click Play");
        Catch();
        // The moving basket's dots sit 1.5 above it and within one unit to either side.
        var basket = Find("Basket 2").transform.position;
        var dots = Find("Dots(Clone)").transform.position;
        Assert.Equal(basket.y + 1.5f, dots.y, 3);
        Assert.InRange(dots.x - basket.x, -1f, 1f);
    }

    [Fact]
    public void LaserDissolvesTheBallOnlyWhileOn()
    {
        Start();
        NextSpecial(1);
        Run("click Play");
        Catch();
        Throw();
        // Run returns what the script printed; 2.9 s in, the laser is off and the ball passes with
        // no contact.
        Assert.Equal("no contact", Run("wait 2.9", "enter Laser(Clone)").Trim());
        Run("wait 2.5");
        Throw();
        // Entered while on, the laser dissolves the ball within 0.6 s and the ad is offered; the
        // revive puts back the default material.
        Run("enter Laser(Clone)", "wait 0.6");
        Assert.True(Find("WatchAdsMenu").activeSelf);
        Assert.Equal("dissolve", Find<SpriteRenderer>("Ball").material.name);
        Run("click Watch", "wait 0.1");
        Assert.Equal("default", Find<SpriteRenderer>("Ball").material.name);
    }

    [Fact]
    public void AlienGrabsTheBallAndAReviveRestoresIt()
    {
        Start();
        NextSpecial(2);
        Run("click Play");
        Catch();
        Throw();
        // The alien shrinks the ball below half size within 0.7 s, and the revive restores full
        // scale.
        Run("enter Alien(Clone)", "wait 0.7");
        Assert.True(Find("WatchAdsMenu").activeSelf);
        Assert.True(Find("Ball").transform.localScale.x < 0.5f);
        Run("click Watch", "wait 0.1");
        Assert.Equal(Vector3.one, Find("Ball").transform.localScale);
    }
}

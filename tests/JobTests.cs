/*
 * Plays the game end to end through the GameTest helpers. Start launches it, optionally as a given
 * device and Facebook id or after a setup action, and Run feeds it scripted input such as clicks,
 * touches, trigger events and waits. The asserts then read scene objects, saved data, the cloud
 * file and the log. Calling Start again inside a test relaunches the game on the same data, which
 * is how the tests check what a session keeps. Catch, Throw and PlayRound stand for whole moves
 * and rounds, so each test reads as the steps a player takes.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using KiiCorp.Cloud.Storage;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of the game, run through the player.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Store id of the ad removal product; a receipt for it present at launch is what turns ads off
    /// in the purchase test below.
    /// </summary>
    const string RemoveAdsId = "com.emotion.spaceballdunk.removeads";

    [Fact]
    public void StartUpRegistersThenLogsInAndLoadsTheSavedData()
    {
        Start();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("device-1", KiiUser.CurrentUser.Username);
        // The ad adds 25 stars, and the short wait gives the sync time to write them to the cloud
        // before the local prefs are removed.
        Run("click OpenStarShop", "click WatchAd", "wait 0.1");
        // With the local prefs file gone, the 25 stars after the relaunch can only come from the
        // cloud. The single entry in Users shows that the launch logged in to the existing account
        // instead of registering again.
        File.Delete(Path.Combine(DataDir, "prefs-device-1.json"));
        Start();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Single(Cloud.GetProperty("Users").EnumerateArray());
        Assert.Equal(25, Stars);
    }

    [Fact]
    public void PlayStartsTheRoundWithTutorialAndInGameMusic()
    {
        Start();
        Assert.Equal("menu music", Find<AudioSource>("Music").clip.name);
        // Play swaps the music clip and shows the tutorial over the HUD; any touch-down then hides
        // the tutorial.
        Run("click Play");
        Assert.True(Find("HUD").activeSelf);
        Assert.False(Find("MainMenu").activeSelf);
        Assert.True(Find("Tutorial").activeSelf);
        Assert.Equal("game music", Find<AudioSource>("Music").clip.name);
        Assert.True(Find<AudioSource>("Music").isPlaying);
        Run("down 540 960");
        Assert.False(Find("Tutorial").activeSelf);
    }

    [Fact]
    public void DragAimsWithDotsAndNetAndReleaseThrowsTheBall()
    {
        Start();
        // Presses at 540,960 and moves 100 right and 400 down in screen coordinates. The asserts
        // expect ten aiming dots, a stretched net and a tilted basket, and on release a throw the
        // opposite way, up and to the left.
        Run("click Play", "down 540 960", "move 640 560");
        var dots = Engine.Objects.Where(g => g.name == "Dot(Clone)").Select(g => g.GetComponent<SpriteRenderer>()).ToList();
        Assert.Equal(10, dots.Count);
        Assert.All(dots, d => Assert.True(d.enabled));
        Assert.True(Find("Basket 0/Net").transform.localScale.y > 1);
        Assert.NotEqual(0f, Find("Basket 0").transform.eulerAngles.z);
        // Release hides every dot again and puts the net back to its rest scale.
        Run("up", "wait 0.1");
        var body = Find<Rigidbody2D>("Ball");
        Assert.True(Find("Ball").activeSelf);
        Assert.True(body.velocity.y > 0 && body.velocity.x < 0);
        Assert.All(dots, d => Assert.False(d.enabled));
        Assert.Equal(Vector3.one, Find("Basket 0/Net").transform.localScale);
    }

    [Fact]
    public void CatchScoresAndTheNextBasketSpawnsAboveOnTheOtherSide()
    {
        Start();
        Run("click Play");
        // A first perfect catch is worth 2, and Basket 0 is destroyed.
        Catch();
        Assert.Equal(2, Game.Score);
        Assert.Equal("2", Find<Text>("HUD/Score").text);
        Assert.Equal("+2", Find<Text>("Score Popup Text").text);
        Assert.Null(GameObject.Find("Basket 0"));
        // The new basket is named Basket 2; it must sit left of centre and at least 3.5 units up.
        var next = Find("Basket 2").transform.position;
        Assert.True(next.x < 0 && next.y >= 3.5f);
        float cameraY = Camera.main.transform.position.y;
        // The camera must have climbed within 0.3 s of the next throw.
        Throw();
        Run("wait 0.3");
        Assert.True(Camera.main.transform.position.y > cameraY);
        // A second perfect catch in a row is worth 3, so 2 + 3 gives 5, and Basket 3 spawns.
        Run("hit \"Basket 2/Net\"");
        Assert.Equal(5, Game.Score);
        Assert.NotNull(Find("Basket 3"));
    }

    [Fact]
    public void LossRevivesAtOnceBeforeTheFirstCatchThenOffersTheAd()
    {
        Start();
        Run("click Play");
        // A loss before any catch revives at once: no ad offer, the ball hidden and Basket 0 still
        // active.
        Throw();
        Run("enter GameOver");
        Assert.False(Find("WatchAdsMenu").activeSelf);
        Assert.False(Find("Ball").activeSelf);
        Assert.True(Find<Basket>("Basket 0").IsActive);
        // After a catch, the next loss offers the ad, and watching it revives with every menu
        // closed.
        Catch();
        Throw();
        Run("enter GameOver");
        Assert.True(Find("WatchAdsMenu").activeSelf);
        Run("click Watch", "wait 0.1");
        Assert.False(Find("WatchAdsMenu").activeSelf);
        Assert.False(Find("GameOverMenu").activeSelf);
        Assert.False(Find("Ball").activeSelf);
        // A loss after the ad revive ends in the game over menu once 5.5 s have passed.
        Throw();
        Run("enter GameOver", "wait 5.5");
        Assert.True(Find("GameOverMenu").activeSelf);
    }

    [Fact]
    public void GameOverKeepsAndShowsTheHighScore()
    {
        Start();
        Run("click Play");
        Catch();
        Throw();
        // Closing the ad offer leads to the game over menu with a best of 2 and a logged
        // interstitial; the relaunch shows the same best on the main menu.
        Run("enter GameOver", "click WatchAdsMenu/Close");
        Assert.True(Find("GameOverMenu").activeSelf);
        Assert.Equal("2", Find<Text>("GameOverMenu/Best").text);
        Assert.Contains("interstitial shown", Log.ToString());
        Start();
        Assert.Equal("2", Find<Text>("MainMenu/Best").text);
    }

    [Fact]
    public void PauseResumeRetryAndMainMenu()
    {
        Start();
        // Pause stops input and music, and Resume brings both back.
        Run("click Play", "click Pause");
        Assert.True(Find("PauseMenu").activeSelf);
        Assert.False(GameManager.EnableInput);
        Assert.False(Find<AudioSource>("Music").isPlaying);
        Run("click Resume");
        Assert.True(GameManager.EnableInput);
        Assert.True(Find<AudioSource>("Music").isPlaying);
        // Kept before Retry so the assert after it can show that the retry leaves the same
        // KiiManager instance in place.
        var kii = KiiManager.Instance;
        Run("click Pause", "click PauseMenu/Retry", "wait 0.1");
        Assert.True(Find("HUD").activeSelf);
        Assert.False(Find("MainMenu").activeSelf);
        Assert.Same(kii, KiiManager.Instance);
        // After the pause command, the stored retry value must be 0.
        Run("pause");
        Assert.Equal(0, PlayerData.GetInt("retry"));
        Run("click Pause", "click PauseMenu/Menu", "wait 0.1");
        Assert.True(Find("MainMenu").activeSelf);
    }

    [Fact]
    public void StarPassedThroughFliesToTheHudAndCounts()
    {
        Start();
        // Raises the private star chance to 100 so the test can rely on a star appearing.
        SetField(Game, "_starProbability", 100f);
        Run("click Play");
        for (int i = 0; i < 3; i++)
            Catch();
        Assert.NotNull(((Basket)Field(Game, "_secondBasket")).OnDestroyBasket);
        Throw();
        var star = Find("Star(Clone)").transform;
        // Leaving the star's trigger collects it. The catch on the second basket and 1.5 s let it
        // fly, and it must end 0 to 5 units above the camera, with the HUD count at 1 and the HUD
        // star animating.
        Run("exit Star(Clone)", "hit \"" + ((Basket)Field(Game, "_secondBasket")).name + "/Net\"", "wait 1.5");
        Assert.InRange(star.position.y - Camera.main.transform.position.y, 0f, 5f);
        Assert.Equal(1, Stars);
        Assert.Equal("1", Find<Text>("HUD/Stars").text);
        Assert.True(Find<Animator>("HudStar").GetBool("collect"));
        // The collected star survives a game over and a relaunch.
        Throw();
        Run("enter GameOver", "click WatchAdsMenu/Close");
        Start();
        Assert.Equal(1, Stars);
    }

    [Fact]
    public void SkinBoughtWithStarsIsSelectedKeptAndSynced()
    {
        Start();
        // Two ads give 50 stars, and buying Skin 1 leaves 0, so that skin takes all 50.
        Run("click OpenStarShop", "click WatchAd", "wait 0.1", "click WatchAd", "wait 0.1", "click StarShop/Close", "click OpenSkins", "click \"Skin 1\"", "wait 0.1");
        Assert.Equal(0, Stars);
        var ball = Find<SpriteRenderer>("Ball").sprite;
        Assert.Equal("ball 1", ball.name);
        // The fake ball in the basket shares the chosen skin's texture.
        Assert.Same(ball.texture, Find<SpriteRenderer>("Basket 0/FakeBall").sprite.texture);
        Assert.True(Find("Skin 1/Selected").activeSelf);
        Assert.False(Find("Skin 0/Selected").activeSelf);
        // The unlocked balls reach the cloud as indices 0 and 1.
        Assert.Equal(new[] { 0, 1 }, CloudData("device-1").Balls);
        Start();
        Assert.Equal("ball 1", Find<SpriteRenderer>("Ball").sprite.name);
        // The chosen skin survives a relaunch, and an owned skin is reselected at no cost.
        Run("click OpenSkins", "click \"Skin 0\"");
        Assert.Equal("ball 0", Find<SpriteRenderer>("Ball").sprite.name);
        // Writes the count key of the unlock bool array by hand. After the relaunch, Skin 1 still
        // shows its ball while Skin 2 does not.
        PlayerData.SetInt("is_unlocked_arraycount_bool", 2);
        Start();
        Assert.True(Find("Skin 1/Ball").activeSelf);
        Assert.False(Find("Skin 2/Ball").activeSelf);
    }

    [Fact]
    public void WatchingAnAdGivesTwentyFiveStars()
    {
        Start();
        // Stars rise to 25 at once, but the cloud copy only rises after the wait.
        Run("click OpenStarShop", "click WatchAd");
        Assert.Equal(25, Stars);
        Run("wait 0.1");
        Assert.Equal(25, CloudData("device-1").Stars);
    }

    [Fact]
    public void PurchasesGoUnpaidAndARemoveAdsReceiptAtStartTurnsAdsOff()
    {
        Start();
        // Goes through a round and back to the menu before opening the shop. Buy ends with the
        // loading menu closed, its message left at purchasing .., and no stars granted.
        Run("click Play", "click Pause", "click PauseMenu/Menu", "wait 0.2", "click OpenStarShop", "click Buy");
        Assert.False(Find("LoadingMenu").activeSelf);
        Assert.Equal("purchasing ..", Find<Text>("LoadingMenu/Message").text);
        Assert.Equal(0, Stars);
        // The RemoveAds button alone grants nothing; only a receipt present at the next launch
        // turns ads off and disables the button.
        Run("click RemoveAds");
        Assert.False(AdsManager.IsRemoveAdsPurchased);
        Start(setup: () => UnityPurchasing.Receipts[RemoveAdsId] = "receipt");
        Assert.True(AdsManager.IsRemoveAdsPurchased);
        Assert.False(Find<Button>("RemoveAds").interactable);
    }

    [Fact]
    public void FacebookLoginLinksTheAccountAndPostsTheHighScore()
    {
        WriteFacebookAccounts();
        Start(facebook: "1001");
        // PlayRound(1) scores 2 here, which the login must post.
        PlayRound(1);
        // Logging in hides the button, links Facebook id 1001 to the first user, and writes a
        // leaderboard entry with that id and score 2.
        Run("click Login", "wait 0.3");
        Assert.False(Find("MainMenu/Login").activeSelf);
        Assert.True(KiiManager.Instance.IsFacebook);
        Assert.Equal("1001", Cloud.GetProperty("Users")[0].GetProperty("FacebookId").GetString());
        var posted = Cloud.GetProperty("Buckets").GetProperty("app/Leaderboard")[0].GetProperty("Value");
        Assert.Equal("1001", posted.GetProperty("facebookId").GetString());
        Assert.Equal(2, posted.GetProperty("score").GetInt32());
    }

    [Fact]
    public void ChangesMadeOfflineAreCachedAndAppliedAtTheNextSync()
    {
        Start();
        Run("click OpenStarShop", "click WatchAd", "wait 0.1");
        var cloud = Path.Combine(DataDir, "cloud.json");
        // A directory standing where cloud.json was keeps the cloud from being read or written
        // during the next launch.
        File.Move(cloud, cloud + ".away");
        Directory.CreateDirectory(cloud);
        Start();
        Run("click OpenStarShop", "click WatchAd", "wait 0.1");
        // The offline ad is held as a cached delta of 25.
        Assert.Equal(new[] { 25 }, PlayerData.GetIntArray("stars"));
        Directory.Delete(cloud);
        File.Move(cloud + ".away", cloud);
        // Back online, the launch applies the delta on top of the cloud's 25, giving 50, and
        // clears the cache.
        Start();
        Run("wait 0.1");
        Assert.Equal(50, CloudData("device-1").Stars);
        Assert.Empty(PlayerData.GetIntArray("stars"));
    }

    [Fact]
    public void LeaderboardShowsTheGlobalAndFriendsBoards()
    {
        WriteFacebookAccounts();
        Start("device-1", "1001");
        Run("click Login", "wait 0.3");
        PlayRound(1);
        Start("device-3", "1003");
        // Device 3 sees only Ann's 2, so id 1001 shows as Ann; with no score of its own, device 3
        // gets no Me row.
        Run("click Login", "wait 0.3", "click OpenLeaderboard", "wait 0.3");
        Assert.Equal(new[] { "1", "Ann", "2" }, new[] { Row(1, "Rank"), Row(1, "Name"), Row(1, "Score") });
        Assert.False(Find("Row 2").activeSelf);
        Assert.False(Find("Leaderboard/Me").activeSelf);
        Run("click Leaderboard/Close");
        // PlayRound scores 2, 5 and 9 for 1, 2 and 3, matching that many perfect catches in a row
        // (2, 2+3 and 2+3+4). Device 3 ends on 5, shown as Cy.
        PlayRound(2);
        Start("device-2", "1002");
        Run("click Login", "wait 0.3");
        // Device 2 tops the board with 9 and is named Me. The separate player row stays hidden
        // because the player is already in the list.
        PlayRound(3);
        Run("click OpenLeaderboard", "wait 0.3");
        // A local function, which C# lets the asserts above use before its declaration.
        string Row(int i, string part) => Find<Text>("Row " + i + "/" + part).text;
        Assert.Equal(new[] { "1", "Me", "9" }, new[] { Row(1, "Rank"), Row(1, "Name"), Row(1, "Score") });
        Assert.Equal(new[] { "2", "Cy", "5" }, new[] { Row(2, "Rank"), Row(2, "Name"), Row(2, "Score") });
        Assert.Equal(new[] { "3", "Ann", "2" }, new[] { Row(3, "Rank"), Row(3, "Name"), Row(3, "Score") });
        Assert.False(Find("Row 4").activeSelf);
        Assert.False(Find("Leaderboard/Me").activeSelf);
        // The friends board lists only Me and Ann, leaving Cy out, and ranks within itself, so Ann
        // is 2 here rather than 3.
        Run("click Friends");
        Assert.Equal(new[] { "Me", "Ann" }, new[] { Row(1, "Name"), Row(2, "Name") });
        Assert.Equal("2", Row(2, "Rank"));
        Assert.False(Find("Row 3").activeSelf);
    }

    [Fact]
    public void ShareSendsTheHighScoreWithTheAppLink()
    {
        Start();
        PlayRound(1);
        // The shared text carries the high score of 2 and ends with the store link, and a 512x512
        // image is attached.
        Run("click MainMenu/Share");
        Assert.Contains("share: I'm playing this cool game and I got 2 points", Log.ToString());
        Assert.Contains("details?id=com.example.ballgame | image 512x512", Log.ToString());
    }

    [Fact]
    public void SoundButtonMutesAndUnmutesAndIsKept()
    {
        Start();
        var music = Find<AudioSource>("Music");
        // The first click mutes, and the icon then shows sound on, the state a click would
        // restore.
        Run("click Sound");
        Assert.False(music.isPlaying);
        Assert.Equal("sound on icon", Find<Image>("Sound").sprite.name);
        Run("click Sound");
        Assert.True(music.isPlaying);
        Assert.Equal("sound off icon", Find<Image>("Sound").sprite.name);
        // Muted a third time, the state outlasts the relaunch.
        Run("click Sound");
        Start();
        Assert.False(Find<AudioSource>("Music").isPlaying);
        Assert.Equal("sound on icon", Find<Image>("Sound").sprite.name);
        // After unmuting, a catch plays the score effect while the game music stays on.
        Run("click Sound", "click Play");
        Catch();
        Assert.Equal("score", Find<AudioSource>("Sfx").clip.name);
        Assert.Equal("game music", Find<AudioSource>("Music").clip.name);
    }

    [Fact]
    public void RoundIsReportedToAnalytics()
    {
        Start();
        // The first launch logs a Facebook user line and the second a plain user line for the same
        // device.
        Assert.Contains("analytics: device-1 Facebook user", Log.ToString());
        Start();
        Assert.Contains("analytics: device-1 user", Log.ToString());
        Run("click Play");
        Catch();
        Throw();
        // Retry starts a second round whose catch, 2 s wait and loss produce the last Game Play
        // Time event, which must fall between 2 and 4 s.
        Run("enter GameOver", "click WatchAdsMenu/Close", "click GameOverMenu/Retry", "wait 0.1");
        Catch();
        Run("wait 2");
        Throw();
        Run("enter GameOver", "click WatchAdsMenu/Close");
        // Takes the number from the last play-time event and parses it with the invariant culture
        // so the decimal point reads the same on every machine.
        var playTime = Regex.Matches(Log.ToString(), @"Game Play Time \{Play Time: ([\d.]+)\}").Last().Groups[1].Value;
        Assert.InRange(float.Parse(playTime, CultureInfo.InvariantCulture), 2f, 4f);
        // The level stats of that round: one normal basket, no moving one, no stars and a score of
        // 2.
        Assert.Contains("analytics: Level stats {Normal Baskets: 1, Special Moving Basket: 0", Log.ToString());
        Assert.Contains("Stars Collected: 0, Score: 2}", Log.ToString());
    }

    [Fact]
    public void TogglesMoveTheKnobAndKeepTheirState()
    {
        Start();
        // Turning the slider on moves the knob to x 50 and logs the state; turning it off moves
        // the knob to -50.
        Run("click SliderToggle");
        Assert.Equal(50f, Find("Knob").transform.position.x);
        Assert.Contains("slider toggle True", Log.ToString());
        Run("click SliderToggle");
        Assert.Equal(-50f, Find("Knob").transform.position.x);
        Run("click SpecialToggle");
        Assert.True(Find<Animator>("SpecialToggle").GetBool("On"));
        // The special toggle's on state survives the relaunch.
        Start();
        Assert.True(Find<SpecialToggle>("SpecialToggle").IsOn);
    }

    [Fact]
    public void BackgroundMovesWithTheCameraAndOnItsOwn()
    {
        Start();
        var moon = Find("Moon").transform.position;
        Run("click Play");
        Catch();
        Throw();
        Run("wait 0.4");
        float cameraY = Camera.main.transform.position.y;
        // With the camera at height y, Planets must sit at 3 - 0.5 y, moving at half the camera's
        // pace: y = 4 puts them at 1.
        Assert.Equal(3 - 0.5f * cameraY, Find("Planets").transform.localPosition.y, 3);
        // The moon has moved on its own, and the satellite has left x = 1 while staying within
        // half a unit of it.
        Assert.NotEqual(moon, Find("Moon").transform.position);
        Assert.InRange(Find("Satellite").transform.position.x, 0.5f, 1.5f);
        Assert.NotEqual(1f, Find("Satellite").transform.position.x);
        Assert.InRange(Find<Animator>("Twinkles").GetFloat("speed"), 0.1f, 1f);
        // After six more seconds the comet has left the origin.
        Run("wait 6");
        Assert.NotEqual(Vector3.zero, Find("Comet").transform.position);
    }

    [Fact]
    public void ScreenAndInterfaceEffects()
    {
        Start();
        // At the default screen the camera size is 5 and the mid line sits at x = -1.
        Assert.Equal(5f, Camera.main.orthographicSize);
        Assert.Equal(-1f, Find("MidLine").transform.position.x);
        var glow = Find<TextMeshProUGUI>("Title").fontMaterial;
        float before = glow.GetFloat(ShaderUtilities.ID_GlowPower);
        // call runs the named method on the named object with the given word. Opening, closing and
        // reopening the loading menu leaves its dots running, so one second adds one dot, while
        // the title glow changes meanwhile.
        Run("call LoadingMenu OpenMenu wait", "call LoadingMenu CloseMenu", "call LoadingMenu OpenMenu again");
        var dots = Find<Text>("LoadingMenu/Dots").text;
        Run("wait 1");
        Assert.NotEqual(before, glow.GetFloat(ShaderUtilities.ID_GlowPower));
        Assert.Equal(dots + ".", Find<Text>("LoadingMenu/Dots").text);
        // Finishing the tutorial animation hides it, Progress 0.5 fills the bar halfway, and the
        // space key saves screenshot1.png.
        Run("click Play", "call Tutorial FinishAnim", "call Progress Progress 0.5", "key space");
        Assert.False(Find("Tutorial").activeSelf);
        Assert.Equal(0.5f, Find<Image>("Bar").fillAmount);
        Assert.Contains("screenshot: screenshot1.png", Log.ToString());
        // A 1080x2340 screen sets the size to 5 * 0.5 * 2340 / 1080, about 5.417, checked to three
        // decimals.
        Start(setup: () => Environment.SetEnvironmentVariable("SCREEN", "1080x2340"));
        Assert.Equal(5 * 0.5f * 2340 / 1080, Camera.main.orthographicSize, 3);
    }
}

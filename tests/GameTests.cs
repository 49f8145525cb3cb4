using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine's state is static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the game through the example's scene and commands, as a player would
public class GameTests
{
    /// <summary>
    /// Collects everything written to the console: sounds, URLs, ad and store messages, all of
    /// which the tests search.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Saved prefs are static in memory and outlive a test, so a leftover CurrentLevel or sfx
        // setting would leak into the next test.
        PlayerPrefs.DeleteAll();
        GlobalVariables.IsGamePlaying = false;
        // A fixed seed makes every random choice in the game the same on each run.
        UnityEngine.Random.InitState(1);
        Console.SetOut(output);
    }

    static GameUI UI => GameController.Instance.GameUI;

    static Transform Tower => GameObject.Find("Tower").transform;

    /// <summary>
    /// Takes the number after "angle " in the status line; for "... | layers 12 | angle 0" it gives
    /// 0.
    /// </summary>
    static int Angle => int.Parse(Game.Status().Split("angle ")[1]);

    /// <summary>
    /// Splitting on the text gives one more piece than there are matches: "a Sound: x Sound: y"
    /// splits into 3 pieces, so the count is 2.
    /// </summary>
    int Count(string text) => output.ToString().Split(text).Length - 1;

    // Fires when, at the tower's present speed, the ball will meet the lowest layer within 5 degrees of aim or aim + 180
    static void Shoot(int aim)
    {
        // Two readings 0.02 s apart give the tower's step per tick, which is needed to project
        // where it will be when the ball arrives.
        int now = Angle, before;
        do
        {
            before = now;
            Game.Run("wait 0.02");
            now = Angle;
        }
        while ((now + (now - before + 360) % 360 * 27 - aim + 365) % 180 > 10);
        Game.Run("tap");
        // Gives the ball time to land before the next shot or assertion.
        Game.Run("wait 0.6");
    }

    static void Lose()
    {
        // Gives up after 10 shots, so a test cannot loop forever if the tower never fails.
        for (int i = 0; i < 10 && !Game.Status().Contains("Failed!"); i++)
        {
            Shoot(0);
        }
    }

    // A new launch of the app: the store is set up again, and restores from its receipts
    static void Relaunch(params string[] args)
    {
        // Nulling the private static store controller makes the next Launch set the store up
        // again, as a fresh app start would.
        typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Game.Launch(args);
    }

    /// <summary>
    /// Counts the delegates subscribed to the rewarded video's closed event; GetInvocationList
    /// gives one entry per subscription.
    /// </summary>
    static int RewardedVideoHandlers => ((Delegate)typeof(GoogleMobileAds.Api.RewardBasedVideoAd).GetField("OnAdClosed", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GoogleMobileAds.Api.RewardBasedVideoAd.Instance)).GetInvocationList().Length;

    static void Play()
    {
        Game.Run("play");
        // Taps made within 0.3 s of play are ignored, as the next test shows.
        Game.Run("wait 0.3");
    }

    [Fact]
    public void StartShowsTheHomePanelTheLevelAndATurningTowerOfAlternatingLayers()
    {
        PlayerPrefs.SetInt("CurrentLevel", 3);
        // Starting from 0 proves it is Launch that sets NeverSleep.
        Screen.sleepTimeout = 0;
        Game.Launch();

        // Level 3 starts with 12 layers and level 1 with 10, so a level has nine more layers than
        // its number.
        Assert.Equal("status: Level: 3 | home, links | layers 12 | angle 0", Game.Status());
        Material[] layerMaterials = Enumerable.Range(0, 12).Select(i => Tower.GetChild(i).GetComponent<Renderer>().material).ToArray();
        Assert.NotEqual(layerMaterials[0], layerMaterials[1]);
        // Layer i uses material i % 2, so the two materials alternate up the whole tower.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => layerMaterials[i % 2]), layerMaterials);
        Assert.Contains(layerMaterials[1], GameController.Instance.materials);
        Assert.Equal(Color.red, Tower.GetChild(0).Find("SideBack").GetComponent<Renderer>().material.color);
        Assert.NotEqual(new Color(), GameObject.Find("PlaneBackground").GetComponent<Renderer>().material.color);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

        // An unknown command prints the list of commands.
        Game.Run("xyz");
        Assert.Contains("commands: tap, hold S, wait S, play, revive", output.ToString());
        Game.Run("wait 1");
        Assert.NotEqual(0, Angle);
    }

    [Fact]
    public void PlayHidesThePanelsAndAllowsFiringAfterADelay()
    {
        Game.Launch();
        Game.Run("play");
        Game.Run("tap");
        Assert.StartsWith("status: Level: 1 |  | layers 10", Game.Status());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Ball>());

        Game.Run("wait 0.3");
        Game.Run("tap");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Ball>());
    }

    [Fact]
    public void FireShootsAtMostOneBallEvery015Seconds()
    {
        Game.Launch();
        Play();
        // At one ball per 0.15 s, holding for 0.4 s fires at 0, 0.15 and 0.30, which makes 3
        // balls.
        Game.Run("hold 0.4");
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<Ball>().Length);
    }

    [Fact]
    public void HitLayersFallAwayAndClearingTheTowerWinsTheNextLevelWithOneMoreLayer()
    {
        Game.Launch();
        Play();
        Shoot(90);
        Assert.Equal(1.25f, Tower.GetChild(0).position.y);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ParticleSystem>());
        // ParticleSystem.Play keeps the effect alive for 1 s, so after this wait it is gone.
        Game.Run("wait 1");
        Assert.Null(UnityEngine.Object.FindObjectOfType<ParticleSystem>());

        for (int i = 1; i < 10; i++)
        {
            Shoot(90);
        }
        Assert.Contains("| gameover Cleared! next, links | layers 0", Game.Status());
        // One hit sound for each of the 10 layers of level 1.
        Assert.Equal(10, Count("Sound: Hit"));
        Assert.Equal(1, Count("Sound: Win"));

        Game.Run("next");
        Assert.StartsWith("status: Level: 2 |  | layers 11", Game.Status());
    }

    [Fact]
    public void RedSideLosesTheLevelReviveGoesOnOnceRestartAndHomeReload()
    {
        Game.Launch();
        Play();
        Lose();
        Assert.Contains("| gameover Failed! restart revive, links |", Game.Status());
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Rigidbody>(), body => body.velocity.z < 0);
        Assert.Equal(1, Count("Sound: Lose"));

        int layers = Tower.childCount;
        Game.Run("revive");
        Assert.DoesNotContain("gameover", Game.Status());
        Game.Run("wait 0.3");
        Shoot(90);
        // The revived game keeps the tower as it was, so one hit removes exactly one layer.
        Assert.Equal(layers - 1, Tower.childCount);
        Lose();
        // The revive option is gone after the second failure, so a level can be revived only once.
        Assert.Contains("| gameover Failed! restart, links |", Game.Status());

        Game.Run("restart");
        Assert.Equal("status: Level: 1 |  | layers 10 | angle 0", Game.Status());
        Game.Run("home");
        Assert.Equal("status: Level: 1 | home, links | layers 10 | angle 0", Game.Status());
    }

    [Fact]
    public void AndroidShowsTheBannerAndTheInterstitialAndRevivesThroughTheRewardedVideo()
    {
        Game.Launch("--platform", "Android");
        Assert.Equal(1, Count("Ad: banner shows at the Bottom"));
        Assert.Equal(Color.white, UI.reviveButton.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().color);

        Play();
        Lose();
        // Only requires that the interstitial was requested at least once; the interstitial itself
        // must show exactly once.
        Assert.NotEqual(0, Count("adMobInterstitial: requested"));
        Assert.Equal(1, Count("Ad: interstitial shows"));
        Game.Run("revive");
        Assert.Equal(1, Count("Ad: rewarded video plays"));
        Assert.DoesNotContain("gameover", Game.Status());

        Game.Run("wait 0.3");
        Lose();
        Assert.Contains("| gameover Failed! restart, links |", Game.Status());
    }

    [Fact]
    public void SfxToggleMutesTheSoundsAndIsKeptAcrossReloads()
    {
        Game.Launch();
        Game.Run("sfx");
        Play();
        Shoot(90);
        Assert.DoesNotContain("Sound:", output.ToString());

        Game.Run("restart");
        Assert.True(UI.sfxToggle.isOn);
        Game.Run("sfx");
        Shoot(90);
        Assert.Equal(1, Count("Sound: Hit"));

        UnityEngine.Object.FindObjectOfType<AudioManager>().Play("Boom");
        Assert.Contains("Warning: Sound: Boom not found!", output.ToString());
    }

    [Fact]
    public void RemoveAdsIsDeclinedByTheStoreAndTheAdsStay()
    {
        Game.Launch("--platform", "Android");
        Game.Run("removeads");
        Assert.Contains("PurchaseFailureReason: PaymentDeclined", output.ToString());
        Assert.False(GameController.Instance.IsAdRemovedPaid);
        Assert.True(UI.adRemoveButton.gameObject.activeSelf);
        Assert.Equal(0, Count("Ad: banner hidden"));
    }

    [Fact]
    public void ApprovedRemoveAdsHidesTheAdsAndIsRestoredOnADuplicateAndAtLaunch()
    {
        UnityPurchasing.ApprovePayments = true;
        try
        {
            // Relaunch rather than Launch, so the store built by an earlier test with declining
            // payments is not reused.
            Relaunch("--platform", "Android");
            Game.Run("removeads");
            Assert.Contains("ProcessPurchase: PASS", output.ToString());
            Assert.True(GameController.Instance.IsAdRemovedPaid);
            Assert.False(UI.adRemoveButton.gameObject.activeSelf);
            Assert.Equal(1, Count("Ad: banner shows at the Bottom"));
            Assert.Equal(1, Count("Ad: banner hidden"));
            int handlers = RewardedVideoHandlers;
            // Restarting must not subscribe the rewarded video handler a second time.
            Game.Run("restart");
            Assert.Equal(handlers, RewardedVideoHandlers);

            // With the saved flag wiped, the store's duplicate-transaction answer is what keeps
            // the ad removal paid.
            PlayerPrefs.DeleteAll();
            Game.Run("removeads");
            Assert.Contains("PurchaseFailureReason: DuplicateTransaction", output.ToString());
            Assert.True(GameController.Instance.IsAdRemovedPaid);

            PlayerPrefs.DeleteAll();
            Relaunch();
            Assert.Contains("RestoreAdRemove: Restore success.", output.ToString());
            Assert.True(GameController.Instance.IsAdRemovedPaid);
            Assert.False(UI.adRemoveButton.gameObject.activeSelf);
        }
        finally
        {
            // The approval flag is static, so it is reset even if an assertion fails; the other
            // tests expect declines.
            UnityPurchasing.ApprovePayments = false;
        }
    }

    [Fact]
    public void RestorePurchasesRunsOnlyOnApplePlatforms()
    {
        Game.Launch();
        Game.Run("restore");
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = WindowsEditor", output.ToString());

        Game.Launch("--platform", "IPhonePlayer");
        Game.Run("restore");
        Assert.Contains("RestorePurchases continuing: True", output.ToString());
    }

    [Fact]
    public void LinksOpenTheAppWhenInstalledElseTheWebOnAndroidOnly()
    {
        Game.Launch("--platform", "Android", "--installed", "com.facebook.katana");
        Game.Run("facebook");
        Game.Run("twitter");
        Assert.Contains("OpenURL: fb://page/100000000000000", output.ToString());
        Assert.Contains("OpenURL: https://twitter.com/ExampleStudioDev", output.ToString());

        // A second launch in the same test: the transcript is not cleared, so the count below
        // covers the URLs from both launches.
        Game.Launch();
        Game.Run("instagram");
        Game.Run("website");
        Game.Run("rate");
        Assert.Equal(4, Count("OpenURL: "));
        Assert.Contains("OpenURL: http://examplestudio.example/", output.ToString());
        Assert.Contains("OpenURL: market://details?id=com.examplestudio.cannonballs3d", output.ToString());
    }
}

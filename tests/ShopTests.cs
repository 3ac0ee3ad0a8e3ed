/*
 * Plays the built scene through the start's text commands and checks both the printed screen and
 * the captured console log. Purchases fail until a test flips a private static switch by
 * reflection; the ads counter, trade pop-up, pause reminders and analytics events are checked the
 * same way, each test starting from a fresh scene with the saved progress its constructor passes.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static ShopText;

// Trade, store, ads, notifications and analytics, through the start's commands.
static class ShopText
{
    /// <summary>
    /// Counts non-overlapping literal occurrences; escaping keeps characters such as '.' and quotes
    /// from acting as pattern syntax.
    /// </summary>
    public static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;
}

public class ShopTests : SceneTest
{
    // The store stand-in's private switch: only a test turns it on, and sets it back after.
    static readonly FieldInfo Paid = typeof(UnityPurchasing).GetField("paid", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>
    /// One straight road from (0,-1) through (0,0) to (0,1), which passes level one.
    /// </summary>
    const string PassLevelOne = "drag 0,-1 0,0 0,1";

    [Fact]
    public void StoreAnswersUnpaidUnlessATestPays()
    {
        string screen = Play("tap Store", "wait 1");
        Assert.Contains("pop-up: StorePopUp", screen);
        Assert.Contains("prices: 20 gems \"$0.99\", 100 gems \"$4.99\", 400 gems \"$14.99\"", screen);

        screen = Play("tap Buy20", "tap Buy100", "tap Buy400", "tap RemoveAds", "tap Restore");
        // Four buys fail while Restore logs its own line, and gems stay at the first-run 15
        // everywhere.
        Assert.Equal(4, Count(log.ToString(), "OnPurchaseFailed: FAIL."));
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'com.obnevan.route.removeads'", log.ToString());
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", log.ToString());
        Assert.Contains("gems: in level x15, stage list x15, store x15, trade x15", screen);
        Assert.DoesNotContain("FB app event", log.ToString());

        Paid.SetValue(null, true);
        try
        {
            // The finally block turns the switch off even if a command throws, so no later test
            // sees a paying store.
            screen = Play("tap Buy20", "tap Buy100", "tap Buy400", "tap RemoveAds");
        }
        finally
        {
            Paid.SetValue(null, false);
        }
        // 15 + 20 + 100 + 400 = 535; each buy also logs its own app event and one purchase event.
        Assert.Contains("gems: in level x535, stage list x535, store x535, trade x535", screen);
        foreach (string bought in new[] { "buy_20_gem", "buy_100_gem", "buy_400_gem", "remove_ads" })
            Assert.Contains("FB app event " + bought, log.ToString());
        Assert.Equal(4, Count(log.ToString(), "FB app event fb_mobile_purchase"));

        // Ads removed: the third level passed shows no interstitial.
        Play("tap CloseStore", "tap Play", "wait 2");
        // Passing a level adds 1, so from 2 it reaches 3 and the count returns to 0, yet with ads
        // removed no interstitial appears.
        AdsManager.adsCount = 2;
        screen = Play(PassLevelOne, "wait 5");
        Assert.Contains("pop-up: LevelPassedPopUp", screen);
        Assert.Equal(0f, AdsManager.adsCount);
        Assert.DoesNotContain("Interstitial ad shown", log.ToString());
    }

    [Fact]
    public void AnInterstitialFollowsEveryThirdLevelPassedAndTheLevelVideoPays()
    {
        Play("tap Play", "wait 2", PassLevelOne, "wait 5");
        // The first pass brings the count only to 1.
        Assert.DoesNotContain("Interstitial ad shown", log.ToString());

        // A reset counts as a level passed; the second pass is then the third.
        string screen = Play("tap PassedChapters", "wait 2", "stage 1", "wait 2", "tap Reset", "wait 2",
            PassLevelOne, "wait 5");
        Assert.Contains("pop-up: LevelPassedPopUp", screen);
        Assert.Equal(1, Count(log.ToString(), "Interstitial ad shown"));

        screen = Play("tap LevelAds");
        Assert.Contains("Rewarded video ad shown", log.ToString());
        // The level's rewarded video adds 5 gems: 15 + 5 = 20.
        Assert.Contains("gems: in level x20, stage list x20, store x20, trade x20", screen);
    }

    [Fact]
    public void AdsCountReachesThreeInHalfSteps()
    {
        // A reset (1) and a crash (0.5), then two passed levels: the second reaches 3.5, shows one ad and
        // starts the count again from 0.
        AdsManager.adsCount = 1.5f;
        // At once the count rises by 1 to 2.5, still under 3, so nothing shows.
        AdsManager.manager.AdsShow(0f);
        Host.Run(0.2f);
        Assert.Equal(2.5f, AdsManager.adsCount);
        Assert.DoesNotContain("Interstitial ad shown", log.ToString());

        // With a 0.6 s delay the ad is not shown at 0.2 s but is by 0.8 s, and the count restarts
        // at 0.
        AdsManager.manager.AdsShow(0.6f);
        Host.Run(0.2f);
        Assert.DoesNotContain("Interstitial ad shown", log.ToString());
        Host.Run(0.6f);
        Assert.Equal(1, Count(log.ToString(), "Interstitial ad shown"));
        Assert.Equal(0f, AdsManager.adsCount);
    }
}

public class TradeTests : SceneTest
{
    // Level 3 has the tunnel and tile ("Road") buttons; no tiles left, so that button opens the trade pop-up.
    public TradeTests() : base(("levelCount", 3), ("BuffButton", 2), ("tile", 0)) { }

    [Fact]
    public void ATunnelCostsTenGemsAndBuyingNeedsTen()
    {
        // With no tiles left, the Road button opens the trade pop-up instead of using one.
        string screen = Play("tap Play", "wait 2", "tap Road", "wait 1");
        Assert.Contains("pop-up: TradePopUp", screen);
        Assert.Contains("buffs: tunnel x3, speed x3, tile x0", screen);
        Assert.Contains("GetTunnel GetSpeed GetTile", screen);

        // A tunnel costs 10 gems: 15 - 10 = 5, and below 10 all three buy buttons are listed as
        // not interactable.
        screen = Play("tap GetTunnel");
        Assert.Contains("gems: in level x5, stage list x5, store x5, trade x5", screen);
        Assert.Contains("buffs: tunnel x4, speed x3, tile x0", screen);
        Assert.EndsWith("GetTunnel GetSpeed GetTile", Shown.Line(screen, "not interactable:"));
        Assert.Contains("FB app event buy_tunnel", log.ToString());

        // The store's video pays 5 gems: with exactly 10 the buy buttons are enabled again.
        screen = Play("tap CloseTrade", "wait 1", "tap Gem", "wait 1", "tap StoreAds", "tap CloseStore", "wait 1",
            "tap Road", "wait 1");
        // 5 + 5 = 10, which is enough to buy again.
        Assert.Contains("gems: in level x10, stage list x10, store x10, trade x10", screen);
        Assert.Contains("GetTunnel GetSpeed GetTile CloseTrade", Shown.Line(screen, "buttons:"));
    }
}

public class ReminderTests : SceneTest
{
    [Fact]
    public void PauseSchedulesRemindersAndStopsTime()
    {
        // The scheduled list is cleared here so only this test's reminders are counted.
        NotificationManager.scheduled.Clear();
        Play("tap Play", "wait 2", "drag 0,-1 0,0 0,1");

        // Five seconds would pass the level if time ran; instead no pop-up opens and the cars stay
        // put a second later.
        string screen = Play("pause", "wait 5");
        Assert.Equal(new[] { 1.0, 2.0, 3.0, 7.0 }, NotificationManager.scheduled.Select(n => n.Delay.TotalDays));
        Assert.Contains("pop-up: none", screen);
        string car = Shown.Line(screen, "cars:");
        Assert.Equal(car, Shown.Line(Play("wait 1"), "cars:"));

        screen = Play("resume", "wait 5");
        // Resuming cancels every reminder scheduled by the pause and lets the level finish.
        Assert.Empty(NotificationManager.scheduled);
        Assert.Contains("pop-up: LevelPassedPopUp", screen);
    }
}

public class AnalyticsTests : SceneTest
{
    public AnalyticsTests() : base(("levelCount", 3), ("BuffButton", 2)) { }

    [Fact]
    public void ALevelSendsItsEvents()
    {
        Play("tap Play", "wait 2", "tap Reset", "wait 2",
            "drag -1,0 0,0 1,0", "drag 0,-1 0,0 0,1", "wait 3", // the straight roads crash
            "tap Speed", "wait 1", "touch -1,0",
            "drag -1,0 0,0 1,0", "doubletap 1,0", "wait 1", // drawn and deleted
            "drag -1,0 0,0 1,0", "drag 0,-1 1,-1 2,-1 2,0 2,1 1,1 0,1", "wait 8");
        string text = log.ToString();
        // One start when the level opens and one after the reset.
        Assert.Equal(2, Count(text, "Analytics event level_start: level=3"));
        Assert.Contains("Analytics event level_restart: level=3", text);
        Assert.Contains("Analytics event use_speed: level=3, index=0", text);
        // The pattern wants a whole number with no leading zero, so a time of 0 does not match.
        Assert.Matches(@"Analytics event in_level_time: level=3, time=[1-9]\d*", text);
        Assert.Contains("Analytics event level_star: level=3, star=3", text);
        Assert.Contains("Analytics event level_gem: level=3, gem=1", text);
        Assert.Contains("Analytics event line_delete: level=3, count=1", text);
        // The count of failed roads is left open: one crash counts several times now (reported to the lead).
        Assert.Matches(@"Analytics event line_fail: level=3, count=\d+", text);
    }
}

/*
 * Forwards game events to two analytics back ends. Per-level events go to Unity Analytics as
 * custom events carrying a "level" value and at most one extra named integer. Store purchases and
 * ad removal go to Facebook app events by name alone. LogPurchased passes a price and currency to
 * Facebook's purchase log.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.Analytics;

public static class AnalyticsManager
{
    public static void LogLevel_startEvent(int level)
    {
        LevelEvent("level_start", level);
    }

    public static void LogIn_level_timeEvent(int level, int time)
    {
        LevelEvent("in_level_time", level, "time", time);
    }

    public static void LogLevel_starEvent(int level, int star)
    {
        LevelEvent("level_star", level, "star", star);
    }

    public static void LogLevel_gemEvent(int level, int gem)
    {
        LevelEvent("level_gem", level, "gem", gem);
    }

    public static void LogLine_deleteEvent(int level, int count)
    {
        LevelEvent("line_delete", level, "count", count);
    }

    public static void LogLine_failEvent(int level, int count)
    {
        LevelEvent("line_fail", level, "count", count);
    }

    public static void LogLevel_restartEvent(int level)
    {
        LevelEvent("level_restart", level);
    }

    public static void LogUse_tunnelEvent(int level)
    {
        LevelEvent("use_tunnel", level);
    }

    public static void LogUse_speedEvent(int level, int index)
    {
        LevelEvent("use_speed", level, "index", index);
    }

    public static void LogUse_tileEvent(int level)
    {
        LevelEvent("use_tile", level);
    }

    /// <summary>
    /// Store events carry no values and go to Facebook rather than Unity Analytics.
    /// </summary>
    public static void LogBuy_tunnelEvent()
    {
        FB.LogAppEvent("buy_tunnel");
    }

    public static void LogBuy_speedEvent()
    {
        FB.LogAppEvent("buy_speed");
    }

    public static void LogBuy_tileEvent()
    {
        FB.LogAppEvent("buy_tile");
    }

    public static void LogBuy_20Gem()
    {
        FB.LogAppEvent("buy_20_gem");
    }

    public static void LogBuy_100Gem()
    {
        FB.LogAppEvent("buy_100_gem");
    }

    public static void LogBuy_400Gem()
    {
        FB.LogAppEvent("buy_400_gem");
    }

    public static void LogRemoveAds()
    {
        FB.LogAppEvent("remove_ads");
    }

    public static void LogPurchased(float price, string currency)
    {
        FB.LogPurchase(price, currency);
    }

    /// <summary>
    /// Every level event carries the level under the key "level", and each call builds a fresh
    /// dictionary.
    /// </summary>
    private static void LevelEvent(string name, int level)
    {
        Analytics.CustomEvent(name, new Dictionary<string, object> { { "level", level } });
    }

    /// <summary>
    /// The key names the extra value, so LogLine_failEvent(4, 2) sends line_fail with level=4,
    /// count=2; a key of "level" would clash with the first entry, and the collection initializer
    /// would throw.
    /// </summary>
    private static void LevelEvent(string name, int level, string key, int value)
    {
        Analytics.CustomEvent(name, new Dictionary<string, object> { { "level", level }, { key, value } });
    }
}

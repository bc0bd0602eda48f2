/*
 * Sends analytics events through PlatformUtils, including user-behaviour events that carry level,
 * coins and hearts when that logging is enabled.
 */
using UnityEngine;

public static class FirebaseAnalyticsUtil
{
    public static void SendEvent(string eventName, string json)
    {
        PlatformUtils.ReportEventByFireBase(eventName, json);
    }
    
    public static void recordUserBehavior(string eventName)
    {
        // Defaults the level to the currently displayed level.
        recordUserBehavior(eventName, LevelManager.Instance.GetDisplayLevel());
    }

    public static void recordUserBehavior(string eventName, int level)
    {
        if (!PlatformUtils.IsUserBehaviorLogEnable())
        {
            return;
        }
        var json = new SimpleJSON.JSONObject();

        // Packs the values as "level@coins@hearts", with -1 for infinite hearts, for example
        // "12@350@-1".
        var info = string.Format("{0}@{1}@{2}",
            level, 
            WalletManager.Instance.Coins, 
            WalletManager.Instance.IsHeartsInfinite() ? -1 : WalletManager.Instance.Hearts);
        json.Add("info",info);
            
        PlatformUtils.ReportEventByFireBase(eventName, json.ToString());
    }
    
}

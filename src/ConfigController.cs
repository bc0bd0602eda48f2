/*
 * Holds fixed coin and newbie values as constants and reads remote settings from a JSON string
 * supplied by PlatformUtils. Every getter calls GetTrigger, which parses the whole string again,
 * and falls back to a default when the string is empty, unparsable or lacks the key. The get-coins
 * dialog flag is stored locally in PlayerPrefs.
 */
using UnityEngine;
using SimpleJSON;

public class ConfigController : MonoBehaviour
{
    public const int CoinsOnPassLevel = 24;
    public const int CoinsOnWinVideoReward = 240;

	public const int CoinsOnShopVideoReward = 200;

    public const int AdFreeUserRewardEveryDay = 300;

    public const int NewbieLevelLimit1 = 4;
    public const int NewbieLevelLimit2 = 6;
    public const float AutoHintDelay = 10;

    public static bool ShouldOptimizeForNewbie()
    {
		return true;
    }

    public static bool ShouldShowGetCoinsDialog()
    {
        // An unset key reads as 0, so the dialog shows until SetGetCoinsDontShowAgain stores 1.
        return PlayerPrefs.GetInt("game_show_coin_dlg") != 1;
    }

    public static void SetGetCoinsDontShowAgain()
    {
        PlayerPrefs.SetInt("game_show_coin_dlg", 1);
        PlayerPrefs.Save();
    }

	/// <summary>
	/// 延迟加载提示广告时间
	/// </summary>
	/// <returns></returns>
	public static int GetDelayHintAdConfig ()
	{
		var trigger = GetTrigger("delay_hint_ad");
		if (trigger != null) {
			return trigger.AsInt;
		}
		return 0;
	}

    public static int GetLevelTime()
    {
        // Values of 30 or less fall back to 120: 30 gives 120 and 90 gives 90.
        var trigger = GetTrigger("level_time");
        if (trigger != null)
        {
			int levelSecond = trigger.AsInt;
			if (levelSecond > 30) {
				return levelSecond;
			}
        }
        return 120;
    }

    public static int GetPunishTime()
    {
        // A zero or negative penalty falls back to 30 seconds.
        var trigger = GetTrigger("punish_time");
        if (trigger != null)
        {
			int punishSecond = trigger.AsInt;
			if (punishSecond > 0) {
				return punishSecond;
			}
        }
        return 30;
    }

	public static int GetVerifyIAPEnabled()
	{
		return 0; // 默认关闭
	}

    /// <summary>
    /// Any parse exception is swallowed and yields null, which callers turn into their default.
    /// </summary>
    public static JSONNode GetTrigger(string key)
    {
        string configStr = PlatformUtils.getConfigString();
        JSONNode n = null;
        try
        {
            if (!string.IsNullOrEmpty(configStr))
            {
                n = JSON.Parse(configStr);
                n = n[key];
            }
		} catch {

		}
        return n;
    }

    public static int GetInterstialTestMode()
    {
        // interstial is a nested object. If the object exists but lacks a field, AsInt gives 0,
        // not the defaults of 60 or 1 used when the object is absent.
        var trigger = GetTrigger("interstial");
        if(trigger != null)
        {
            return trigger["test_mode"].AsInt;
        }
        return 0;
    }

    public static int GetInterstialInterval()
    {
        var trigger = GetTrigger("interstial");
        if (trigger != null)
        {
            return trigger["interval"].AsInt;
        }
        return 60;
    }

    public static int GetInterstialLevelTimes()
    {
        var trigger = GetTrigger("interstial");
        if (trigger != null)
        {
            return trigger["level_times"].AsInt;
        }
        return 1;
    }

    public static int GetChallengeTypeConfig()
    {
        var trigger = GetTrigger("challenge_type");
        if (trigger != null)
        {
            return trigger.AsInt;
        }
        return 0;
    }
}

/*
 * Persists player settings, flags, counters and timers through Unity PlayerPrefs. The generic
 * getters return the caller's default when a key is absent, and bools are stored as the ints 1 or
 * 0. Each feature method pairs with a getter or setter on one fixed key. Most setters call
 * PlayerPrefs.Save at once, while the generic setters and the two event counters leave saving to a
 * later Save. The no-ads, free-coins and super-bundle timers each store an absolute end timestamp:
 * an Add call extends it, and the time-left and IsIn methods compare it with the current
 * timestamp.
 */
using System;
using UnityEngine;
using Utils;

public static class CPlayerPrefs
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Checks HasKey first, so a missing key yields defaultValue rather than PlayerPrefs' own zero;
    /// GetFloat, GetString and GetBool follow the same pattern.
    /// </summary>
    public static int GetInt(string key, int defaultValue = 0)
    {
        return HasKey(key) ? PlayerPrefs.GetInt(key) : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static float GetFloat(string key, float defaultValue = 0.0f)
    {
        return HasKey(key) ? PlayerPrefs.GetFloat(key) : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    /// <summary>
    /// A missing key returns defaultValue, which is null unless the caller passes one.
    /// </summary>
    public static String GetString(string key, String defaultValue = null)
    {
        return HasKey(key) ? PlayerPrefs.GetString(key) : defaultValue;
    }

    public static void SetString(string key, String value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        // Only a stored 1 reads as true; any other stored int, such as 2 or -1, reads as false.
        return HasKey(key) ? 1 == PlayerPrefs.GetInt(key) : defaultValue;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Compared with the stored seen version; raising this constant makes the challenge badge count
    /// as new again until SetChallengeNewChangeRead stores the new value.
    /// </summary>
    public const int CHALLENGE_VERSION = 3;

    public static bool IsChallengeNewChange()
    {
        // An absent key counts as version 1, so with no key stored 3 > 1 and IsChallengeNewChange
        // returns true.
        var seenVersion = PlayerPrefs.GetInt("challenge_new_badge", 1);

        return CHALLENGE_VERSION > seenVersion;
    }

    public static void SetChallengeNewChangeRead()
    {
        PlayerPrefs.SetInt("challenge_new_badge", CHALLENGE_VERSION);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Seconds added per call to AddNoAdsEndTime.
    /// </summary>
    public const int NO_ADS_TIME_PER_VIDOE = 300; //5 mins per vidoe

    public static void AddNoAdsEndTime()
    {
        // Extends from the later of the stored end and now, so time stacks while a period is
        // active but expired time is not counted: end 1200 and now 1100 give 1500; end 1000 and
        // now 1100 give 1400.
        int recordEndTime = GetNoAdsEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        // if end time before current, use current
        if (currentTime > recordEndTime)
        {
            recordEndTime = currentTime;
        }

        PlayerPrefs.SetInt("no_ads_end_time", recordEndTime + NO_ADS_TIME_PER_VIDOE);
        PlayerPrefs.Save();
    }

    public static int GetNoAdsEndTime()
    {
        // 0 means no no-ads period was ever granted, which IsInNoAdsTime and GetNoAdsTimeLeft
        // treat as expired.
        return PlayerPrefs.GetInt("no_ads_end_time", 0);
    }

    public static String GetNoAdsTimeLeft()
    {
        int recordEndTime = GetNoAdsEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        if (currentTime > recordEndTime)
        {
            return ZERO_TIME_IN_MIN_SEC;
        }

        // Example: 125 seconds left gives 2 and 5, formatted "02:05"; minutes are not capped at
        // 59, so 3700 seconds gives "61:40".
        int timeLeft = recordEndTime - currentTime;
        int minLeft = Mathf.FloorToInt((float) timeLeft / 60);
        int secLeft = Mathf.FloorToInt(timeLeft - minLeft * 60);

        return String.Format("{0:00}:{1:00}", minLeft, secLeft);
    }

    public static bool IsInNoAdsTime()
    {
        int recordEndTime = GetNoAdsEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        // Strict comparison: at exactly the end timestamp the period counts as over.
        return recordEndTime > currentTime;
    }

    public static bool IsNoAdsFirstTime()
    {
        // Defaults to true, so a device that never stored this key counts as first time;
        // IsFirstTimePlay and IsFirstOpenShop follow the same pattern.
        return GetBool("no_ads_first_time", true);
    }

    public static void SetNoAdsFirstTime(bool isFirstTime)
    {
        CPlayerPrefs.SetBool("no_ads_first_time", isFirstTime);
        PlayerPrefs.Save();
    }


    public static bool IsFirstTimePlay()
    {
        return GetBool("is_first_play", true);
    }

    public static void SetFirstTimePlay(bool isFirstTime)
    {
        CPlayerPrefs.SetBool("is_first_play", isFirstTime);
        PlayerPrefs.Save();
    }

    public static bool EverUsedHint()
    {
        return GetBool("ever_used_hint", false);
    }

    public static void SetUsedHint(bool usedHint)
    {
        CPlayerPrefs.SetBool("ever_used_hint", usedHint);
        PlayerPrefs.Save();
    }

    public static bool EverShowFreeCoinGuide()
    {
        return GetBool("ever_show_free_coin_guide", false);
    }

    public static void SetShowFreeCoinGuide(bool usedHint)
    {
        CPlayerPrefs.SetBool("ever_show_free_coin_guide", usedHint);
        PlayerPrefs.Save();
    }

    public static bool EverShowEraserGuide()
    {
        return GetBool("ever_show_eraser_guide", false);
    }

    public static void SetShowEraserGuide(bool usedEraser)
    {
        CPlayerPrefs.SetBool("ever_show_eraser_guide", usedEraser);
        PlayerPrefs.Save();
    }


    public static bool IsFirstOpenShop()
    {
        return GetBool("is_first_open_shop", true);
    }

    public static void SetFirstTimeOpenShop(bool isFirstTime)
    {
        CPlayerPrefs.SetBool("is_first_open_shop", isFirstTime);
        PlayerPrefs.Save();
    }

    public static bool IsFreeSpinRewardUsed()
    {
        return GetBool("is_free_spin_reward_used", false);
    }

    public static void SetFreeSpinRewardUsed(bool used)
    {
        CPlayerPrefs.SetBool("is_free_spin_reward_used", used);
        PlayerPrefs.Save();
    }


    public static void AddRewardTimes()
    {
        // Increments without saving; the new count persists only once PlayerPrefs is saved later.
        int record = GetInt("appevent_reward_video", 0);
        record++;

        CPlayerPrefs.SetInt("appevent_reward_video", record);
    }

    public static void AddHintTimes()
    {
        // Same unsaved increment as AddRewardTimes, on the hint counter.
        int record = GetInt("appevent_hint", 0);
        record++;

        CPlayerPrefs.SetInt("appevent_hint", record);
    }

    public static void RecordRewardedAdViewCount()
    {
        int currentLevelNum = LevelManager.Instance.GetDisplayLevel();
        // Counts rewarded-ad views only while the displayed level is 30 or lower; views at later
        // levels leave the count unchanged.
        if (currentLevelNum <= 30)
        {
            int viewCount = GetInt("rewarded_ad_view_count", 0);
            viewCount++;
            CPlayerPrefs.SetInt("rewarded_ad_view_count", viewCount);
            PlayerPrefs.Save();
        }
    }

    public static int GetRewardedAdViewCount()
    {
        return CPlayerPrefs.GetInt("rewarded_ad_view_count", 0);
    }

    public static void RecordInterstialShowTime()
    {
        // Stores the current timestamp that IsOverInterstialInterval measures from.
        CPlayerPrefs.SetInt("last_show_interstial_ad_time", TimeUtil.GetCurrentUnixTimeStamp());
        PlayerPrefs.Save();
    }

    public static bool IsOverInterstialInterval()
    {
        int last_time = CPlayerPrefs.GetInt("last_show_interstial_ad_time", 0);
        // If nothing was ever recorded, last_time is 0, so the difference is the whole current
        // timestamp and exceeds any smaller configured interval. The comparison is strict, so a
        // gap exactly equal to the interval does not count as over.
        return TimeUtil.GetCurrentUnixTimeStamp() - last_time > ConfigController.GetInterstialInterval();
    }

    public static void RecordRewardCoinGotTime()
    {
        // Records when the reward coins were taken; GetLastRewardCoinGotTime returns 0 if nothing
        // was recorded.
        CPlayerPrefs.SetInt("get_superior_bundle_coin_time", TimeUtil.GetCurrentUnixTimeStamp());
        PlayerPrefs.Save();
    }

    public static int GetLastRewardCoinGotTime()
    {
        return CPlayerPrefs.GetInt("get_superior_bundle_coin_time", 0);
    }

    public static void RecordSuperiorBundleGuideShow()
    {
        // Stored through PlatformUtils rather than under a PlayerPrefs key here.
        PlatformUtils.SetSuperBundleGuideShow();
    }

    public static bool IsSuperiorBundleGuideShow()
    {
        return PlatformUtils.IsSuperBundleGuideShow();
    }

    public static void RecordSuperBundleEntryShowCount()
    {
        // Reads, increments and saves; an absent key starts the count at 0, so the first call
        // stores 1.
        int count = GetInt("show_superior_bundle_entry_count", 0);
        count++;
        SetInt("show_superior_bundle_entry_count", count);
        PlayerPrefs.Save();
    }

    public static int GetFreeSkipLevelChance()
    {
        // An absent key means 3 free skips remain.
        return GetInt("free_skip_level_count", 3);
    }

    public static void RemoveFreeSkipLevelChance()
    {
        int count = GetInt("free_skip_level_count", 3);
        // Clamps at zero: starting from the default 3, successive calls leave 2, 1, 0, 0 and so
        // on.
        if (count <= 0)
        {
            count = 0;
        }
        else
        {
            count--;
        }

        CPlayerPrefs.SetInt("free_skip_level_count", count);
        PlayerPrefs.Save();
    }

    public static void RecordFloatPigShowTime()
    {
        CPlayerPrefs.SetInt("float_pig_show_time", TimeUtil.GetCurrentUnixTimeStamp());
        PlayerPrefs.Save();
    }

    public static void AddFreeBoostTimes(int count)
    {
        int freeTimes = GetFreeBoostTimes();
        // count is added as given, so a negative count lowers the total and can take it below
        // zero.
        freeTimes += count;
        CPlayerPrefs.SetInt("free_boost_times", freeTimes);
        PlayerPrefs.Save();
    }

    public static void RemoveFreeBoostTimes()
    {
        int freeTimes = GetFreeBoostTimes();
        // Decrements but never below zero; the absent-key default is 1, so the first call with no
        // key stored leaves 0.
        if (freeTimes >= 1)
        {
            freeTimes--;
        }
        else
        {
            freeTimes = 0;
        }

        CPlayerPrefs.SetInt("free_boost_times", freeTimes);
        PlayerPrefs.Save();
    }

    public static int GetFreeBoostTimes()
    {
        return CPlayerPrefs.GetInt("free_boost_times", 1);
    }
    

    public static bool IsShowDreamGuide()
    {
        // The guide flags default to false, meaning not yet shown, until the matching setter
        // stores true.
        return GetBool("is_show_dream_guide", false);
    }

    public static void SetDreamGuideShow(bool isShow)
    {
        CPlayerPrefs.SetBool("is_show_dream_guide", isShow);
        PlayerPrefs.Save();
    }
    
    public static bool IsShowStageUpgradeGuide()
    {
        return GetBool("is_show_stage_upgrade_guide", false);
    }

    public static void SetStageGuideShow(bool isShow)
    {
        CPlayerPrefs.SetBool("is_show_stage_upgrade_guide", isShow);
        PlayerPrefs.Save();
    }
    
    public static bool IsShowStickmanUpgradeGuide()
    {
        return GetBool("is_show_stickman_upgrade_guide", false);
    }

    public static void SetStickmanGuideShow(bool isShow)
    {
        CPlayerPrefs.SetBool("is_show_stickman_upgrade_guide", isShow);
        PlayerPrefs.Save();
    }
    
    public static bool IsShowWPUpgradeGuide()
    {
        return GetBool("is_show_wp_stage_upgrade_guide", false);
    }

    public static void SetWPUpgradeGuideShow(bool isShow)
    {
        CPlayerPrefs.SetBool("is_show_wp_stage_upgrade_guide", isShow);
        PlayerPrefs.Save();
    }

    #region --------------------------------My Method(Free Coins)--

    /// <summary>
    /// Same stacking rule as AddNoAdsEndTime, adding FREE_COINS_TIME_PER_INTERVEL (480 seconds) per
    /// call.
    /// </summary>
    public static void AddFreeCoinsEndTime()
    {
        int recordEndTime = GetFreeCoinsEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        // if end time before current, use current
        if (currentTime > recordEndTime)
        {
            recordEndTime = currentTime;
        }

        PlayerPrefs.SetInt("free_coins_end_time", recordEndTime + FREE_COINS_TIME_PER_INTERVEL);
        PlayerPrefs.Save();
    }

    public static int GetFreeCoinsEndTime()
    {
        return PlayerPrefs.GetInt("free_coins_end_time", 0);
    }

    public const int FREE_COINS_TIME_PER_INTERVEL = 480; //8 mins per vidoe
    /// <summary>
    /// 172800 seconds, which GetSuperBundleClockTimeLeft shows as "48:00:00" right after a call
    /// made from an expired state.
    /// </summary>
    public const int SUPER_BUNDLE_TIME_PER_INTERVEL = 48 * 60 * 60; //48 hours

    /// <summary>
    /// Returned by every time-left method once the end time has passed, including the hour-based
    /// super bundle clock.
    /// </summary>
    public const String ZERO_TIME_IN_MIN_SEC = "00:00";

    public static String GetFreeCoinsClockTimeLeft()
    {
        int recordEndTime = GetFreeCoinsEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        if (currentTime > recordEndTime)
        {
            return ZERO_TIME_IN_MIN_SEC;
        }

        int timeLeft = recordEndTime - currentTime;
        // Same "mm:ss" arithmetic as GetNoAdsTimeLeft; for example, 480 seconds left gives
        // "08:00".
        int minLeft = Mathf.FloorToInt((float) timeLeft / 60);
        int secLeft = Mathf.FloorToInt(timeLeft - minLeft * 60);

        return String.Format("{0:00}:{1:00}", minLeft, secLeft);
    }

    public static String GetFreeCoinsTimeLeft()
    {
        int recordEndTime = GetFreeCoinsEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        if (currentTime > recordEndTime)
        {
            return ZERO_TIME_IN_MIN_SEC;
        }

        int timeLeft = recordEndTime - currentTime;
        int minLeft = Mathf.FloorToInt((float) timeLeft / 60);
        int secLeft = Mathf.FloorToInt(timeLeft - minLeft * 60);

        // Unpadded form, so 125 seconds gives "2min 5s"; the expired case instead returns "00:00".
        return String.Format("{0}min {1}s", minLeft, secLeft);
    }

    public static bool IsInFreeCoinsTime()
    {
        int recordEndTime = GetFreeCoinsEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        return recordEndTime > currentTime;
    }
    #endregion

    
    
    public static void AddSuperBundleEndTime()
    {
        int recordEndTime = GetSuperBundleEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        // if end time before current, use current
        if (currentTime > recordEndTime)
        {
            recordEndTime = currentTime;
        }

        // Each call adds 48 hours, stacking onto an end time that has not yet passed.
        PlayerPrefs.SetInt("super_bundle_end_time", recordEndTime + SUPER_BUNDLE_TIME_PER_INTERVEL);
        PlayerPrefs.Save();
    }

    public static int GetSuperBundleEndTime()
    {
        return PlayerPrefs.GetInt("super_bundle_end_time", 0);
    }

    public static String GetSuperBundleClockTimeLeft()
    {
        int recordEndTime = GetSuperBundleEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        if (currentTime > recordEndTime)
        {
            return ZERO_TIME_IN_MIN_SEC;
        }

        int timeLeft = recordEndTime - currentTime;
        // Example: 3725 seconds left gives 1 hour, then (3725 - 3600) / 60 = 2 minutes, then 5
        // seconds, formatted "01:02:05".
        int hourLeft = Mathf.FloorToInt((float) timeLeft / 3600);
        int minLeft = Mathf.FloorToInt((float) (timeLeft - hourLeft * 3600) / 60);
        int secLeft = Mathf.FloorToInt(timeLeft - hourLeft * 3600 - minLeft * 60);

        return String.Format("{0:00}:{1:00}:{2:00}", hourLeft, minLeft, secLeft);
    }

    public static bool IsInSuperBundleTime()
    {
        int recordEndTime = GetSuperBundleEndTime();
        int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
        return recordEndTime > currentTime;
    }
}

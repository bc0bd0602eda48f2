/*
 * Static rules for launches, interstitial gating, clue and hint counters and a timed infinite-life
 * window, all persisted through UnityEngine.PlayerPrefs or CPlayerPrefs. The static constructor
 * calls Launch the first time the class is touched in a process, so the stored launch count grows
 * by one per run. ShouldShowInterstialAd checks, in order, a no-ads window, a one-minute gap after
 * a rewarded video, an optional interval test and finally a per-level table read from remote
 * config or a built-in default. Several rules switch on retention test mode, which is platform
 * mode value 2.
 */
using System;
using Utils;
using SimpleJSON;
using System.Collections.Generic;

public class UserStrategy
{
	private const int NO_INTERSTIAL_SECONDS_AFTER_VIDEO_AD = 60;
	private static int launchCount;
	private const string PREF_KEY_LAUNCH_COUNT = "us_launch_count";
	private const string PREF_KEY_FIRST_LAUNCH_TIME = "us_first_launch_time";
	private const string PREF_KEY_FIRST_LOAD_SCREENSHOT_IMAGE = "first_load_screenshot_image";
	private const string PREF_KEY_VISIT_COMMUNITY_COUNT = "us_visit_community_count";
	private const string PREF_KEY_VISIT_COMMUNITY_TIME = "us_visit_community_time";
	private const string PREF_KEY_SHOW_HINT_GUIDE_TIME = "us_show_hint_guide_time";
	public const string PREF_KEY_RATE_BTN_CLICKED = "rate_btn_clicked";
	public const string LAST_WATCH_VIDEO_AD_TIME = "last_watch_video_ad_time";

	static UserStrategy () {
		Launch ();
	}

	public static bool IsFirstLaunch() {
		return launchCount <= 1;
	}

	public static void Launch() {
		// GetInt yields 0 when the key is absent, so the first run gets count 1 and stores its
		// first-launch time in ticks.
		launchCount = UnityEngine.PlayerPrefs.GetInt(PREF_KEY_LAUNCH_COUNT) + 1;
		if (launchCount == 1) {
			UnityEngine.PlayerPrefs.SetString (PREF_KEY_FIRST_LAUNCH_TIME, System.DateTime.Now.Ticks + "");
		}
		UnityEngine.PlayerPrefs.SetInt (PREF_KEY_LAUNCH_COUNT, launchCount);
		UnityEngine.PlayerPrefs.Save ();
	}

	public static DateTime GetFirstLaunchTime() {
		string ticksStr = UnityEngine.PlayerPrefs.GetString (PREF_KEY_FIRST_LAUNCH_TIME);
		if (string.IsNullOrEmpty (ticksStr))
			return DateTime.Now;
		// Convert.ToInt64 throws if the stored text is not a number; an absent value falls back to
		// the current time above.
		long ticks = System.Convert.ToInt64 (ticksStr);
		return new DateTime (ticks);
	}

	/// <summary>
	/// Compared against the per-level thresholds in ShouldShowInterstialAdByLevel; it is not
	/// changed in this class.
	/// </summary>
	public static int retryCountForAd = 0;

	public static bool ShouldGiveDailyReward() {
		int lastGotTime = GetLastVIPRewardCoinsGotTime();
		// Only ad-free users qualify, and the last grant time reads as 0 when none was recorded.
		return PlatformUtils.IsAdFreeUser() && TimeUtil.IsLater(TimeUtil.GetCurrentUnixTimeStamp(), lastGotTime);
	}

	public static void RecordVIPRewardCoinssGotTime() {
		CPlayerPrefs.SetInt ("LAST_GET_VIP_REWARD_COIN_TIME", TimeUtil.GetCurrentUnixTimeStamp ());
		CPlayerPrefs.Save ();
	}

	public static int GetLastVIPRewardCoinsGotTime() {
		return CPlayerPrefs.GetInt ("LAST_GET_VIP_REWARD_COIN_TIME", 0);
	}

	public static bool ShowHintVideoAfterWin() {
		return ConfigController.GetDelayHintAdConfig () == 1;
	}

	public static bool IsShowRewardButton(int level) {
		int divide = level % 10;
		return divide == 2 || divide == 4 || divide == 7 || divide == 9;
	}

	public static bool ShouldShowInterstialAd (int level) {
		if (CPlayerPrefs.IsInNoAdsTime ()) {
			return false;
		}
		// Example: a rewarded video recorded at 1000 with now at 1030 gives 30, under 60, so no
		// interstitial.
		if (TimeUtil.GetCurrentUnixTimeStamp () - CPlayerPrefs.GetInt (LAST_WATCH_VIDEO_AD_TIME, 0) < NO_INTERSTIAL_SECONDS_AFTER_VIDEO_AD) {
			return false;
		}

		int mode = ConfigController.GetInterstialTestMode ();
		if (mode == 2 && !CPlayerPrefs.IsOverInterstialInterval ()) {
			return false;
		}

		List<AdMultipleInfo> result = GetInterstialTimesMultiple ();
		return ShouldShowInterstialAdByLevel (level, result);
	}

	private static List<AdMultipleInfo> GetInterstialTimesMultiple() {
		JSONNode trigger = ConfigController.GetTrigger ("interstial");
		if (trigger != null) {
			List<AdMultipleInfo> res = new List<AdMultipleInfo> ();
			JSONArray multiples = trigger ["multiple"].AsArray;
			for (int i = 0; i < multiples.Count; i++) {
				JSONNode multiple = multiples [i];
				if (multiple != null) {
					res.Add (new AdMultipleInfo(){
						level = multiple["level"].AsInt,
						times = multiple["times"].AsInt
					});
				}
			}
			return res;
		} else {
			// Fallback thresholds used when remote config has no interstial trigger.
			List<AdMultipleInfo> result = new List<AdMultipleInfo> ();
			result.Add (new AdMultipleInfo () {level = 10, times = 50});
			result.Add (new AdMultipleInfo () {level = 20, times = 2});
			result.Add (new AdMultipleInfo () {level = 30, times = 1});
			result.Add (new AdMultipleInfo () {level = 1000, times = 1});
			return result;
		}
	}

	private static bool ShouldShowInterstialAdByLevel(int level, List<AdMultipleInfo> result) {
		if (result == null || result.Count == 0) {
			return false;
		}

		// Sorting in place by level lets the loop below pick the smallest threshold not below the
		// given level.
		result.Sort(delegate(AdMultipleInfo x, AdMultipleInfo y) {
			return x.level.CompareTo(y.level);
		});

		foreach(AdMultipleInfo info in result) {
			if (level <= info.level) {
				// With the default table and a config multiplier k, level 15 falls under threshold
				// 20 and needs retryCountForAd of at least 2k, and level 5 needs 50k; a level past
				// every threshold returns false.
				return retryCountForAd >= info.times * ConfigController.GetInterstialLevelTimes();
			}
		}
		return false;
	}

	public static void RecordVideoAdLastTime() {
		CPlayerPrefs.SetInt (LAST_WATCH_VIDEO_AD_TIME, TimeUtil.GetCurrentUnixTimeStamp ());
		CPlayerPrefs.Save ();
	}

	public static void OnClueFound() {
		int leftCount = GetLeftClueCount ();
		// The count never drops below 0, and each change is stored both locally and through
		// PlatformUtils.
		if (leftCount > 0) {
			leftCount--;
			RecordLeftClueCount (leftCount);
			PlatformUtils.RecordLeftClueCount (leftCount);
		}
	}

	public static void RecordLeftClueCount(int count) {
		UnityEngine.PlayerPrefs.SetInt (PREF_KEY_LEFT_CLUE_COUNT, count);
		UnityEngine.PlayerPrefs.Save ();
	}

	public static int GetLeftClueCount() {
		// Before anything is stored, the left count defaults to the current chapter's total clues.
		return UnityEngine.PlayerPrefs.GetInt (PREF_KEY_LEFT_CLUE_COUNT, GetCurChapterClueCount ());
	}

	public static int GetCurChapterClueCount() {
		ChapterInfo chapter = LevelManager.Instance.GetCurrentChapter ();
		if (chapter != null) {
			int count = 0;
			// Adds one per clue across every level, so levels with 2, 3 and 1 clues give 6; no
			// current chapter gives 0.
			for (int j = 0; j < chapter.LevelList.Length; j++) {
				LevelInfo level = chapter.LevelList [j];
				for (int m = 0; m < level.Clues.Length; m++) {
					count++;
				}
			}
			return count;
		}
		return 0;
	}

	public static void RecordCurPlayLevel() {
		int level = LevelManager.Instance.GetDisplayLevel ();
		PlatformUtils.RecordCurPlayLevel (level);
	}

	public static void AddFreeHint(int count) {
		int freeHintCount = GetFreeHint ();
		freeHintCount += count;
		UnityEngine.PlayerPrefs.SetInt (PREF_KEY_FREE_HINT_COUNT, freeHintCount);
		UnityEngine.PlayerPrefs.Save ();
	}

	public static void CosumeFreeHint() {
		int freeHintCount = GetFreeHint ();
		if (freeHintCount > 0) {
			freeHintCount--;
			UnityEngine.PlayerPrefs.SetInt (PREF_KEY_FREE_HINT_COUNT, freeHintCount);
			UnityEngine.PlayerPrefs.Save ();
		}
	}

	public static int GetFreeHint() {
		// An unset counter starts at one free hint.
		return UnityEngine.PlayerPrefs.GetInt (PREF_KEY_FREE_HINT_COUNT, 1);
	}


	public static void ShowNotificationGuide() {
		int level = LevelManager.Instance.GetDisplayLevel ();
	}

	public const string PREF_KEY_LEFT_CLUE_COUNT = "left_clue_count";
	public const string PREF_KEY_FREE_HINT_COUNT = "free_hint_count";

	public const int INFINITE_LIFE_TIME = 600;	// 10 Minutes
	public const string PREF_KEY_INFINITE_LIFE_END_TIME = "infinite_life_end_time";

	public static void AddInfiniteLifeEndTime() {
		int infiniteLifeEndTime = GetInfiniteLifeEndTime ();
		int time = TimeUtil.GetCurrentUnixTimeStamp ();
		// Extends from whichever is later, now or the existing end: end 1300 at now 1000 becomes
		// 1900, while an expired end restarts from now.
		if (time > infiniteLifeEndTime) {
			infiniteLifeEndTime = time;
		}
		UnityEngine.PlayerPrefs.SetInt (PREF_KEY_INFINITE_LIFE_END_TIME, infiniteLifeEndTime + INFINITE_LIFE_TIME);
		UnityEngine.PlayerPrefs.Save ();

		// Listeners get the current heart count after the window changes.
		GameEvents.EnergyChangeEvent.Invoke (WalletManager.Instance.Hearts);
	}

	public static int GetInfiniteLifeEndTime() {
		return UnityEngine.PlayerPrefs.GetInt (PREF_KEY_INFINITE_LIFE_END_TIME, 0);
	}

	public static bool IsInfiniteLifeTime() {
		int end = GetInfiniteLifeEndTime ();
		int now = TimeUtil.GetCurrentUnixTimeStamp ();
		if (end > now) {
			// True only while the remaining time is above 0 and at most INFINITE_LIFE_TIME; with
			// end 1900 and now 1000, the 900 seconds left exceed 600 and give false.
			return !(end - now > INFINITE_LIFE_TIME);
		}
		return false;
	}

	public static bool IsShowFloatAd() {
		int chapter = LevelManager.Instance.CurrentChapter;
		int level = LevelManager.Instance.CurrentLevel;
		// Retention test mode moves the threshold from chapter 3 to chapter 4, and only levels 3
		// and 8 qualify.
		return  (IsRetentionTestMode() ? chapter >= 4 : chapter >= 3)
			&& (level == 3 || level == 8);
	}

	public static bool IsShowInHouseAdInFinal() {
		int chapter = LevelManager.Instance.CurrentChapter;
		int level = LevelManager.Instance.CurrentLevel;
		// True only on the last chapter when the current level equals that chapter's level count.
		if (chapter == LevelManager.Instance.ChapterCount && level == LevelManager.Instance.GetChapter(chapter).LevelList.Length) {
			return true;
		}
		return false;
	}

	public static bool IsDoubleBtnNotDelayShow(int level) {
		return IsRetentionTestMode() && level <= 20 && level > 10;
	}

	public static int GetPunishTime() {
		// Retention test mode fixes the punish time at 10 for display levels up to 10.
		if (IsRetentionTestMode() && LevelManager.Instance.GetDisplayLevel () <= 10) {
			return 10;
		}
		return ConfigController.GetPunishTime ();
	}

	public static bool IsRetentionTestMode() {
		return PlatformUtils.GetRetentionTestMode() == 2;
	}

	public static bool ShouldAddTimeLimit() {
		return PlatformUtils.ShouldAddTimeLimited();
	}

	public static bool IsChristmasPlayTestMode() {
		return PlatformUtils.GetChristmasTestMode () == 2;
	}

	public static bool ShouldShowRateusDialog() {
		if (CPlayerPrefs.GetBool ("is_rate_us", false)) {
			return false;
		}
		// True only at display level 7 and while is_rate_us is not set to true.
		return LevelManager.Instance.GetDisplayLevel () - 1 == 6;
	}

	public static bool ShouldShowHiddenLevel(bool isChapterEnd, bool isFirstPass, int chapter) {
		// Only isChapterEnd affects the result.
		if (isChapterEnd) {
			return true;
		}
		return false;
	}
}

/*
 * Wraps calls from Unity into Java classes of the Android app, named after the application
 * identifier: an activity class, a utility class and three analytics helpers. The static
 * constructor binds them once, only on Android, and any that cannot be created stay null. Each
 * wrapper that calls Java first checks its class for null and otherwise returns a fixed fallback,
 * such as false, 0, null, an empty string or a Unity path. Callers on other platforms, or after a
 * failed binding, therefore get a default instead of an exception. The cached class handles are
 * the only shared state.
 */
using System.IO;
using UnityEngine;

public class PlatformUtils {
    public const string ABT_CHALLENGE_GUIDE2 = "129";
    public const string ABT_LEVEL_TEST = "130";

    /// <summary>
    /// Handles to the Java classes, set only by the static constructor and null off Android or when
    /// binding did not get that far.
    /// </summary>
    private static AndroidJavaClass activityClass;
    private static AndroidJavaClass androidUtility;

    private static AndroidJavaClass analyticsHelperClass;
    private static AndroidJavaClass firebaseAnalyticsHelperClass;
    private static AndroidJavaClass aggregateAnalytics;
    private static int buildNumber;

    /// <summary>
    /// Each class name is the application identifier plus a fixed suffix, e.g. identifier a.b gives
    /// a.b.util.Utility.
    /// </summary>
    static PlatformUtils() {
        if (Application.platform == RuntimePlatform.Android) {
            // The classes are created in order inside one try, so if one constructor throws, those
            // before it stay bound and those after it stay null; the empty catch keeps type
            // initialization from failing.
            try {
                activityClass = new AndroidJavaClass(string.Format("{0}.UnityPlayerActivity", Application.identifier));
                androidUtility = new AndroidJavaClass(string.Format("{0}.util.Utility", Application.identifier));
                analyticsHelperClass = new AndroidJavaClass(string.Format("{0}.analytics.AnalyticsHelper", Application.identifier));
                firebaseAnalyticsHelperClass = new AndroidJavaClass(string.Format("{0}.analytics.FirebaseAnalyticsHelper", Application.identifier));
                aggregateAnalytics = new AndroidJavaClass(string.Format("{0}.analytics.AggregateAnalytics", Application.identifier));
            } catch {
            }
        }
    }

    /// <summary>
    /// Returns the raw activity handle, which is null whenever binding did not happen.
    /// </summary>
    public static AndroidJavaClass ActivityClass {
        get {
            return activityClass;
        }
    }

    /// <summary>
    /// Returns the analytics helper's answer for the given test id, or null off Android or without
    /// that helper.
    /// </summary>
    public static string GetTestUserGroup(string testId) {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != analyticsHelperClass) {
                return analyticsHelperClass.CallStatic<string>("getTestUserGroup", new object[] {testId});
            }
        }

        return null;
    }

    /// <summary>
    /// Forwards the three strings to the analytics helper on Android. On every platform it also
    /// writes them to the Unity log, even when nothing was forwarded.
    /// </summary>
    public static void ReportEvent(string category, string action, string label) {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != analyticsHelperClass) {
                analyticsHelperClass.CallStatic("sendEvents", new object[] {category, action, label});
            }
        }

        Debug.Log("Analytics.SE: " + category + "," + action + "," + label);
    }
    /// <summary>
    /// Same forwarding as ReportEvent but to the real-time Java method, and without the Unity log
    /// line.
    /// </summary>
    public static void ReportRealTimeEvent(string category, string action, string label) {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != analyticsHelperClass) {
                analyticsHelperClass.CallStatic("sendRealTimeEvents", new object[] {category, action, label});
            }
        }
    }

    /// <summary>
    /// paramsJson goes to Java as one string; it is neither parsed nor checked here.
    /// </summary>
    public static void ReportEventByFireBase(string eventName, string paramsJson) {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != firebaseAnalyticsHelperClass) {
                firebaseAnalyticsHelperClass.CallStatic("sendEvent", new object[] { eventName, paramsJson});
            }
        }
    }

    /// <summary>
    /// There is only a null check, no platform check, which has the same effect since the handle is
    /// only set on Android. The id is sent as its decimal string, e.g. 42 becomes "42".
    /// </summary>
    public static void LogAggregateEvent(int id, string paramsString) {
        if (null == aggregateAnalytics) {
            return;
        }
        aggregateAnalytics.CallStatic("logEvent", new object[] {id.ToString(), paramsString});
    }



    /// <summary>
    /// These activity calls pass an empty argument array, so the Java static methods are looked up
    /// with no parameters.
    /// </summary>
    public static void ContactUs() {
        if (null == activityClass) {
            return;
        }
        activityClass.CallStatic("sendFeedback", new object[] { });
    }

    public static void RateUs() {
        if (null == activityClass) {
            return;
        }
        activityClass.CallStatic("gotoGooglePlayPage", new object[] { });
    }

    /// <summary>
    /// Empty string, not null, when the activity class is absent.
    /// </summary>
    public static string GetVersionName() {
        if (null == activityClass) {
            return string.Empty;
        }
        return activityClass.CallStatic<string>("getVersionName", new object[] { });
    }

    /// <summary>
    /// Invoke the outer function. 
    /// </summary>
    public static void ShareApp() {
        if (null == activityClass) {
            return;
        }
        activityClass.CallStatic("shareApp", new object[] { });
    }

    /// <summary>
    /// filePath is passed unchanged; whether the file exists is not checked here.
    /// </summary>
    public static void ShareImage(string filePath) {
        if (null == activityClass) {
            return;
        }
        activityClass.CallStatic("shareImg", new object[] { filePath });
    }

    public static void ShareContent(string content) {
        if (null == activityClass) {
            return;
        }
        activityClass.CallStatic("shareContent", new object[] { content });
    }

    /// <summary>
    /// The share text is built through DeepLink before the null check, so it is computed even when
    /// there is no utility class to send it to. Title and body go as two separate arguments to the
    /// utility class, unlike ShareContent, which sends one string to the activity class.
    /// </summary>
    public static void ShareLevel(string levelId) {
        ShareLevelContent shareContent = DeepLink.MakeShareContent(levelId);
        if (null != androidUtility) {
            androidUtility.CallStatic("shareContent", new object[] {
                shareContent.Title,
                shareContent.Content
            });
        }
    }

    public static string GetReferKeyword() {
        return null;
    }

    public static void RecordGameWinForRating() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != androidUtility) {
                androidUtility.CallStatic("recordRatingTriggerEventTimes", new object[] { });
            }
        }
    }

    public static void RecordLog(string str) {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != androidUtility) {
                androidUtility.CallStatic("log", new object[] { str });
            }
        }
    }

    /// <summary>
    /// True only when the Java side returns true; false off Android or without the utility class.
    /// </summary>
    public static bool ShowRatingIfNecessary() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != androidUtility) {
                return androidUtility.CallStatic<bool>("ratingUsOnTrigger", new object[] { });
            }
        }

        return false;
    }

    /// <summary>
    /// This and the following query methods return the activity's value and fall back to false, an
    /// empty string or 0 when the activity cannot be asked.
    /// </summary>
    public static bool IsFromHintNotify() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != activityClass) {
                return activityClass.CallStatic<bool>("isFromHintNotify", new object[] { });
            }
        }

        return false;
    }

    public static bool IsFromUnlimitedEnergyNotify() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != activityClass) {
                return activityClass.CallStatic<bool>("isFromUnlimitedEnergyNotify", new object[] { });
            }
        }

        return false;
    }

    public static bool IsFromNewChapterNotify() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != activityClass) {
                return activityClass.CallStatic<bool>("isFromNewChapterNotify", new object[] { });
            }
        }

        return false;
    }

    public static bool IsFromClueNotify() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != activityClass) {
                return activityClass.CallStatic<bool>("isFromClueNotify", new object[] { });
            }
        }

        return false;
    }

    public static bool IsHideStickmanStage() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != activityClass) {
                return activityClass.CallStatic<bool>("isHideStickmanStage", new object[] { });
            }
        }

        return false;
    }

    public static string GetRewardNotifyTag() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != activityClass) {
                return activityClass.CallStatic<string>("getRewardNotifyTag", new object[] { });
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Has no platform check and returns an empty string rather than null as the fallback, so
    /// callers should test for empty.
    /// </summary>
    public static string CompressImage(string path) {
        if (null != androidUtility) {
            return androidUtility.CallStatic<string>("compressImage", new object[] { path });
        }
        else {
            return string.Empty;
        }
    }

    /// <summary>
    /// The fallback is 0, so callers cannot tell a missing activity from a Java result of 0.
    /// </summary>
    public static int GetVideoLikeNotifyDisplayLevel() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != activityClass) {
                return activityClass.CallStatic<int>("getLevelFromVideoLikeNotify", new object[] { });
            }
        }
        return 0;
    }

    public static int GetRecommendLevel() {
        if (Application.platform == RuntimePlatform.Android) {
            if (null != activityClass) {
                return activityClass.CallStatic<int>("getLevelFromGamePlayNotify", new object[] { });
            }
        }
        return 0;
    }

    /// <summary>
    /// Falls back to Unity's persistent data path. The Java call passes no arguments, which the
    /// params parameter accepts as an empty list.
    /// </summary>
    public static string GetCachedPath()
    {
        if (null == activityClass) {
            return Application.persistentDataPath;
        }
        return activityClass.CallStatic<string>("getDataFilesDir");
    }

    /// <summary>
    /// Without the activity this checks the local file system through System.IO; with it, the Java
    /// side decides. The path is the single argument in the params list.
    /// </summary>
    public static bool IsFileExist(string path) {
        if (null == activityClass) {
            return File.Exists(path);
        }
        return activityClass.CallStatic<bool>("isFileExist", path);
    }

    public static void ClearVideoCacheFile() {
        if (null == activityClass) {
            return;
        }
        activityClass.CallStatic("clearVideoCacheFile");
    }

	/// <summary>
	/// Sends the current level read from LevelManager at call time, not a value passed in.
	/// </summary>
	public static void RecordCurLevelFailureTimes()
	{
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordCurLevelFailureTimes", LevelManager.Instance.CurrentLevel);
	}

	public static void RecordUseNewBall()
	{
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordUseNewBall");
	}

	public static void RecordCostCoin()
	{
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordCostCoin");
	}

	/// <summary>
	/// The int goes to Java as an int argument, so the Java method has to accept an int parameter.
	/// </summary>
	public static void RecordCoinVolume(int coin)
	{
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordCoinVolume", coin);
	}

	public static void RecordLastPlayChalllengeTime()
	{
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordLastPlayChalllengeTime");
	}

	public static void RecordHearts(int heart)
	{
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordHearts", heart);
	}

	public static void RecordCurPlayLevel(int level) {
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordCurrnetPlayLevel", level);
	}

	public static void RecordNextChapterTitle(string title) {
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordNextChapterTitle", title);
	}

    public static void RecordLeftClueCount(int count) {
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordLeftClueCount", count);
	}
    /// <summary>
    /// Returns 0 failures when the activity is absent.
    /// </summary>
    public static int GetCurLevelFailureTimes()
	{
		if (null == activityClass) {
			return 0;
		}
		return activityClass.CallStatic<int>("getCurLevelFailureTimes");
	}

	public static void ResetCurLevelRetryTimes()
	{
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("resetCurLevelRetryTimes");
	}

	public static void RecordOpenChallenge()
	{
		if (null == activityClass)
		{
			return;
		}
		activityClass.CallStatic("recordOpenChallenge");
	}

	public static bool IsOpenChallenge()
	{
		if (null == activityClass) {
			return false;
		}
		return activityClass.CallStatic<bool>("isOpenChallenge");
	}

	public static void SetSuperBundleGuideShow() 
	{
		if (null == activityClass)
		{
			return;
		}
		activityClass.CallStatic("setSuperBundleGuideShow");
	}

	public static bool IsSuperBundleGuideShow()
	{
		if (null == activityClass) {
			return false;
		}
		return activityClass.CallStatic<bool>("isSuperBundleGuideShow");
	}

	public static bool IsNextDay()
	{
		if (null == activityClass)
		{
			return false;
		}
		return activityClass.CallStatic<bool>("isNextDay");
	}

	public static void RecordMaxPassedLevel(int level)
	{
		if (null == activityClass)
		{
			return;
		}
		activityClass.CallStatic("recordMaxPassedLevel", level);
	}

	public static void RecordMaxLevelCount(int count) {
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("recordMaxLevelCount", count);
	}

	/// <summary>
	/// Defaults to true without the activity, unlike most boolean queries here, which default to
	/// false.
	/// </summary>
	public static bool IsNotificationOn() {
		if (null == activityClass) {
			return true;
		}
		return activityClass.CallStatic<bool>("isNotificationOn");
	}

	/// <summary>
	/// Sends 1 or 0 as an int rather than a bool.
	/// </summary>
	public static void SetIsNotificationOn(bool on) {
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("setIsNotificationOn", on ? 1 : 0);
	}

	public static bool IsAdFreeUser()
	{
		if (null == activityClass) {
			return false;
		}
		return activityClass.CallStatic<bool>("getRemoveAdsUnlocked");
	}

	public static bool IsSuperiorBundleUnlocked()
	{
		if (null == activityClass) {
			return false;
		}
		return activityClass.CallStatic<bool>("isSuperiorBundleUnlocked");
	}

	/// <summary>
	/// Returns 0 stars when the activity cannot be asked.
	/// </summary>
	public static int getLoginRewardStar()
	{
		if (Application.platform == RuntimePlatform.Android) {
			if (null != activityClass) {
				return activityClass.CallStatic<int>("getLoginRewardStars", new object[] { });
			}
		}
		return 0;
	}

	/// <summary>
	/// Calls the Java method recordWelcomeBack, whose name differs from this wrapper's.
	/// </summary>
	public static void recordLoginRewardShown()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (null != activityClass)
			{
				activityClass.CallStatic("recordWelcomeBack", new object[] { });
			}
		}
	}

	/// <summary>
	/// Always passes the value 1; no wrapper here sends any other value to this Java method.
	/// </summary>
	public static void SetPassAllChallengeLevel()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (null != activityClass)
			{
				activityClass.CallStatic("setPassAllChallengeLevel", new object[] { 1 });
			}
		}
	}




	public static int GetBuildNumber() {
     	return buildNumber;
	}


	/// <summary>
	/// Sends the sku and the IAP verification setting from ConfigController, converted to a string,
	/// as two arguments.
	/// </summary>
	public static void PurchaseCoins(string sku)
	{
		if (null == activityClass)
		{
			return;
		}
		activityClass.CallStatic("purchaseCoins", sku, ConfigController.GetVerifyIAPEnabled().ToString());
	}

	public static void PurchaseItem(string sku)
	{
		if (null == activityClass)
		{
			return;
		}
		activityClass.CallStatic("purchaseItem", sku, ConfigController.GetVerifyIAPEnabled().ToString());
	}

	/// <summary>
	/// Sends a constant "0" argument, as PaySuperiorBundle does.
	/// </summary>
	public static void PayRemoveAds()
	{
		if (null == activityClass)
		{
			return;
		}
		activityClass.CallStatic("payRemoveAds", "0");
	}

	public static void PaySuperiorBundle()
	{
		if (null == activityClass)
		{
			return;
		}
		activityClass.CallStatic("paySuperiorBundle", "0");
	}

	public static void RestorePurchases() {
	}



	/// <summary>
	/// These mode getters return 0 when the activity cannot be asked, so 0 acts as the default
	/// mode.
	/// </summary>
	public static int GetDoubleTestMode() {
		if (Application.platform == RuntimePlatform.Android) {
			if (null != activityClass) {
				return activityClass.CallStatic<int>("getDoubleTestMode", new object[] { });
			}
		}
		return 0;
	}

	public static int GetRetentionTestMode() {
		if (Application.platform == RuntimePlatform.Android) {
			if (null != activityClass) {
				return activityClass.CallStatic<int>("getRetentionTestMode", new object[] { });
			}
		}
		return 0;
	}

	public static int GetChristmasTestMode() {
		if (Application.platform == RuntimePlatform.Android) {
			if (null != activityClass) {
				return activityClass.CallStatic<int>("getChristmasPlayTestMode", new object[] { });
			}
		}
		return 0;
	}

	/// <summary>
	/// Defaults to true off Android, the opposite of IsUserBehaviorLogEnable's false default.
	/// </summary>
	public static bool ShouldAddTimeLimited() {
		if (Application.platform == RuntimePlatform.Android) {
			if (null != activityClass) {
				return activityClass.CallStatic<bool>("shouldAddTimeLimited", new object[] { });
			}
		}
		return true;
	}

	public static bool IsUserBehaviorLogEnable() {
		if (Application.platform == RuntimePlatform.Android) {
			if (null != activityClass) {
				return activityClass.CallStatic<bool>("isUserBehaviorLogEnable", new object[] { });
			}
		}
		return false;
	}

	/// <summary>
	/// The no-argument form passes isForce as 0.
	/// </summary>
	public static string getConfigString() {
		return getConfigString(0);
	}

	/// <summary>
	/// A string array converts to the object array of the params parameter, so Java receives eleven
	/// separate string arguments: ten empty strings, then isForce as text, e.g. 1 becomes "1".
	/// </summary>
	public static string getConfigString(int isForce) {
		if (null == activityClass) {
			return null;
		}
		return activityClass.CallStatic<string>("getConfigString", new string[]{ string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,
			string.Empty,string.Empty,string.Empty,string.Empty,string.Empty, isForce.ToString()});
	}

	public static void ShowToast(string msg) {
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("showToast", msg);
	}

    public static void Logcat(string msg)
    {
        if (null == androidUtility)
        {
            return;
        }
        androidUtility.CallStatic("logcat", msg);
    }

    /// <summary>
    /// Routes through ShowToast, so it too does nothing without the activity.
    /// </summary>
    public static void showToastNoAds() {
		ShowToast("Ads is not available, try again later.");
	}

	public static void RequestNotification() {
	}

	public static void RequestNotificationOnLevelStart(int displayLevel) {
	}

	public static void performHapticFeedback() {
		if (null == activityClass) {
			return;
		}
		activityClass.CallStatic("performHapticFeedback");
	}

    /// <summary>
    /// Returns false both when the app is not installed and when the utility class is absent.
    /// </summary>
    public static bool IsAppInstalled(string pkg_appStoreId) {
        if (null != androidUtility)
        {
            return androidUtility.CallStatic<bool>("isAppInstalled", pkg_appStoreId);
        }
        return false;
    }

    public static bool OpenInMarket(string url)
    {
        if (null != androidUtility)
        {
            return androidUtility.CallStatic<bool>("openInMarketWithUrl", url);
        }
        return false;
    }

    /// <summary>
    /// Null without the utility class, so callers must handle a missing header.
    /// </summary>
    public static string GetHttpHeader()
    {
        if (null != androidUtility)
        {
            return androidUtility.CallStatic<string>("getHttpHeader");
        }
        return null;
    }

    public static void TrackTrVideoAdClickLog(string appId, string pkg, string analyticsCate, string adId)
    {
        if (null != androidUtility)
        {
            androidUtility.CallStatic("trackTrVideoAdClickLog", appId, pkg, analyticsCate, adId);
        }
    }

    /// <summary>
    /// On Android the Java value is divided by 1000 with integer division, dropping any remainder,
    /// e.g. 1500 gives 1. Otherwise it returns the current timestamp minus 600.
    /// </summary>
    public static long GetLastQuitTime()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (null != androidUtility)
            {
                return androidUtility.CallStatic<long>("GetLastQuitTime") / 1000;
            }
        }
        long currentTime = Utils.TimeUtil.GetCurrentUnixTimeStamp();
        currentTime -= 600;
        return currentTime;
    }

    /// <summary>
    /// The value is passed to Java as a string with no conversion here.
    /// </summary>
    public static void SetNextWelcomeBackMaxFans(string maxFansNextTime)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (null != androidUtility)
            {
                androidUtility.CallStatic("SetNextWelcomeBackMaxFans", maxFansNextTime);
            }
        }
    }

    /// <summary>
    /// Falls back to Unity's persistent data path, like GetCachedPath.
    /// </summary>
    public static string GetPhotoSavePath()
    {
        if (null != androidUtility)
        {
            return androidUtility.CallStatic<string>("getPhotoSavePath");
        }

        return Application.persistentDataPath;
    }

}

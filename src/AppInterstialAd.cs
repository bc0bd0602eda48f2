/*
 * Static wrappers over AndroidAdBridge for interstitial ads that suppress everything for ad-free
 * users or when the superior bundle is unlocked: loads and shows become no-ops and the loaded
 * checks return false.
 */
using UnityEngine;

public class AppInterstialAd
{
    public static void LoadAd(int viewId) {
	    if (PlatformUtils.IsAdFreeUser() || PlatformUtils.IsSuperiorBundleUnlocked())
		    return;
	    // Needs AndroidAdBridge.Awake to have run first.
	    AndroidAdBridge.Instance.LoadAd (viewId);
    }


	public static void ShowAd(int viewId) {
		if (PlatformUtils.IsAdFreeUser() || PlatformUtils.IsSuperiorBundleUnlocked())
			return;
		AndroidAdBridge.Instance.ShowAd (viewId);
	}

	public static bool isAdLoaded(int viewId) {
		if (PlatformUtils.IsAdFreeUser() || PlatformUtils.IsSuperiorBundleUnlocked())
			return false;
		return AndroidAdBridge.Instance.IsAdLoaded (viewId);
	}

	public static bool IsAdLoadedWhenShow(int viewId) {
		if (PlatformUtils.IsAdFreeUser() || PlatformUtils.IsSuperiorBundleUnlocked())
			return false;
		return AndroidAdBridge.Instance.IsAdLoadedWhenShow (viewId);
	}
}

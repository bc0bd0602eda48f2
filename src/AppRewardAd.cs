/*
 * Describes one rewarded video slot as a native view id plus the event names used when it loads,
 * rewards, closes or is clicked, with settable actions for each outcome. RegisterCallbacks ties
 * those actions to the bridge's per-id tables, and the remaining methods forward to
 * AndroidAdBridge.Instance with this view id. The static fields are the fixed slots, each with its
 * own id.
 */
using System;
using UnityEngine;

public class AppRewardAd
{
	public AppRewardAd(int viewId, string eventLoaded, string eventRewarded, string eventClosed, string eventClicked) {
		this.ViewId = viewId;
		this.EventLoaded = eventLoaded;
		this.EventRewarded = eventRewarded;
		this.EventClosed = eventClosed;
		this.EventClicked = eventClicked;
	}

	public Action OnVideoLoaded { get; set; }
	public Action OnVideoRewarded { get; set; }
	public Action OnVideoClosed { get; set; }
	public Action OnVideoClicked { get; set; }
	/// <summary>
	/// VideoController.Init leaves this one unset, so failures do nothing unless a caller assigns
	/// it.
	/// </summary>
	public Action OnVideoFailure { get; set; }


	public int ViewId { get; private set; }
	public string EventLoaded { get; private set; }
	public string EventRewarded { get; private set; }
	public string EventClosed { get; private set; }
	public string EventClicked { get; private set; }

	public static AppRewardAd Double = new AppRewardAd(7, "doubleVideoLoaded", "doubleVideoRewarded", "doubleVideoClosed", "doubleVideoClicked");
	public static AppRewardAd Hint = new AppRewardAd(3, "hintVideoLoaded", "hintVideoRewarded", "hintVideoClosed", "hintVideoClicked");
	public static AppRewardAd OnlineHint = new AppRewardAd(11, "olHintVideoLoaded", "olHintVideoRewarded", "olHintVideoClosed", "olHintVideoClicked");
	public static AppRewardAd FreeCoin = new AppRewardAd(4, "freeCoinVideoLoaded", "freeCoinVideoRewarded", "freeCoinVideoClosed", "freeCoinVideoClicked");
	public static AppRewardAd ScratchCard = new AppRewardAd(31, "SCVideoLoaded", "SCVideoRewarded", "SCVideoClosed", "SCVideoClicked");
	public static AppRewardAd Relive = new AppRewardAd(9, "reliveVideoLoaded", "reliveVideoRewarded", "reliveVideoClosed", "reliveVideoClicked");
	public static AppRewardAd MoreTime = new AppRewardAd(10, "moreTimeVideoLoaded", "moreTimeVideoRewarded", "moreTimeVideoClosed", "moreTimeVideoClicked");

	public void RegisterCallbacks(AndroidAdBridge adBridge) {
		// Each wrapper reads the action property when the event fires, so actions may be assigned
		// or cleared after registration, and a null action is skipped.
		adBridge.RegisterAdLoaded (this.ViewId, delegate () {
			if (OnVideoLoaded != null)
				OnVideoLoaded ();
		});
		adBridge.RegisterAdRewarded (this.ViewId, delegate () {
			if (OnVideoRewarded != null)
				OnVideoRewarded ();
		});
		adBridge.RegisterAdClicked (this.ViewId, delegate () {
			if (OnVideoClicked != null)
				OnVideoClicked ();
		});
		adBridge.RegisterAdFailure (this.ViewId, delegate () {
			if (OnVideoFailure != null)
				OnVideoFailure ();
		});
		adBridge.RegisterAdClosed (this.ViewId, delegate () {
			if (OnVideoClosed != null)
				OnVideoClosed ();
			// After the close handler runs, the slot is reloaded only if the native side asks for
			// reloading on close.
			if (AndroidAdBridge.Instance.IsLoadAdOnVideoClose(this.ViewId))
				adBridge.LoadAd(this.ViewId);
		});
	}

	public void LoadAd() {
		AndroidAdBridge.Instance.LoadAd (this.ViewId);
	}

	public bool IsLoaded(){
		return AndroidAdBridge.Instance.IsAdLoaded (this.ViewId);
	}

	public bool IsLoadedWhenShow() {
		// Queries the native isAdLoadedWhenShow check, which VideoController uses before showing,
		// rather than the plain isAdLoaded.
		return AndroidAdBridge.Instance.IsAdLoadedWhenShow (this.ViewId);
	}

	public void ShowAd(){
		AndroidAdBridge.Instance.ShowAd (this.ViewId);
	}
}

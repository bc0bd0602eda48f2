/*
 * Owns the reward ad slots and connects each one to the game's event dispatcher. The static
 * constructor creates the singleton and lists six slots. AndroidAdBridge.Awake then calls Setup,
 * which assigns each slot's actions and registers them with the bridge. OnlineHint is not in the
 * list, so Setup leaves its view id unregistered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Reg;

public class VideoController
{
	public static List<AppRewardAd> ads = new List<AppRewardAd>();

	static VideoController() {
		Instance = new VideoController ();

		ads.Add (AppRewardAd.Double);
		ads.Add (AppRewardAd.Hint);
		ads.Add (AppRewardAd.FreeCoin);
		ads.Add (AppRewardAd.ScratchCard);
		ads.Add (AppRewardAd.Relive);
		ads.Add (AppRewardAd.MoreTime);
	} 

	public static VideoController Instance { get; private set; }

	public void Setup(AndroidAdBridge adBridge) {
		foreach (AppRewardAd ad in ads) {
			Init(ad);
			ad.RegisterCallbacks (adBridge);
		}
	}

	public bool TryLookVideo(AppRewardAd instance) {
		bool isLoaded = false;
		// A slot is shown only when its native IsLoadedWhenShow check passes, and the return value
		// tells the caller whether it was shown.
		if (IsLoaded(instance)) {
			isLoaded = true;
			instance.ShowAd ();
		}
		return isLoaded;
	}

	public bool IsLoaded(AppRewardAd instance) {
		bool isLoaded = false;
		if (instance != null) {
			isLoaded = instance.IsLoadedWhenShow ();
		}
		return isLoaded;
	}

	public void LoadAd(AppRewardAd instance) {
		if (instance != null) {
			instance.LoadAd ();
		}
	}

	void OnDestroy() {
		foreach (AppRewardAd ad in ads) {
			Destroy (ad);
		}
		ads.Clear ();
	}

	private void Init(AppRewardAd ad){
		ad.OnVideoLoaded = delegate() {
			EventDispatcher.DispatchEvent(
				ad.EventLoaded);
		};
		ad.OnVideoRewarded = delegate(){
			EventDispatcher.DispatchEventWith<string>(ad.EventRewarded, string.Empty);
			// Besides the event, each reward also bumps a stored reward count.
			CPlayerPrefs.AddRewardTimes();
		};
		ad.OnVideoClosed = delegate(){
			EventDispatcher.DispatchEvent(ad.EventClosed);
		};
		ad.OnVideoClicked = delegate(){
			EventDispatcher.DispatchEvent(ad.EventClicked);
		};
	}

	private void Destroy(AppRewardAd ad){
		ad.OnVideoLoaded = null;
		ad.OnVideoRewarded = null;
		ad.OnVideoClosed = null;
		ad.OnVideoClicked = null;
	}
}

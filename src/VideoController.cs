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

	private void Init(AppRewardAd obj){
		obj.OnVideoLoaded = delegate() {
			EventDispatcher.DispatchEvent(
				obj.EventLoaded);
		};
		obj.OnVideoRewarded = delegate(){
			EventDispatcher.DispatchEventWith<string>(obj.EventRewarded, string.Empty);
			CPlayerPrefs.AddRewardTimes();
		};
		obj.OnVideoClosed = delegate(){
			EventDispatcher.DispatchEvent(obj.EventClosed);
		};
		obj.OnVideoClicked = delegate(){
			EventDispatcher.DispatchEvent(obj.EventClicked);
		};
	}

	private void Destroy(AppRewardAd obj){
		obj.OnVideoLoaded = null;
		obj.OnVideoRewarded = null;
		obj.OnVideoClosed = null;
		obj.OnVideoClicked = null;
	}
}

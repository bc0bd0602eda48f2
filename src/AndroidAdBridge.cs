/*
 * Forwards ad requests from C# to a static Java class on Android and routes the native side's
 * callbacks back to C# actions keyed by view id. Awake publishes the singleton and builds five
 * callback tables, one each for loaded, rewarded, clicked, closed and failure. It then lets
 * VideoController register the reward ads into them, and each table holds at most one action per
 * view id. Off Android the Java class is never created, so every request becomes a no-op and every
 * query returns false or null. The video shown and closed callbacks also pause and resume game
 * time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// Interface with Android SDK for ad stuff
public class AndroidAdBridge : MonoBehaviour
{
    /// <summary>
    /// Stays null on any platform other than Android, and every forwarding method checks it first.
    /// </summary>
    private AndroidJavaClass adBridgeClass;
    private Dictionary<int, Action> adLoadedActions;	// Receive asynchronous events from the SDK
    private Dictionary<int, Action> adRewardedActions;	// Receive asynchronous events from the SDK
    private Dictionary<int, Action> adClickedActions;	// Receive asynchronous events from the SDK
    private Dictionary<int, Action> adClosedActions;	// Receive asynchronous events from the SDK
    private Dictionary<int, Action> adFailureActions;	// Receive asynchronous events from the SDK

    public static AndroidAdBridge Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        adLoadedActions = new Dictionary<int, Action>();
        adRewardedActions = new Dictionary<int, Action>();
        adClickedActions = new Dictionary<int, Action>();
        adClosedActions = new Dictionary<int, Action>();
        adFailureActions = new Dictionary<int, Action>();
        if (Application.platform == RuntimePlatform.Android) {
            // The Java class name is built from the app identifier, so an identifier
            // "com.example.game" looks up "com.example.game.adbridge.UnityAdBridge".
            adBridgeClass = new AndroidJavaClass(string.Format("{0}.adbridge.UnityAdBridge", Application.identifier));
        }

		// Must run after the tables above exist, because Setup registers callbacks into them
		// through the Register methods.
		VideoController.Instance.Setup(this);
    }

	public void LoadAd(int viewId) {
		if (adBridgeClass != null) {
			adBridgeClass.CallStatic("loadAd", viewId );
		}
	}

	public void ShowAd(int viewId) {
		if (adBridgeClass != null) {
			adBridgeClass.CallStatic("showAd", viewId );
		}
	}

	public bool IsAdLoaded (int viewId) {
		if (adBridgeClass != null) {
			return adBridgeClass.CallStatic<bool>("isAdLoaded", viewId);
		}
		return false;
	}

	public bool IsAdLoadedWhenShow (int viewId) {
		if (adBridgeClass != null) {
			return adBridgeClass.CallStatic<bool>("isAdLoadedWhenShow", viewId);
		}
		return false;
	}

	public void logMsg(string msg){
		if (adBridgeClass != null) {
			adBridgeClass.CallStatic("logMsg", msg );
		}
	}

	public bool IsLoadAdOnVideoClose (int viewId) {
		if (adBridgeClass != null) {
			return adBridgeClass.CallStatic<bool>("isLoadAdOnVideoClose", viewId);
		}
		return false;
	}

	public string GetTransferFlowAds () {
		if (adBridgeClass != null) {
			return adBridgeClass.CallStatic<string>("getTransferFlowAds");
		}
		return null;
	}

	#region callback from java

	public void OnAdLoaded(string viewIdString)
	{
		// The view id arrives as text, and int.Parse throws on text that is not a decimal integer;
		// an id with no registered action is ignored.
		int viewId = int.Parse(viewIdString);
		Action action = adLoadedActions.ContainsKey(viewId) ? adLoadedActions[viewId] : null;
		if (action != null){
			action();
		}
	}

	public void OnAdRewarded(string viewIdString)
	{
		int viewId = int.Parse(viewIdString);
		Action action = adRewardedActions.ContainsKey(viewId) ? adRewardedActions[viewId] : null;
		if (action != null){
			action();
		}
	}

	public void OnAdClicked(string viewIdString)
	{
		int viewId = int.Parse(viewIdString);
		Action action = adClickedActions.ContainsKey(viewId) ? adClickedActions[viewId] : null;
		if (action != null){
			action();
		}
	}

	public void OnAdClosed(string viewIdString)
	{
		int viewId = int.Parse(viewIdString);
		Action action = adClosedActions.ContainsKey(viewId) ? adClosedActions[viewId] : null;
		if (action != null){
			action();
		}
	}

	public void OnAdFailure(string viewIdString)
	{
		int viewId = int.Parse(viewIdString);
		Action action = adFailureActions.ContainsKey(viewId) ? adFailureActions[viewId] : null;
		if (action != null){
			action();
		}
	}

	public void OnVideoShown() {
		// Freezes game time while a video plays; OnVideoClosed restores it only when no dialog is
		// holding the game paused.
		Time.timeScale = 0;
	}

	public void OnVideoClosed() {
		if (!Dialog.GamePausedByDialog()) {
			Time.timeScale = 1;
		}
	}

	#endregion

	public void RegisterAdLoaded(int viewId, Action callback) {
		// Indexer assignment replaces any earlier callback for the same view id instead of adding
		// a second one.
		adLoadedActions[viewId] = callback;
	}

	public void RegisterAdRewarded(int viewId, Action callback) {
		adRewardedActions[viewId] = callback;
	}

	public void RegisterAdClicked(int viewId, Action callback) {
		adClickedActions[viewId] = callback;
	}

	public void RegisterAdClosed(int viewId, Action callback) {
		adClosedActions[viewId] = callback;
	}

	public void RegisterAdFailure(int viewId, Action callback) {
		adFailureActions[viewId] = callback;
	}

	public void OnReUpdate() {
		PlatformUtils.getConfigString(1);
	}

	public void OnVideoUploaded(){
		Reg.EventDispatcher.DispatchEvent(new AppEvent("video_uploaded"));
	}
}

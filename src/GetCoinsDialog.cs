/*
 * Offers a hint video for coins while pausing the game: Show sets the time scale to zero and Close
 * restores it and resumes the game. Watching closes the dialog and, if the box is checked, stops
 * it showing again. WatchVideo is static, so its listeners and reward flag live on the class; they
 * are removed when the ad closes, and coins are added only if a reward arrived.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetCoinsDialog : Dialog
{
    public GameObject checkedObject;
    /// <summary>
    /// Starts checked, so watching opts out of future showings unless the box is unticked.
    /// </summary>
    private bool isChecked = true;
    private static bool isRewarded;

    public override void Show() {
        base.Show();

        Time.timeScale = 0;
    }

    public void OnWatchClicked () {
        WatchVideo();
        Close();
        if (isChecked) {
            ConfigController.SetGetCoinsDontShowAgain();
        }
        
    }

    public static void WatchVideo() {
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("hintVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("hintVideoClosed", OnVideoClosed);
        AppRewardAd.Hint.ShowAd();
    }

    private static void OnVideoRewarded(AppEvent<string> evt) {
        isRewarded = true;
    }

    private static void OnVideoClosed(AppEvent evt) {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("hintVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("hintVideoClosed", OnVideoClosed);
        if (isRewarded) {
            isRewarded = false;
            AddCoinsAnimation.AddCoins(ConfigController.CoinsOnShopVideoReward, Vector3.zero);
        }
    }

    public void OnCheckClicked() {
        isChecked = ! isChecked;
        checkedObject.SetActive(isChecked);
    }
    
    public override void Close() {

        Time.timeScale = 1;

        base.Close(() => {
            GameEvents.GameResumeEvent.Invoke();
        }, true);
    }
}

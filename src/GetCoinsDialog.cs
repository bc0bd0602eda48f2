using UnityEngine;
using UnityEngine.UI;

public class GetCoinsDialog : Dialog
{
    public GameObject checkedObject;
    private bool isChecked = true;

    public override void Show() {
        base.Show();

        Time.timeScale = 0;
    }

    public void OnWatchClicked () {
        AppRewardAd.Hint.ShowAd();
        Close();
        if (isChecked) {
            ConfigController.SetGetCoinsDontShowAgain();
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

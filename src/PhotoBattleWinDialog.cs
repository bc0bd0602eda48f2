/*
 * Win dialog for a photo battle, opened by resource name through ShowDialog. On show it stops the
 * online music unless music is muted, and it offers back, next and share buttons. Back and the
 * device back event both go to the review scene or to the battle main scene, depending on
 * OnlineGameManager.isReview.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoBattleWinDialog : Dialog {

    [SerializeField]
    Button backBtn, nextBtn, shareBtn;

    public static void ShowDialog() {
        DialogUtil.ShowDialog("PhotoBattleWinDialog");
    }

    public override void Show() {
        base.Show();
        if (!CPlayerPrefs.GetBool("is_quiet_music", false)) {
            SoundManager.StopOnlineMusic();
        }
    }

    void Start() {
        backBtn.onClick.AddListener(OnBackClick);
        nextBtn.onClick.AddListener(OnNextClick);
        shareBtn.onClick.AddListener(OnShareClick);
    }

    public void OnBackClick() {
        SoundManager.ClickSound();
        if (OnlineGameManager.isReview) {
            SceneNavigator.GotoReview();
        } else {
            SceneNavigator.GotoBattleMain();
        }
    }

    public void OnNextClick() {
        SoundManager.ClickSound();
        SceneNavigator.GotoPhotoBattle(this);
    }

    public void OnShareClick() {
        SoundManager.ClickSound();
        // Share runs 0.3 s later, on a coroutine started on this dialog.
        Timer.Schedule(0.3f, () => {
            PlatformUtils.ShareLevel(SceneNavigator.feedModel.LevelID);
        }, this);
    }

    protected override bool HandleBackEvent() {
        OnBackClick();
        return true;
    }
}

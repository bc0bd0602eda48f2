/*
 * Shows the photo-battle failure screen. Show stops online music unless the quiet-music preference
 * is set. Start wires both buttons and, 0.2 seconds later, swaps the love image for left and right
 * pieces that rotate apart. Back, from either the button or the device, returns to review or
 * battle main depending on OnlineGameManager.isReview. Retry reverts level resources, then reloads
 * the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PhotoBattleFailDialog : Dialog {

    [SerializeField]
    Button backBtn, retryBtn;

    [SerializeField]
    private Image love, left, right;


    public static void ShowDialog() {
        DialogUtil.ShowDialog("PhotoBattleFailDialog");
    }

    public override void Show() {
        base.Show();
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))  {
			SoundManager.StopOnlineMusic();
		}
    }

    void Start() {
        backBtn.onClick.AddListener(OnBackClick);
        retryBtn.onClick.AddListener(OnRetryClick);
        Timer.Schedule(0.2f, () => {
            float rotateTime = 0.5f;//旋转动画时长
            love.gameObject.SetActive(false);
            left.gameObject.SetActive(true);
            right.gameObject.SetActive(true);
            // Left turns to +10 degrees and right to -10 degrees around Z over 0.5 s, so the two
            // halves lean apart.
            left.transform.DORotate(Vector3.forward * 10, rotateTime);
            right.transform.DORotate(Vector3.forward * -10, rotateTime);
        }, this);
    }

    public void OnBackClick() {
        SoundManager.ClickSound();
		if (OnlineGameManager.isReview) {
			SceneNavigator.GotoReview();
		} else {
        	SceneNavigator.GotoBattleMain();
		}
    }

	public void OnRetryClick() {
        SoundManager.ClickSound();
		OnlineGameManager.Instance.LevelResRevert();
        SceneNavigator.RetryScene();
    }

    /// <summary>
    /// Device back behaves exactly like the back button and consumes the event.
    /// </summary>
    protected override bool HandleBackEvent() {
        OnBackClick();
        return true;
    }
}

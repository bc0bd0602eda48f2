/*
 * Adds a back button and a user-name label to the base feed top bar. Back, avatar and logout all
 * hand off through jumpCallBack; logout waits one second before calling it.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UserInfoTopBar : BaseFeedTopBar {

	[SerializeField] Button backBtn;
	[SerializeField] Text userName;

	protected override void Start() {
		base.Start();
		backBtn.onClick.AddListener(OnBackClick);
	}

	protected override void LoadUserInfo() {
		base.LoadUserInfo();
		// The label may be unassigned in some layouts, so the name is only written when it exists.
		if (userName != null) {
			userName.text = userInfo.Name;
		}
	}

	void OnDestroy() {
		backBtn.onClick.RemoveAllListeners();
	}

	/********************************** Callbacks **********************************/

	public void OnBackClick() {
		if (jumpCallBack != null) jumpCallBack();
	}

	public void OnAvatarClick() {
		UserInfoDialog.Open(jumpCallBack);
	}

	public void OnLogoutClick() {
		LoadingDialog2.StartLoading();
		LoginHelper.Logout(gameObject);
		// Passing this ties the delayed close of the loading dialog, and the jump, to this bar.
		Timer.Schedule(1f, () => {
			LoadingDialog2.EndLoading(false);
			if (jumpCallBack != null) jumpCallBack();
		}, this);
		PlatformUtils.ReportEvent("online", "logout", string.Empty);
	}

}

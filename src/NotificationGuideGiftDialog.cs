using UnityEngine;
using UnityEngine.UI;
using Reg;

public class NotificationGuideGiftDialog : Dialog {
	public void OnOKButtonClicked() {
		PlatformUtils.RequestNotification();
		Close();
	}
}

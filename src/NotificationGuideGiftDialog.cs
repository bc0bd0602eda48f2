/*
 * The OK button calls the platform notification request, then closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationGuideGiftDialog : Dialog {
	public void OnOKButtonClicked() {
		PlatformUtils.RequestNotification();
		Close();
	}
}

/*
 * Switches a rewarded-ad button between its loading image and its video image; exactly one of the
 * two is active after each call.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardedAdButton : MonoBehaviour {
    public Image loading;
    public Image videoImage;

    public void ShowLoading(bool isLoading)
    {
        loading.gameObject.SetActive(isLoading);
        videoImage.gameObject.SetActive(!isLoading);
    }
}

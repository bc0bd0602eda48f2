/*
 * Same loading/video image toggle as the ad button, plus a Button property that looks up the
 * Button component on every access.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardedVideoButton : MonoBehaviour
{
    public Image loading;
    public Image videoImg;

    public void ShowLoading(bool isLoading)
    {
        loading.gameObject.SetActive(isLoading);
        videoImg.gameObject.SetActive(!isLoading);
    }

    public Button Button
    {
        get { return GetComponent<Button>(); }
    }
}

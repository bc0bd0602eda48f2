/*
 * Victory dialog whose back button, close button and back event all play a click sound and
 * navigate to the battle main scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeWinDialog : Dialog
{
    [SerializeField]
    private Button backBtn;
    [SerializeField]
    private Button closeBtn;
    // ------------------------------ Method ------------------------------
    public static void ShowDialog()
    {
        DialogUtil.ShowDialog("ChallengeWinDialog");
    }

    void Start()
    {
        backBtn.onClick.AddListener(OnBackClick);
        closeBtn.onClick.AddListener(OnBackClick);
    }

    public void OnBackClick()
    {
        SoundManager.ClickSound();
        SceneNavigator.GotoBattleMain();
    }

    protected override bool HandleBackEvent()
    {
        OnBackClick();
        // Returning true reports the back event as handled after navigating away.
        return true;
    }
}

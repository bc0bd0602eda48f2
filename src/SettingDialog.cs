/*
 * Settings dialog with sound, music and notification toggles, plus contact, rate and close
 * actions. Sound and music state live in CPlayerPrefs under is_quiet_sound and is_quiet_music.
 * Notification state is read from PlatformUtils on Show and cached in isNotificationOn. Every
 * toggle flips its value, then UpdateButtons redraws all three icons from those sources.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingDialog : Dialog
{
    [SerializeField]
    private Button btnSound;
    [SerializeField]
    private Button btnMusic;
    [SerializeField]
    private Button btnNotification;

    [SerializeField]
    private Sprite btnSoundSprite;
    [SerializeField]
    private Sprite btnSoundCloseSprite;
    [SerializeField]
    private Sprite btnMusicSprite;
    [SerializeField]
    private Sprite btnMusicCloseSprite;
    [SerializeField]
    private Sprite btnNotificationSprite;
    [SerializeField]
    private Sprite btnNotificationCloseSprite;

    private bool isNotificationOn;

    public override void Show()
    {
        base.Show();
        SoundManager.isQuiet = CPlayerPrefs.GetBool("is_quiet_sound", false);
        isNotificationOn = PlatformUtils.IsNotificationOn();
        UpdateButtons();
    }

    public void OnSoundClicked()
    {
        // The click sound plays only when turning sound off, and before isQuiet is set, since
        // PlaySound returns early while quiet.
        if (CPlayerPrefs.GetBool("is_quiet_sound", false))
        {
            SoundManager.isQuiet = false;
            CPlayerPrefs.SetBool("is_quiet_sound", false);
        }
        else
        {
            SoundManager.ClickSound();
            SoundManager.isQuiet = true;
            CPlayerPrefs.SetBool("is_quiet_sound", true);
        }
        UpdateButtons();
    }

    public void OnMusicClicked()
    {
        // Turning music on restarts the home track. Turning it off stops music only if the home
        // track is the current one, because StopMusic checks the name.
        SoundManager.ClickSound();
        if (CPlayerPrefs.GetBool("is_quiet_music", false))
        {
            CPlayerPrefs.SetBool("is_quiet_music", false);
            SoundManager.PlayHomeMusic();
        }
        else
        {
            CPlayerPrefs.SetBool("is_quiet_music", true);
            SoundManager.StopHomeMusic();
        }
        UpdateButtons();
    }

    public void OnNotificationClicked()
    {
        SoundManager.ClickSound();
        isNotificationOn = !isNotificationOn;
        PlatformUtils.SetIsNotificationOn(isNotificationOn);
        UpdateButtons();
    }

    public void OnContactUsClicked()
    {
        SoundManager.ClickSound();
        PlatformUtils.ContactUs();
    }

    public void OnRateUsClicked()
    {
        SoundManager.ClickSound();
        PlatformUtils.RateUs();
    }

    public void OnCloseClicked()
    {
        Close();
    }

    private void UpdateButtons()
    {
        CustomUtil.SetButtonImg(btnSound, CPlayerPrefs.GetBool("is_quiet_sound", false) ? btnSoundCloseSprite : btnSoundSprite);
        CustomUtil.SetButtonImg(btnMusic, CPlayerPrefs.GetBool("is_quiet_music", false) ? btnMusicCloseSprite : btnMusicSprite);
        // The notification icon is inverted from the others: its plain sprite means on, while for
        // sound and music the close sprite means muted.
        CustomUtil.SetButtonImg(btnNotification, isNotificationOn ? btnNotificationSprite : btnNotificationCloseSprite);
    }
}

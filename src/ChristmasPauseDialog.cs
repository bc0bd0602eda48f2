/*
 * Pause menu for Christmas levels. It toggles sound and music, stores each setting as a boolean
 * preference and swaps the matching button sprite. It also resumes the game or leaves it for home
 * or the chapter list. Every close sets Time.timeScale to 1 and, once the close finishes, fires
 * the game resume event unless a navigation button cleared resumeTimer first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChristmasPauseDialogContext : DialogContext
{
    public ChristmasPauseDialogContext()
    {
    }
    public bool ConsumesHeartIfQuit { get; set; }
}
public class ChristmasPauseDialog : Dialog<ChristmasPauseDialogContext>
{
    // ------------------------------ Field ------------------------------
    [SerializeField]
    private Button btnSound;
    [SerializeField]
    private Button btnMusic;
    [SerializeField]
    private Button btnContinue;
    [SerializeField]
    private Button btnHome;
    [SerializeField]
    private Button btnLevelList;
    [SerializeField]
    private Button btnFeedback;
    [SerializeField]
    private Sprite btnMusicCloseSprite;
    [SerializeField]
    private Sprite btnMusicSprite;
    [SerializeField]
    private Sprite btnSoundCloseSprite;
    [SerializeField]
    private Sprite btnSoundSprite;
    /// <summary>
    /// Mirrors the music-muted preference and decides which way ChangeMusic toggles.
    /// </summary>
    private bool isQuietBGM;
    /// <summary>
    /// Cleared by the home and level list buttons before they close the dialog, so leaving the
    /// level does not fire the resume event.
    /// </summary>
    private bool resumeTimer = true;

    // ------------------------------ Method ------------------------------
    private void Start()
    {
        btnSound.onClick.AddListener(ChangeSound);
        btnMusic.onClick.AddListener(ChangeMusic);
        btnContinue.onClick.AddListener(ClickContinue);
        btnHome.onClick.AddListener(GoHomeScene);
        btnLevelList.onClick.AddListener(GoLevelListScene);
        SetSoundAndMusicFirstTime();
    }
    private void SetSoundAndMusicFirstTime()
    {
        #region 音效
        // When the preference is false it is written back explicitly as false; in both branches
        // SoundManager.isQuiet and the button sprite follow the stored value.
        if (!CPlayerPrefs.GetBool("is_quiet_sound", false))
        {
            SoundManager.isQuiet = false;
            CPlayerPrefs.SetBool("is_quiet_sound", false);
            CustomUtil.SetButtonImg(btnSound, btnSoundSprite);//普通声音
        }
        else
        {
            SoundManager.isQuiet = CPlayerPrefs.GetBool("is_quiet_sound", false);
            CustomUtil.SetButtonImg(btnSound, btnSoundCloseSprite);//静音声音
        }
        #endregion
        #region 背景音乐
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
        {
            isQuietBGM = false;
            CPlayerPrefs.SetBool("is_quiet_music", false);
            CustomUtil.SetButtonImg(btnMusic, btnMusicSprite);//背景音乐
        }
        else
        {
            isQuietBGM = CPlayerPrefs.GetBool("is_quiet_music", false);
            CustomUtil.SetButtonImg(btnMusic, btnMusicCloseSprite);//静音背景音乐
        }
        #endregion
    }
    /// <summary>
    /// Reads the stored preference rather than a field to decide direction; the click sound plays
    /// only when muting, and it plays before isQuiet is set to true.
    /// </summary>
    private void ChangeSound()
    {
        if (CPlayerPrefs.GetBool("is_quiet_sound", false))
        {
            SoundManager.isQuiet = false;
            CPlayerPrefs.SetBool("is_quiet_sound", false);
            CustomUtil.SetButtonImg(btnSound, btnSoundSprite);//普通声音
        }
        else
        {
            SoundManager.ClickSound();
            SoundManager.isQuiet = true;
            CPlayerPrefs.SetBool("is_quiet_sound", true);
            CustomUtil.SetButtonImg(btnSound, btnSoundCloseSprite);//静音声音
        }
    }
    private void ChangeMusic()
    {
        // Unmuting restarts only the Christmas music, while muting stops home, level, online and
        // Christmas music together.
        SoundManager.ClickSound();
        if (isQuietBGM)
        {
            SoundManager.PlayChristmasMusic();
            isQuietBGM = false;
            CPlayerPrefs.SetBool("is_quiet_music", false);
            CustomUtil.SetButtonImg(btnMusic, btnMusicSprite);//背景音乐
        }
        else
        {
            SoundManager.StopHomeMusic();
            SoundManager.StopLevelMusic();
            SoundManager.StopOnlineMusic();
            SoundManager.StopChristmasMusic();
            isQuietBGM = true;
            CPlayerPrefs.SetBool("is_quiet_music", true);

            CustomUtil.SetButtonImg(btnMusic, btnMusicCloseSprite);//静音背景音乐
        }
    }
    private void ClickContinue()
    {
        Close();
        SoundManager.ClickSound();
    }
    public void OnCcClicked()
    {
        ChristmasLevelInfo currentLevelInfo = ChristmasLevelManager.Instance.GetCurrentLevelInfo();
    }

    public void OnUrlClicked()
    {
        ChristmasLevelInfo currentLevelInfo = ChristmasLevelManager.Instance.GetCurrentLevelInfo();
    }

    public override void Close()
    {
        // resumeTimer is read only when the close callback runs, so any caller that wants to skip
        // the resume event must clear it before calling Close.
        base.Close(() =>
        {
            if (resumeTimer)
            {
                GameEvents.GameResumeEvent.Invoke();
            }
        });
        // Runs right away rather than in the callback, and whatever resumeTimer holds.
        Time.timeScale = 1;
    }
    //回到主城
    private void GoHomeScene()
    {
        SoundManager.ClickSound();
        // Navigation is requested first, then resumeTimer is cleared before Close so the resume
        // event is skipped.
        SceneNavigator.GoHome();
        resumeTimer = false;
        Close();
    }
    //回到局面列表
    private void GoLevelListScene()
    {
        SoundManager.ClickSound();
        SceneNavigator.GotoChapterList(false);
        resumeTimer = false;
        Close();
    }

    private void GoFeedback()
    {
    }

    private void OnDestroy()
    {
        // Removes exactly the five listeners added in Start.
        btnSound.onClick.RemoveListener(ChangeSound);
        btnMusic.onClick.RemoveListener(ChangeMusic);
        btnContinue.onClick.RemoveListener(ClickContinue);
        btnHome.onClick.RemoveListener(GoHomeScene);
        btnLevelList.onClick.RemoveListener(GoLevelListScene);
    }
}

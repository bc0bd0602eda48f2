/*
 * Pause menu shown over a running level or battle: opening it stops every music track, pauses
 * sound effects and raises the game-pause event, and its buttons toggle audio, resume play, or
 * leave for home, a level list or level feedback. Sound and music on/off state lives in the
 * "is_quiet_sound" and "is_quiet_music" player prefs, mirrored by SoundManager.isQuiet and the
 * isQuietBGM field. Closing through Close() raises the resume event unless a leave button cleared
 * resumeTimer, and restarts the battle or level music when music is not muted.
 */
using UnityEngine;
using UnityEngine.UI;


public class PauseDialog : Dialog<PauseDialogContext>
{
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
	/// Mirrors the "is_quiet_music" pref; Close reads it to decide whether to restart music.
	/// </summary>
	private bool isQuietBGM;
	/// <summary>
	/// Cleared by the home and level-list buttons so that closing on the way out does not raise the
	/// resume event.
	/// </summary>
	private bool resumeTimer = true;
	
	void Start()
	{
		btnSound.onClick.AddListener(ChangeSound);
        btnContinue.onClick.AddListener(ClickContinue);
		btnHome.onClick.AddListener(GoHomeScene);
		btnLevelList.onClick.AddListener(GoLevelListScene);
		btnFeedback.onClick.AddListener(GoFeedback);
		
		// The feedback button is hidden whenever the context hides chapters.
		btnFeedback.gameObject.SetActive(!dialogContext.IsHideChapter);

        SetSoundAndMusicFirstTime();
		
		GameEvents.GamePauseEvent.Invoke();
	}

	/** 第一次进入该页面设置音乐音效，缺省状态是播放声音音乐 */
	private void SetSoundAndMusicFirstTime()
	{
		// When the flag is false or missing it is written back as false, so the key exists after
		// the first pause.
		if (!CPlayerPrefs.GetBool("is_quiet_sound", false))
		{
			SoundManager.isQuiet = false;
			CPlayerPrefs.SetBool("is_quiet_sound", false);
			CustomUtil.SetButtonImg(btnSound, btnSoundSprite);
		}
		else
		{
			SoundManager.isQuiet = CPlayerPrefs.GetBool("is_quiet_sound", false);
			CustomUtil.SetButtonImg(btnSound, btnSoundCloseSprite);
		}

		if (!CPlayerPrefs.GetBool("is_quiet_music", false))
		{
			isQuietBGM = false;
			CPlayerPrefs.SetBool("is_quiet_music", false);
			CustomUtil.SetButtonImg(btnMusic, btnMusicSprite);
		}
		else
		{
			isQuietBGM = CPlayerPrefs.GetBool("is_quiet_music", false);
			CustomUtil.SetButtonImg(btnMusic, btnMusicCloseSprite);
		}
		// All music stops and effects pause whatever the prefs say; Close later restarts only the
		// current mode's track, and only when music is not muted.
		SoundManager.StopHomeMusic();
		SoundManager.StopLevelMusic();
		SoundManager.StopOnlineMusic();
		SoundManager.StopChristmasMusic();
		
		SoundManager.PauseSoundEffectMusic();
	}
	
	/// <summary>
	/// Flips the sound pref and icon, then also flips music through ChangeMusic, so one tap toggles
	/// both: with sound on and music off, a tap leaves sound off and music on.
	/// </summary>
	private void ChangeSound()
	{
		if (CPlayerPrefs.GetBool("is_quiet_sound", false))
		{
			SoundManager.isQuiet = false;
			CPlayerPrefs.SetBool("is_quiet_sound", false);
			CustomUtil.SetButtonImg(btnSound, btnSoundSprite);
			FirebaseAnalyticsUtil.recordUserBehavior("Pause_sound_on");
		}
		else
		{
			// Played before muting so the tap on the mute button is still heard.
			SoundManager.ClickSound();

			SoundManager.isQuiet = true;
			CPlayerPrefs.SetBool("is_quiet_sound", true);
			CustomUtil.SetButtonImg(btnSound, btnSoundCloseSprite);
			FirebaseAnalyticsUtil.recordUserBehavior("Pause_sound_off");
		}
		// 更换背景音效 使其暂停或者播放
		ChangeMusic();
	}
	
	/// <summary>
	/// Turning music on only updates the pref and icon; the track itself restarts in Close.
	/// </summary>
	private void ChangeMusic()
	{
		SoundManager.ClickSound();

		if (isQuietBGM)
		{
			isQuietBGM = false;
			CPlayerPrefs.SetBool("is_quiet_music", false);
			CustomUtil.SetButtonImg(btnMusic, btnMusicSprite);
			FirebaseAnalyticsUtil.recordUserBehavior("Pause_music_on");

		}
		else
		{
			SoundManager.StopHomeMusic();
			SoundManager.StopLevelMusic();
			SoundManager.StopOnlineMusic();
			SoundManager.StopChristmasMusic();

			isQuietBGM = true;
			CPlayerPrefs.SetBool("is_quiet_music", true);
			CustomUtil.SetButtonImg(btnMusic, btnMusicCloseSprite);
			FirebaseAnalyticsUtil.recordUserBehavior("Pause_music_off");
		}
	}

    private void ClickContinue()
	{
		Close();
		FirebaseAnalyticsUtil.recordUserBehavior("Pause_play");
	}

	/// <summary>
	/// This method and OnUrlClicked open the current level author's links and do nothing when the
	/// level has no author.
	/// </summary>
	public void OnCcClicked()
	{
		LevelInfo level = LevelManager.Instance.GetCurrentLevelInfo();
		if (level.Author != null)
		{
			Application.OpenURL(level.Author.CCUrl);
		}
	}

	public void OnUrlClicked()
	{
		LevelInfo level = LevelManager.Instance.GetCurrentLevelInfo();
		if (level.Author != null)
		{
			Application.OpenURL(level.Author.Url);
		}
	}

    public override void Close()
	{
		// The resume event goes in the close callback and is skipped when resumeTimer was cleared.
		base.Close(() =>
		{
			if (resumeTimer)
			{
				GameEvents.GameResumeEvent.Invoke();
			}
		});
		if (!isQuietBGM)
		{
			if (dialogContext.GameMode == GameMode.Battle)
			{
				SoundManager.PlayOnlineMusic();
			}
			else
			{
				SoundManager.PlayLevelMusic();
			}
		}
	}

	private void GoHomeScene()
	{
		resumeTimer = false;
		SoundManager.ClickSound();
		// Leaves at once when quitting costs nothing (infinite hearts, or a context that does not
		// charge a heart); otherwise the pause closes and QuitGameDialog asks the player to
		// confirm spending a heart.
		if (WalletManager.Instance.IsHeartsInfinite() || !dialogContext.ConsumesHeartIfQuit)
		{
			SceneNavigator.GoHome();
		}
		else
		{
			Close();
			DialogUtil.ShowDialogWithContext<QuitGameDialogContext>("QuitGameDialog", new QuitGameDialogContext
			{
				TargetAction = QuitGameTargetType.GoHome
			});
		}
		FirebaseAnalyticsUtil.recordUserBehavior("Pause_home");
	}
	
	private void GoLevelListScene()
	{
		resumeTimer = false;
		SoundManager.ClickSound();
		// Battle mode returns early, so the list analytics event is not recorded for it.
		if (dialogContext.GameMode == GameMode.Battle)
		{
			if (OnlineGameManager.isReview)
			{
				SceneNavigator.GotoReview();
			}
			else
			{
				SceneNavigator.GotoBattleMain();
			}
			return;
		}
		// When chapters are hidden the list opens directly, with no heart check.
		if(dialogContext.IsHideChapter)
		{
			SceneNavigator.GotoChapterList(false);
		}
		else if (WalletManager.Instance.IsHeartsInfinite() || !dialogContext.ConsumesHeartIfQuit)
		{
		    SceneNavigator.GotoChapterList(false);
		}
		else
		{
			Close();
			DialogUtil.ShowDialogWithContext<QuitGameDialogContext>("QuitGameDialog", new QuitGameDialogContext
			{
				TargetAction = QuitGameTargetType.GoToList
			});
		}
		FirebaseAnalyticsUtil.recordUserBehavior("Pause_list");
	}
	
	private void GoFeedback()
	{
	    // Calls the two-argument Close directly, so the override is skipped: no resume event and
	    // no music restart before the preference dialog opens.
	    Close(() =>
	    {
	        int chapter = LevelManager.Instance.CurrentChapter;
	        int level = LevelManager.Instance.CurrentLevel;
	        ChapterInfo chapterInfo = LevelManager.Instance.GetCurrentChapter();
	        LevelInfo levelInfo = LevelManager.Instance.GetLevelInfo(chapterInfo, level);
	        // The context's LevelId wins when set; otherwise the id comes from the current chapter
	        // and level.
	        string levelId = string.IsNullOrEmpty(this.dialogContext.LevelId) ? levelInfo.Id.ToString() : this.dialogContext.LevelId;
	        DialogUtil.ShowDialogWithContext<PreferDialogContext>("PreferDialog", new PreferDialogContext(levelId));
	        PlatformUtils.ReportEvent("game", "feedBack", "click");
	    }, true);
	}
	
	public void OnClosedClicked()
	{
		Close();
		FirebaseAnalyticsUtil.recordUserBehavior("Pause_close");
	}

	void OnDestroy()
	{
		btnSound.onClick.RemoveListener(ChangeSound);
		btnContinue.onClick.RemoveListener(ClickContinue);
		btnHome.onClick.RemoveListener(GoHomeScene);
		btnLevelList.onClick.RemoveListener(GoLevelListScene);
		btnFeedback.onClick.RemoveListener(GoFeedback);
    }
}

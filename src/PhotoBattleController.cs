/*
 * Controls a timed spot-the-difference round on a level taken from the online manager. Start loads
 * the config, shows the author, uploads play history, then pauses until the countdown event
 * resumes play and music. If no config exists, Start returns before the base setup. On a win,
 * ordinary levels show the result dialog after a touch animation, while challenge levels fetch the
 * next config and either load it into the same game area or finish with the challenge win dialog.
 * Failing shows the fail animation and dialog, and both outcomes report analytics with the
 * wrong-guess count.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoBattleController : BaseGameController
{
	[SerializeField]
	private Button backBtn;
	[SerializeField]
	private GameObject userInfo;
	[SerializeField]
	private WebImage avatar;
	[SerializeField]
	private Text avatarInfo;
	private LevelResConfig levelResConfig;

	/// <summary>
	/// Seconds removed per wrong tap. Start copies it into the base TIME_DECREASE_ON_WRONG, and it
	/// is also passed to the bottom bar and the reduce-time animation.
	/// </summary>
	public const float ONLINE_TIME_DECREASE_ON_WRONG = 15f;
	public const float TIME_LEFT_TO_WARNING = 10f;

	protected override void Start()
	{
		levelResConfig = Singleton<OnlineGameManager>.Instance.GetLevelResConfig();
		if (levelResConfig == null)
		{
            // The fallback gives later code a non-null config, but base.Start and the countdown
            // listener are skipped on this path.
            levelResConfig = new LevelResConfig { LevelId = "000000" };
			return;
		}
		LoadingAvatarInfo();
		gameArea.SetBattleMatch(levelResConfig);
		base.Start();
		UserFav.Instance.SavePlayHistoryAndUpload(levelResConfig.LevelId, gameObject);
		PlatformUtils.ReportEvent("online", "play", levelResConfig.LevelId);
		// Play starts paused. OnCountdownEnd resumes it when LevelStartCountdownEvent fires, and
		// OnDestroy removes that listener.
		OnPause();
		GameEvents.LevelStartCountdownEvent.AddListener(OnCountdownEnd);
		TIME_DECREASE_ON_WRONG = ONLINE_TIME_DECREASE_ON_WRONG;
	}

	void LoadingAvatarInfo()
	{
		// Try-play rounds hide the author panel. Otherwise the feed model chosen before the scene
		// supplies the avatar and the name.
		if (TutorialTryDialog.isTryPlay){
			userInfo.gameObject.SetActive(false);
			return;
		}
		PhotoFeedModel _photoFeedModel = SceneNavigator.feedModel;
		avatar.SetWebSprite(_photoFeedModel.AvatarImageURL); 
		avatarInfo.text = string.Format("YOU ARE PLAYING {0}'S LEVEL", _photoFeedModel.AuthorName);
	}

	protected override void OnDestroy()
	{
        base.OnDestroy();
		// Clearing the try-play flag here means a later battle does not start as a try-play round.
		if (TutorialTryDialog.isTryPlay) {
			TutorialTryDialog.isTryPlay = false;
		}
        SoundManager.StopSoundEffect();
        GameEvents.LevelStartCountdownEvent.RemoveListener(OnCountdownEnd);
	}

	public void OnCountdownEnd()
	{
        OnResume();
		if (!CPlayerPrefs.GetBool("is_quiet_music", false)){
			SoundManager.PlayOnlineMusic();
		}
	}

	protected override void SetupBottomBar()
	{
		base.SetupBottomBar();
		bottomBar.SetDifferencesCount(levelResConfig.ItemsPos.Count);
		if(levelResConfig.ItemsPos.Count>0){
            // The time allowed is 30 seconds per position, counting the level's own positions plus
            // the manager's extra count: 5 positions and 2 extra give 210 seconds. With no
            // positions, no total time is set here.
            int posCount = levelResConfig.ItemsPos.Count + Singleton<OnlineGameManager>.Instance.GetConfigPosCount();
            bottomBar.SetTotalTime(posCount * 30, ONLINE_TIME_DECREASE_ON_WRONG, TIME_LEFT_TO_WARNING);
		}
	}

	protected override void OnWin()
	{
		// Any other online type gets no win handling in this switch.
		switch (Singleton<OnlineGameManager>.Instance.GetOnlineType())
		{
		case OnlineType.CommonLevle:
			base.OnWin();
			CommonOnlineLevel();
			break;
		case OnlineType.ChallengeLevel:
			// In a challenge, base.OnWin runs only after the last level of the chain.
			gameArea.HideHint();
			ChallengeLevel();
			break;
		}
	}

	protected override void OnFailLogic()
	{
		base.OnFailLogic();
		float delaySec = 1.5f;
		// The hint ad is scheduled 1.5 seconds after failing, which is later than the fail dialog
		// at 1.2 seconds.
		if (shouldPlayHintVideoOnEnd){
			Timer.Schedule(delaySec, () => {
				AppRewardAd.OnlineHint.ShowAd();
                FirebaseAnalyticsUtil.recordUserBehavior("Finish_hint_ad_play");
				return;
            }, this);
		}

		OnlineFailAnimation.Show(canvas.transform);
		Timer.Schedule(1.2f, PhotoBattleFailDialog.ShowDialog, this);
		// Reports wrongCount@0. The level tag repeats the feed level id, for example P42_42.
		string extParas = string.Format("{0}@{1}", wrongCount, 0);
		PlatformUtils.ReportEvent("level_fail", string.Format("P{0}_{0}", SceneNavigator.feedModel.LevelID), extParas);
	}

	public void OnBackClick()
	{
		SoundManager.ClickSound();
		HandleBackEvent();
	}

	protected override void OnPauseClick()
	{
		DialogUtil.ShowDialogWithContext ("PhotoPauseDialog", 
			new PauseDialogContext {ConsumesHeartIfQuit = false, GameMode = GameMode.Battle, LevelId = levelResConfig.LevelId});
		OnPause();
	}

	void CommonOnlineLevel()
	{
		System.Action	action;
		float delaySec = 2.0f;
		// The hint ad appears at 1.5 seconds, the same delay as the touch animation.
		float displaySec = delaySec - 0.5f;
		if (shouldPlayHintVideoOnEnd) {	
			Timer.Schedule (displaySec, () => {
				AppRewardAd.OnlineHint.ShowAd ();
                FirebaseAnalyticsUtil.recordUserBehavior("Finish_hint_ad_play");
                return;
			}, this);			
		}
		// A try-play win consumes the flag and ends with the tutorial finish dialog instead of the
		// battle win dialog.
		if(TutorialTryDialog.isTryPlay){
			TutorialTryDialog.isTryPlay = false;
			action = TutorialFinishDialog.ShowDialog;
		}else{
			action = PhotoBattleWinDialog.ShowDialog;
		}
		Timer.Schedule(1.5f, () =>
			{
                TouchAnimation.Show("touch_good", () => 
                {
                    action();
                    return;
                });
				return;
			}, this);
		string extParas = string.Format("{0}@{1}@{2}", wrongCount, 0, bottomBar.GetElapsedTime());
		PlatformUtils.ReportEvent("level_finish", string.Format("P{0}_{0}", SceneNavigator.feedModel.LevelID), extParas);
	}

	void ChallengeLevel()
	{

		// A null next config ends the challenge chain: the type reverts to CommonLevle, the base
		// win logic runs, and the challenge win dialog shows. Otherwise the next level loads into
		// the game area, with UpdateBottomBar as its callback to reset the bar counters.
		levelResConfig = Singleton<OnlineGameManager>.Instance.GetLevelResConfig();
		Timer.Schedule(1.0f, () =>
			{
				if (levelResConfig == null)
				{
					Singleton<OnlineGameManager>.Instance.SetOnlineType(OnlineType.CommonLevle);
					base.OnWin();
                    ChallengeWinDialog.ShowDialog();
				}
				else
				{
					gameArea.NextLevel(levelResConfig, UpdateBottomBar);
				}
				return;
			}, this);
	}

	void UpdateBottomBar()
	{
		bottomBar.Clear();
		bottomBar.SetDifferencesCount(levelResConfig.ItemsPos.Count);
	}

	protected override void OnMatchedPositionEvent(AnswerPosition answerPosition)
	{
		base.OnMatchedPositionEvent(answerPosition);
		if (answerPosition == null)
		{
			return;
		}
		// For each match, the bottom bar's Bingo gives the slot item, and fireworks fly from the
		// tap position to it. A null position stops after the base handling.
		var targetItem = bottomBar.Bingo(null);
		ClueFireworksAnim.Show(answerPosition.Position, targetItem.transform.position, bottomBar.CollectFinishAnimation, 1.0f);
	}

	protected override void PlayCorrectSound(int index)
	{
		SoundManager.OnlineCorrectSound(index);
	}

	protected override void PlayHintSound()
	{
		SoundManager.HintSound();
	}

	protected override HintReduceTimerAnim CreateReduceTimePrefab()
	{
		HintReduceTimerAnim reduceTimerAnim = base.CreateReduceTimePrefab();
		reduceTimerAnim.Init(ONLINE_TIME_DECREASE_ON_WRONG);
		return reduceTimerAnim;
	}
}

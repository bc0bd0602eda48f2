/*
 * Builds and drives the level-complete screen from a WinDialogContext. Show sets the layout,
 * hidden-chapter guide, winning character, clue grid, animated buttons, first-pass coins, title
 * and ads. It also subscribes three double-video events, which OnDestroy removes. Those events
 * move the reward button through loading, clicked and rewarded states using the isClickVideoBtn
 * and isRewarded flags. On close they grant coins or open a spin dialog according to mGiftType.
 * The Next, level-list and back handlers choose the following scene; hidden chapters, in-house ads
 * and a retention test can each redirect Next.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Reg;
using System.Linq;

public class WinDialog : Dialog<WinDialogContext> {
	public CanvasGroup rewardGroup;
	public RewardedAdButton adButton;
	public Image btn1;
	public Image btn2;

	/// <summary>
	/// Set by the rewarded event and consumed by OnVideoClosed, which grants the gift only while it
	/// is true and then resets it.
	/// </summary>
	private bool isRewarded = false;
	/// <summary>
	/// Set once the video starts and never cleared. OnRewardVideoClicked therefore proceeds at most
	/// once per dialog, and later load events no longer re-enable the button.
	/// </summary>
	private bool isClickVideoBtn = false;

	public RawImage character;
	public Image[] clues;
	public GameObject imagePrefab;
	public GameObject imageCollectedPrefab;
	public GameObject coinContainer;
	public GameObject spinContainer;
	[SerializeField]
	private GameObject flashShadow;
	public Button coinGroupButton;
	public Button energyGroupButton;
	
	[Header("Float Video ad")]
	[SerializeField] public GameObject[]  floatVideoAdPositions;

	/// <summary>
	/// The shadow's starting local x. PlayVideoButtonAnim slides the shadow to the negated value,
	/// e.g. from -150 to 150.
	/// </summary>
	private float startFlashShadowX;
	private ChapterInfo chapterInfo;

	public Text titleText;

	[Header("New Mode Guide")]
	[SerializeField]
	public NewModeGuide newModeGuide;
	public Image star;
	public RectTransform starTarget;

	/// <summary>
	/// Chosen in ShowRewardButton for the finished level and left at the enum default when the
	/// reward button is hidden. It selects both the analytics tag and what OnReward grants.
	/// </summary>
	private GiftType mGiftType;

	/// <summary>
	/// Limits the in-house ad to one display, whether the 3-second timer or Next shows it. Once it
	/// is true, Next goes to the chapter list.
	/// </summary>
	private bool isInHouseAdShown = false;

    public override void Show() {
        base.Show();
		if (!CPlayerPrefs.GetBool("is_quiet_music", false))  {
			SoundManager.StopLevelMusic();
		}

		// Both buttons start fully transparent; PlatButtonAnim fades them in later.
		CustomUtil.SetGroupAlpha(btn1.gameObject, 0f);
		CustomUtil.SetGroupAlpha(btn2.gameObject, 0f);

		// Applies to screens near 3:4 portrait, where width/height is within 0.1 of 0.75 (e.g.
		// 768x1024 gives 0.75). The panel moves to y 180 and shrinks to 90%.
		if (Mathf.Abs((float)Screen.width/Screen.height - 0.75f) < 0.1f) {
			panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(panel.GetComponent<RectTransform>().anchoredPosition.x, 180);
			panel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}

		// Read before any tween moves the shadow, so the sweep mirrors the original position.
		startFlashShadowX = flashShadow.transform.localPosition.x;
		// When the context carries no ChapterInfo, the chapter is looked up by number. The rest of
		// Show dereferences the result, so it must not be null.
		chapterInfo = dialogContext.ChapterInfo == null ? LevelManager.Instance.GetChapter(dialogContext.Chapter) : dialogContext.ChapterInfo;
		// The guide is hidden after a new-mode finish and while in a hidden chapter. Otherwise it
		// stays visible unless the chapter's hidden chapter has an order other than the saved
		// hide_chapter_lock_progress.
		if (dialogContext.IsNewModeFinish)
		{
			newModeGuide.gameObject.SetActive(false);
		}
		else
		{
			bool isHideChapter = HideChapterManager.Instance.IsHideChapter();
			newModeGuide.gameObject.SetActive(!isHideChapter);
			if (!isHideChapter)
			{
				if (chapterInfo.HideChapterInfo != null)
				{
					int progressOrder = HideChapterManager.Instance.GetChapterOrder(chapterInfo.HideChapterInfo.id);
					int currentOrder = CPlayerPrefs.GetInt("hide_chapter_lock_progress", 0);
					if (progressOrder == currentOrder) {
						// The fourth argument is true only at the end of an even-numbered chapter.
						// For example, the last level of chapter 4 passes true, while chapter 3
						// passes false.
						newModeGuide.SetInfo(dialogContext.Chapter, dialogContext.Level, chapterInfo, dialogContext.Chapter % 2 == 0 && dialogContext.IsChapterEnd, dialogContext.IsFirstPass);
						if (dialogContext.IsFirstPass) {
							ShowNewModeStarAnim();
						}
						// At that same even-chapter end, the hidden chapter's order is stored as
						// the current order.
						if (dialogContext.Chapter % 2 == 0 && dialogContext.IsChapterEnd) {
							HideChapterManager.Instance.SetHideChapterCurrentOrder(HideChapterManager.Instance.GetChapterOrder(chapterInfo.HideChapterInfo.id));
						}
					} else {
						newModeGuide.gameObject.SetActive(false);
					}
				}
			}
		}

		ShowEndingCharacter();
		ShowClue();
		
		// Every level argument in this class is GetDisplayLevel() - 1, e.g. 11 when the display
		// level is 12.
		bool isShowRewardBtn = GiftManager.Instance.IsShowRewardButton(LevelManager.Instance.GetDisplayLevel() - 1);
		PlatButtonAnim(isShowRewardBtn);

		if (isShowRewardBtn) {
			ShowRewardButton();
		} else {
			adButton.gameObject.SetActive(false);
		}

		//show coin gift animation
		if (dialogContext.IsFirstPass) {
			// Coins fly from the ad button's position whether or not that button is active.
			AddCoinsAnimation.AddCoins(ConfigController.CoinsOnPassLevel, adButton.transform.position, true);
		}

		// Removed in OnDestroy, or earlier by OnReward when a spin is granted.
		EventDispatcher.AddEventListener<AppEvent<string>>("doubleVideoRewarded", OnVideoReward);
		EventDispatcher.AddEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
		EventDispatcher.AddEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);

		if (UserStrategy.ShouldShowRateusDialog()) {
			DialogUtil.ShowDialog("RateUsDialog");
			// is_rate_us is saved as soon as the rate dialog opens, regardless of what the player
			// does in it.
			CPlayerPrefs.SetBool("is_rate_us", true);
		}
		// Chapter ends get a fixed title for story 20 (depending on new-mode finish) or a random
		// win title; mid-chapter wins get a fixed title.
		if(dialogContext.IsChapterEnd) {
			if (chapterInfo.StoryId == 20) {
				if (dialogContext.IsNewModeFinish) {
					titleText.text = "Why does that girl look so strange?";
				} else {
					titleText.text = "Are you ready to dress up?";
				}
			} else {
				titleText.text = LevelManager.Instance.GetRandomWinTitle();
			}		
		}else{
			titleText.text = "GOOD JOB!";
		}

		var energyGroup = energyGroupButton.GetComponent<EnergyGroup>();
		if (energyGroup != null) {
			energyGroup.SetLogTag("Finish_head_live");
		}
		var coinGroup = coinGroupButton.GetComponent<CoinGroup>();
		if (coinGroup != null) {
			coinGroup.SetLogTag("Finish_head_coin");
		}

		FirebaseAnalyticsUtil.recordUserBehavior("Finish_show", LevelManager.Instance.GetDisplayLevel() - 1);

		ShowAdsIfNeeded();
    }

	private void ShowNewModeStarAnim()
	{
		// Runs 0.3 s after Show. The guide gains its star only when the fireworks animation
		// completes.
		Timer.Schedule(0.3f, () => {
			var imageRectTrans = star.GetComponent<RectTransform>();			
			ClueFireworksAnim.Show(imageRectTrans, starTarget.transform, true, () => {
				newModeGuide.AddStar();
			});
		}, this);
	}

	void ShowEndingCharacter() {
		// isEnd is true when Level equals the number of levels, e.g. level 10 of a 10-level
		// chapter.
		bool isEnd = dialogContext.Level == chapterInfo.LevelList.Length;
		character.texture = StoryAssetsManager.Instance.GetStoryWinCharacter(chapterInfo.StoryId, isEnd, dialogContext.IsNewModeFinish);
		character.SetNativeSize();
	}

	void ShowRewardButton() {
		rewardGroup.gameObject.SetActive(true);
		rewardGroup.alpha = 0;

		// If the double video is not ready, the button stays disabled and shows loading until
		// OnVideoLoaded enables it.
		if (AppRewardAd.Double.IsLoadedWhenShow()) {
			adButton.GetComponent<Button>().interactable = true;
			PlayVideoButtonAnim(adButton.gameObject);
		} else {
			adButton.GetComponent<Button>().interactable = false;
			adButton.ShowLoading (true);
		} 

		//update coins and spins
		mGiftType = GiftManager.Instance.GetWinpageGiftType(LevelManager.Instance.GetDisplayLevel() - 1);
		// Only the container for the chosen gift is shown; any other gift type hides both.
		coinContainer.SetActive(mGiftType == GiftType.Coin);
		spinContainer.SetActive (mGiftType == GiftType.SpinReward);
		PlatformUtils.ReportRealTimeEvent ("winpage_reward", "show", GetLogTag ());
	}

	/// <summary>
	/// The reward group appears at 0.6 s. The other two buttons also appear at 0.6 s, or at 2.2 s
	/// (0.6 + 1.6) when the reward button shows and the strategy does not allow them without delay.
	/// </summary>
	void PlatButtonAnim(bool isShowRewardBtn) {
		float rewardDelayTime = 0.6f;
		float btn3DelayTime = 0.6f;

		if (isShowRewardBtn && !UserStrategy.IsDoubleBtnNotDelayShow(LevelManager.Instance.GetDisplayLevel() - 1)) {
			btn3DelayTime = rewardDelayTime + 1.6f;
		}

		PlayFadeAndScaleAnim(btn1.gameObject, btn3DelayTime);
		PlayFadeAndScaleAnim(btn2.gameObject, btn3DelayTime);
		if (isShowRewardBtn) {
			PlayFadeAndScaleAnim(rewardGroup.gameObject.gameObject, rewardDelayTime);
		}
	}

	void PlayFadeAndScaleAnim(GameObject button, float delay) {
		// Scale starts at zero so the button grows while it fades in. SetUpdate(true) runs the
		// sequence on unscaled time, so a zero timeScale does not stall it.
		button.transform.localScale = Vector3.zero;
		Sequence sequenceJoin = DOTween.Sequence();
		sequenceJoin.Join(CustomUtil.DoGroupFade(button.gameObject, 1, 0.5f).SetDelay(delay));
		sequenceJoin.Join(button.transform.DOScale(1, 0.5f).SetDelay(delay));
		sequenceJoin.SetUpdate(true);		
	}

	void ShowClue() {
		if (HideChapterManager.Instance.IsHideChapter()) {
			ShowHideLevelClue();
			return;
		}

		// Clues fill the clue slots in level order through a running index, so the chapter's total
		// clue count must not exceed clues.Length. For example, levels with 2, 1 and 3 clues fill
		// slots 0-1, 2 and 3-5, and slots from 6 up are hidden.
		int cluesShown = 0;

		for (int i = 0; i < chapterInfo.LevelList.Length; i++) {
			var levelInfo = chapterInfo.LevelList[i];
			// A chapter already passed shows every clue as collected. Otherwise, only clues of
			// levels whose Order is at most PassedLevel are collected.
			if (dialogContext.Chapter <= LevelManager.Instance.PassedChapter) {
				for (int j = 0; j < levelInfo.Clues.Length; j++) {
					MarkClueCollected(levelInfo.Clues[j], cluesShown, true);
					cluesShown ++;
				}
			} else {
				for (int j = 0; j < levelInfo.Clues.Length; j++) {
					if (levelInfo.Order <= LevelManager.Instance.PassedLevel) {
						MarkClueCollected(levelInfo.Clues[j], cluesShown, true);
					} else {
						MarkClueCollected(levelInfo.Clues[j], cluesShown, false);
					}
					cluesShown ++;
				}
			}
		}
		for(int i = cluesShown; i < clues.Length; i ++)
		{
			clues[i].gameObject.SetActive(false);
		}
	}

	void ShowHideLevelClue()
	{
		int cluesShown = 0;
		for (int i = 0; i < chapterInfo.LevelList.Length; i++) {
			var levelInfo = chapterInfo.LevelList[i];
			// Hidden chapters use the progress index instead. Levels whose index is below it count
			// as collected, e.g. progress 2 marks levels 0 and 1.
			int passedIndex = HideChapterManager.Instance.GetHideChapterProgress();
			for (int j = 0; j < levelInfo.Clues.Length; j++) {
				if (i < passedIndex) {
					MarkClueCollected(levelInfo.Clues[j], cluesShown, true);
				} else {
					MarkClueCollected(levelInfo.Clues[j], cluesShown, false);
				}
				cluesShown ++;
			}
		}
		for(int i = cluesShown; i < clues.Length; i ++)
		{
			clues[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A collected clue sits inside a collected frame. An uncollected clue is the same 80x80 sprite
	/// tinted black at 60% alpha.
	/// </summary>
	void MarkClueCollected(Clue clue, int index, bool isCollected) {
		if (isCollected) {
			GameObject imageCollected = Instantiate(imageCollectedPrefab, clues[index].transform);
			GameObject cluesCollected = Instantiate(imagePrefab, imageCollected.transform);

			cluesCollected.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 80);
			cluesCollected.GetComponent<Image>().sprite = clue.GetSprite();
		} else {
			GameObject cluesCollected = Instantiate(imagePrefab, clues[index].transform);	                                     

			cluesCollected.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 80);
			cluesCollected.GetComponent<Image>().sprite = clue.GetSprite();
			cluesCollected.GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);				
		}
	}

	void OnDestroy() {
		UnRegisterAdCallBack ();
	}

	private void UnRegisterAdCallBack()
	{
		EventDispatcher.RemoveEventListener<AppEvent<string>> ("doubleVideoRewarded", OnVideoReward);
		EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoLoaded", OnVideoLoaded);
		EventDispatcher.RemoveEventListener<AppEvent>("doubleVideoClosed", OnVideoClosed);
	}

	/// <summary>
	/// Device back goes to the chapter list without logging and consumes the event.
	/// </summary>
	protected override bool HandleBackEvent ()
	{
		OnLevelListClicked ();	
		return true;
	}
	public void OnBackBtnClicked() {
		OnLevelListClicked ();			
		FirebaseAnalyticsUtil.recordUserBehavior("Finish_head_back", LevelManager.Instance.GetDisplayLevel() - 1);
	}

	public void OnLevelListBtnClicked() {
        SoundManager.ClickSound();
		
		OnLevelListClicked ();			
		// TrySetChapterOrder is called only from the list button, not from the back paths.
		HideChapterManager.Instance.TrySetChapterOrder();
		FirebaseAnalyticsUtil.recordUserBehavior("Finish_list_click", LevelManager.Instance.GetDisplayLevel() - 1);
	}

	public void OnLevelListClicked() {
		SceneNavigator.GotoChapterList(false);
	}

	public void OnNextClick() {
        SoundManager.ClickSound();

		// In a hidden chapter, the dialog navigates itself only when GotoHideLevel returns false.
		// After a new-mode finish it goes to the chapter list; otherwise it goes to the hidden
		// level at NewModeLevelIndex. The next-click event is not logged on this path.
		if (HideChapterManager.Instance.IsHideChapter()) {
			if (!HideChapterManager.Instance.GotoHideLevel()) {
				if (this.dialogContext.IsNewModeFinish) {
					SceneNavigator.GotoChapterList(false);
				} else {
					var curHideChapter = HideChapterManager.Instance.GetHideChapter();
					SceneNavigator.GotoHiddenLevel(curHideChapter.NewModeLevelIndex, false);
				}
			}
			return;
		}

		// If the in-house ad opens now, Next stays on this screen; once that ad has been shown,
		// Next goes to the chapter list. Otherwise, a chapter end in retention test mode may open
		// the reminder, falling back to the chapter list. All other cases load LevelManager's
		// current chapter and level.
		bool bShow = ShowInHouseAd();
		if (!bShow) {
			if (isInHouseAdShown) {
				SceneNavigator.GotoChapterList(false);
			} else {
				if (this.dialogContext.IsChapterEnd && UserStrategy.IsRetentionTestMode())
				{            
					if (!ShowHiddenLevel())
					{
						SceneNavigator.GotoChapterList(this.dialogContext.IsFirstPass);
					}
				}
				else {
					SceneNavigator.GotoLevel (LevelManager.Instance.CurrentChapter, LevelManager.Instance.CurrentLevel);
				}
			}		
		}
		FirebaseAnalyticsUtil.recordUserBehavior("Finish_next_click", LevelManager.Instance.GetDisplayLevel() - 1);
	}

	public void OnRewardVideoClicked()
	{
		// Ignores repeat clicks and clicks made before the video is loaded. The flag is set only
		// when the ad is actually shown.
		if (isClickVideoBtn) {
			return;
		} 
		if (!AppRewardAd.Double.IsLoadedWhenShow ()) {
            return;
        }
		isClickVideoBtn = true;
		AppRewardAd.Double.ShowAd ();

		if (mGiftType == GiftType.Coin) {
			FirebaseAnalyticsUtil.recordUserBehavior ("Finsh_double_click", LevelManager.Instance.GetDisplayLevel () - 1);
		} else if (mGiftType == GiftType.SpinReward) {
			FirebaseAnalyticsUtil.recordUserBehavior ("Finsh_luckyspin_click", LevelManager.Instance.GetDisplayLevel () - 1);
		}
	}

	void OnVideoReward(AppEvent<string> evt) {
		isRewarded = true;
	}

	void OnVideoLoaded(AppEvent evt) {
		// Only re-enables the button while it is unused and unrewarded, which also restarts its
		// attention loop.
		if (!isClickVideoBtn && !isRewarded) {
			adButton.GetComponent<Button>().interactable = true;
			adButton.ShowLoading (false);
			PlayVideoButtonAnim(adButton.gameObject);
		}
	}

	/// <summary>
	/// A close without a reward leaves the button disabled. After this dialog's click,
	/// isClickVideoBtn stays true, so OnVideoLoaded cannot re-enable it.
	/// </summary>
	void OnVideoClosed(AppEvent evt) {
		if (isRewarded) {
			isRewarded = false;
			this.adButton.gameObject.SetActive (false);
			OnReward ();
		}
		else {
			this.adButton.GetComponent<Button>().interactable = false;
		}
	}

	void OnReward() {
		if (mGiftType == GiftType.SpinReward) {
			// Unsubscribing before the spin dialog opens means later double-video events no longer
			// reach this dialog.
			UnRegisterAdCallBack ();
			SpinRewardDialogContext context = new SpinRewardDialogContext () {IsGuideSpin = false, DisableSpinAgain = false};
			DialogUtil.ShowDialogWithContext<SpinRewardDialogContext> ("SpinRewardDialog", context);	
		} else if (mGiftType == GiftType.Coin) {
			AddCoinsAnimation.AddCoins (ConfigController.CoinsOnWinVideoReward, adButton.transform.position, true);
		}
		PlatformUtils.ReportRealTimeEvent ("winpage_reward", "click", GetLogTag ());

	}

	string GetLogTag() {//called in OnReward before spin claimed
		if (mGiftType == GiftType.SpinReward) {
			return "spin";
		}

		return "coin";
	}

	/// <summary>
	/// Waits 2 s, sweeps the flash shadow to the mirrored x over 0.6 s, then pulses the button to
	/// 1.1 and back twice with 0.1 s gaps. The whole 3.6 s sequence loops forever.
	/// </summary>
	void PlayVideoButtonAnim(GameObject buttonObject) {
		float dalayedTime = 2;
		
		buttonObject.transform.localScale = Vector3.one;
		
		Sequence sequence = DOTween.Sequence();
		sequence.AppendInterval(dalayedTime);
		sequence.Append(flashShadow.transform.DOLocalMoveX(-startFlashShadowX, 0.6f, false));
		sequence.Append(buttonObject.transform.DOScale(1.1f, 0.2f));
		sequence.Append(buttonObject.transform.DOScale(1f, 0.2f));
		sequence.AppendInterval(0.1f);
		sequence.Append(buttonObject.transform.DOScale(1.1f, 0.2f));
		sequence.Append(buttonObject.transform.DOScale(1f, 0.2f));
		sequence.AppendInterval(0.1f);
		sequence.SetLoops(-1);
	}

	void ShowAdsIfNeeded()
	{		
		ShowFloatVideoAd();
		// The in-house ad is tried 3 s after Show. Next can show it sooner, and isInHouseAdShown
		// keeps it to one display.
		Timer.Schedule(3.0f, () => {
			ShowInHouseAd ();
		}, this);
	}

	void ShowFloatVideoAd()
	{		
		if (dialogContext.FloatVideoAd != null) {
			dialogContext.FloatVideoAd.ShowAtRandomPosition (floatVideoAdPositions);
		}		
	}

	private bool ShowInHouseAd()
	{
        if (isInHouseAdShown) {
            return false;
        }

        // Returns false when there is no ad, it is not loaded, or it was already shown, letting
        // callers continue with navigation.
        if (dialogContext.InHouseAdLargeImg == null) {
			return false;
		}

		if (dialogContext.InHouseAdLargeImg.IsLoaded()) {
			InHouseAdDialog.ShowAd(dialogContext.InHouseAdLargeImg);
            isInHouseAdShown = true;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Opens the new-mode reminder only in the Christmas play test mode when UserStrategy agrees.
	/// The chapter must have a hidden chapter that the next chapter does not share, or there must
	/// be no next chapter. For example, if chapters 3 and 4 share hidden id 7, only chapter 4
	/// qualifies. A null context passes false, false and chapter 1.
	/// </summary>
	public bool ShowHiddenLevel() {
		if (UserStrategy.IsChristmasPlayTestMode()) {
			if (UserStrategy.ShouldShowHiddenLevel(dialogContext != null && dialogContext.IsChapterEnd,
				dialogContext != null && dialogContext.IsFirstPass,
				dialogContext?.Chapter ?? 1)) {
				ChapterInfo nextChapter = LevelManager.Instance.GetChapter(chapterInfo.Id + 1);
				if (chapterInfo.HideChapterInfo != null && (nextChapter == null || nextChapter.HideChapterInfo?.id != chapterInfo.HideChapterInfo.id)) {
					DialogUtil.ShowDialogWithContext<NewModeReminderDialogContext>("NewModeReminderDialog", new NewModeReminderDialogContext(chapterInfo));
					return true;
				}
			}
		}
		return false;
	}
}

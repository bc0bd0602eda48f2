/*
 * Drives one chapter tile on the chapter map. SetChapterInfo fills the title and cover and sets
 * the locked state from the player's passed-chapter count. The two unlock animations play a
 * DOTween sequence and unlock the tile when it finishes, and OnClick routes into the chapter.
 * Locked state is shown only through the button's interactable flag and the mask object's active
 * state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChapterCell : MonoBehaviour {
	public Image frameImage;
	public RawImage coverImage;
	public Text chapterText;
	public Button cellButton;
	public CanvasGroup lockedMask;
	public Image lockPart1;
	public Image lockPart2;
	public ParticleSystem particleUnlock;

	ChapterInfo chapterInfo;

	public void SetChapterInfo(ChapterInfo chapterInfo, Texture2D cover) {
		this.chapterInfo = chapterInfo;
		chapterText.text = chapterInfo.Title;
		coverImage.texture = cover;

		bool locked = true;
		// Chapters up to one past the last passed chapter are open; with PassedChapter 3, chapters
		// 1 to 4 are unlocked and chapter 5 stays locked.
		int passedChapter = LevelManager.Instance.PassedChapter;
		passedChapter++;
		if (passedChapter >= chapterInfo.Id) {
			locked = false;
		}
		SetLocked(locked);
	}

	private void SetLocked(bool locked)
	{
		cellButton.interactable = !locked;
		lockedMask.gameObject.SetActive(locked);
	}

	public void Lock()
	{
		SetLocked(true);
	}

	/// <summary>
	/// Lifts the lock part 28 units, turns it 180 degrees about Y and fades the mask over 0.5 s,
	/// then fires particles and pulses the frame to 1.08 and back, about 1.1 s in all. The button
	/// only becomes clickable in OnComplete.
	/// </summary>
	public void PlayUnlockAnimation(System.Action onComplete = null) {
		var pos = lockPart2.rectTransform.anchoredPosition;
		pos.y += 28;
		Sequence seq = DOTween.Sequence();
		seq.Append(lockPart2.rectTransform.DOAnchorPosY(pos.y, 0.5f).SetEase(Ease.OutExpo));
		seq.Join(lockPart2.rectTransform.DORotate(new Vector3(0f, 180, 0), 0.5f));
		seq.Join(lockedMask.DOFade(0f, 0.5f));
		seq.AppendCallback(()=>{
			particleUnlock.gameObject.SetActive(true);
		});
		seq.Append(frameImage.rectTransform.DOScale(1.08f, 0.25f));
		seq.Append(frameImage.rectTransform.DOScale(1, 0.35f).SetEase(Ease.OutBounce));
		seq.OnComplete(()=>{
			SetLocked(false);
			if (onComplete != null) {
				onComplete();
			}
		});
	}

	public void PlayParticleAnimation(System.Action onComplete = null) {
		Sequence seq = DOTween.Sequence();
		seq.AppendCallback(() => {
			particleUnlock.gameObject.SetActive(true);
		});
		seq.Append(frameImage.rectTransform.DOScale(1.08f, 0.25f));
		seq.Append(frameImage.rectTransform.DOScale(1, 0.35f).SetEase(Ease.OutBounce));
		seq.OnComplete(() => {
			SetLocked(false);
			if (onComplete != null) {
				onComplete();
			}
		});
	}


	public void SetChapterFrame(Sprite frameSprite) {
		frameImage.sprite = frameSprite;
	}

	// button

	public void OnClick() {
		// A chapter that is next in line with no level passed yet goes straight to its level 1;
		// any other click opens the chapter's level list.
		if (chapterInfo.Id == LevelManager.Instance.PassedChapter + 1 &&
				LevelManager.Instance.PassedLevel == 0) {
			SceneNavigator.GotoLevel(chapterInfo.Id, 1);
			Singleton<HideChapterManager>.Instance.SetHideChapter(-1,null);
		} else {
			SceneNavigator.GotoLevelList(chapterInfo.Id);
		}

		FirebaseAnalyticsUtil.recordUserBehavior("Chapter_click");
	}

}

/*
 * Drives the level-start transition screen. Start fills the title and subtitle from the hidden or
 * current chapter, and Update slides the progress element endlessly across its bar. PlayGoneAnim
 * fades and slides the texts and bar out, then runs a callback. Start must run before
 * PlayGoneAnim, since it records the start time used for the minimum display check.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/**
 * 只在关卡开始时使用，转场背景反复使用
 */
public class LevelTransition : MonoBehaviour {
	public const float MIN_TRANSITION_DURATION = 0.0f;
	public GameObject progressBar;
	public GameObject progress;
	public Text title;
	public Text subTitle;
	float progressBarWidth;
	float progressWidth;
	RectTransform progressTransform;
	float progressPosX;
	float progressAnimWidth;
	float transitionStartTime;

	public float speed = 500f;

	public bool isHide = false;
	void Start () {
		// Real time, so a scaled or paused timeScale does not shorten the measured display time.
		transitionStartTime = Time.realtimeSinceStartup;
		progressBarWidth = progressBar.GetComponent<RectTransform>().sizeDelta.x;
		progressTransform = progress.GetComponent<RectTransform>();
		progressWidth = progressTransform.sizeDelta.x * 3;
		// The slide range is half the bar plus half of three times the element's width. For
		// example, a bar of 600 and an element of 100 give 300 + 150 = 450, so the element runs
		// from -450 to 450.
		progressAnimWidth = GetProgressAnimWidth();
		progressPosX = -progressAnimWidth;
		// A hidden chapter takes precedence. With neither a hidden chapter nor a current chapter,
		// the texts keep their editor values, and isHide below overrides either result.
		if (Singleton<HideChapterManager>.Instance.IsHideChapter()) {
			title.text = Singleton<HideChapterManager>.Instance.GetHideChapter().title;
			subTitle.text = string.Empty;
		} else {
			ChapterInfo chapterInfo = LevelManager.Instance.GetCurrentChapter();
			if (chapterInfo != null) {
				LevelInfo levelInfo = LevelManager.Instance.GetLevelInfo(chapterInfo, LevelManager.Instance.CurrentLevel);
				title.text = chapterInfo.Title;
				subTitle.text = string.Format("Level {0}", levelInfo.Order);
			}
		}
		if (isHide) {
			title.text = "Hidden Level";
			subTitle.text = string.Empty;
		}
		PlayStartAnim();
	}



	void Update () {
		progressPosX += speed * Time.deltaTime;
		// Past the right end the element jumps back to the left end; at speed 500 a 900-unit range
		// takes 1.8 seconds per pass.
		if (progressPosX > progressAnimWidth) {
			progressPosX = -progressAnimWidth;
		}
		progressTransform.anchoredPosition = new Vector2(progressPosX, progressTransform.anchoredPosition.y);
	}

	float GetProgressAnimWidth() {
		return progressBarWidth / 2f + progressWidth / 2f;
	}

	public void PlayStartAnim()
	{
	}
	public void PlayGoneAnim(System.Action onComplete)
	{
		// cost is the part of the minimum display time still left. With the minimum at 0 and
		// elapsed time never negative, it is at most 0, so the fade starts at once.
		float cost = MIN_TRANSITION_DURATION - (Time.realtimeSinceStartup - transitionStartTime);
		float duration = 0.5f;
		if (cost > 0) {
			Timer.Schedule(cost, () =>
			{
				DOTween.Sequence()
					.Append(title.DOFade(0.0f, duration))
					.Join(title.GetComponent<RectTransform>().DOAnchorPosX(1100f, duration / 1.5f)
					.SetEase(Ease.InOutFlash))
					.Insert(0.1f, subTitle.DOFade(0.0f, duration))
					.Insert(0.1f, subTitle.GetComponent<RectTransform>().DOAnchorPosX(1100f, duration / 1.5f)
					.SetEase(Ease.InOutFlash))
					.Join(CustomUtil.DoGroupFade(progressBar, 0.0f, duration))
					.OnComplete(() =>
					{
						if (onComplete != null) {
							onComplete();
						}
					});
			}, this);
		}
		else {
			// The title fades over 0.5 s while sliding to x 1100 in about 0.33 s. The subtitle
			// fade and slide start at 0.1 s, and the bar's group fade joins at that same mark, so
			// the whole sequence ends at 0.6 s.
			DOTween.Sequence()
				.Append(title.DOFade(0.0f, duration))
				.Join(title.GetComponent<RectTransform>().DOAnchorPosX(1100f, duration / 1.5f)
				.SetEase(Ease.InOutFlash))
				.Insert(0.1f, subTitle.DOFade(0.0f, duration))
				.Insert(0.1f, subTitle.GetComponent<RectTransform>().DOAnchorPosX(1100f, duration / 1.5f)
				.SetEase(Ease.InOutFlash))
				.Join(CustomUtil.DoGroupFade(progressBar, 0.0f, duration))
				.OnComplete(() =>
				{
					if (onComplete != null) {
						onComplete();
					}
				});
		}
	}
}

/*
 * Shows one hidden-chapter tile. SetChapterInfo fills its art, title, unlock hint and optional tag
 * from a HideChapterInfo and wires the button. A click stores the chapter id and order in
 * HideChapterManager before entering the hidden level, and the unlock animation reveals the tile.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HideChapterCell : MonoBehaviour {
	
	
	[SerializeField]
	private Image bg;
	[SerializeField]
	private RawImage cover;
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text lockText;
	[SerializeField]
	private Button button;
	[SerializeField]
	private Image mask;
	[SerializeField]
	private Image lockPart1;
	[SerializeField]
	private Image lockPart2;
	[SerializeField]
	private ParticleSystem particleUnlock;
	[SerializeField]
	private GameObject tagObject;
	[SerializeField]
	private Text tagText;

	private HideChapterInfo chapterInfo;
	private int order;

	public void SetChapterInfo (HideChapterInfo info,int order) {
		this.order = order;
		chapterInfo = info;
		bg.sprite = MonoSingleton<StoryAssetsManager>.Instance.GetHideChapterBg(info.bg);
		cover.texture = MonoSingleton<StoryAssetsManager>.Instance.GetHideChapterCover(info.id);
		title.text = info.title;
		// With blockChapter 5 the hint reads "COMPLETE", "CHAPTER  5" and "TO UNLOCK" on three
		// lines.
		lockText.text = string.Format("COMPLETE \nCHAPTER  {0}\nTO UNLOCK",info.blockChapter);

		button.onClick.AddListener(OnClick);

		tagObject.SetActive(!string.IsNullOrEmpty(info.tag));
		tagText.text = info.tag;
	}

	public void OnClick () {
		SoundManager.ClickSound();
		Singleton<HideChapterManager>.Instance.SetHideChapter(chapterInfo.id,this.order);
		Singleton<HideChapterManager>.Instance.GotoHideLevel();
		FirebaseAnalyticsUtil.recordUserBehavior("Chapter_click");
	}

	public void PlayUnlockAnimation () {
		

		// The mask is made visible first, so the fade always starts from a shown lock.
		Lock();


		var pos = lockPart2.rectTransform.anchoredPosition;
		pos.y += 28;
		Sequence seq = DOTween.Sequence();
		seq.Append(lockPart2.rectTransform.DOAnchorPosY(pos.y, 0.5f).SetEase(Ease.OutExpo));
		seq.Join(lockPart2.rectTransform.DORotate(new Vector3(0f, 180, 0), 0.5f));
		seq.Join(mask.DOFade(0f, 0.5f));
		seq.AppendCallback(()=>{
			particleUnlock.gameObject.SetActive(true);
		});
		seq.Append(bg.rectTransform.DOScale(1.08f, 0.25f));
		seq.Append(bg.rectTransform.DOScale(1, 0.35f).SetEase(Ease.OutBounce));
		seq.OnComplete(()=>{
			SetLocked(false);

		});

	}

	private void SetLocked(bool locked) {
		
		// Only the mask changes; the button's interactable state is left as set elsewhere, so
		// locking does not block clicks.
		mask.gameObject.SetActive(locked);
	}

	public void Lock() {
		SetLocked(true);
	}

	public void UnLock() {
		SetLocked(false);
	}

}

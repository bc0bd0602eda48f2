/*
 * Runs a two-tab profile panel that switches between the posted-levels list and the played-history
 * list. When a tab changes, it swaps the two buttons' sprites and slides their Y positions, and
 * the retry button reloads whichever list is active. InitPage must run before any tab click so the
 * buttons' starting Y positions are captured. Tab clicks pass through StateIconReset, which
 * ignores the already active tab and hides the loading, retry and empty-list indicators.
 */
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;

public class UserInfoBar : MonoBehaviour {
	//功能按钮
	[SerializeField] GameObject loading;
	[SerializeField] GameObject nullHint;
	[SerializeField] Button postBtn;
	[SerializeField] Button historyBtn;
	[SerializeField] Button retryBtn;
	//列表
	[SerializeField] BasePhotoList postsList;
	[SerializeField] BasePhotoList playedList;
	//用户信息栏
	[SerializeField] UserInfoTopBar userInfoTopBar;

	/// <summary>
	/// Target Y of the post button (postBtnPosY) and the history button (historyBtnPosY); ChangeBtnSprite
	/// swaps them after each animation so they keep tracking their own button.
	/// </summary>
	float postBtnPosY;
	float historyBtnPosY;

	/// <summary>
	/// Starts as Post and changes only in ChangeBtnSprite, so the first InitPage(Post) leaves the
	/// sprites and positions as they are.
	/// </summary>
	ListType listType = ListType.Post;

	void Start()
	{
		postBtn.onClick.AddListener(OnPostedTabClick);
		historyBtn.onClick.AddListener(
		                               OnHistoryTabClick);
		retryBtn.onClick.AddListener(OnRetryClick);
	}

	private void InitButtonPositions()
	{
		postBtnPosY = postBtn.image.rectTransform.anchoredPosition.y;
		historyBtnPosY = historyBtn.image.rectTransform.anchoredPosition.y;
	}

	void OnPostedTabClick()
	{
		SoundManager.ClickSound();
		if (StateIconReset(ListType.Post))
		{
			PostSelected();
		}
	}

	void OnHistoryTabClick()
	{
		SoundManager.ClickSound();
		if (StateIconReset(ListType.PlayedHistory))
		{
			HistorySelected();
		}
	}

	void PostSelected()
	{
		postsList.gameObject.SetActive(true);
		playedList.gameObject.SetActive(false);
		postsList.CheckLoad();
		ChangeBtnSprite(ListType.Post);
	}

	void HistorySelected()
	{
		postsList.gameObject.SetActive(false);
		playedList.gameObject.SetActive(true);
		playedList.CheckLoad();
		ChangeBtnSprite(ListType.PlayedHistory);
	}

	void OnRetryClick()
	{
		SoundManager.ClickSound();
		switch (listType)
		{
			case ListType.Post:
				postsList.Retry();
				break;
			case ListType.PlayedHistory:
				playedList.Retry();
				break;
		}
	}

	/// <summary>
	/// Returns false for the tab already shown, so clicking it again does not reload its list or
	/// reset the indicators.
	/// </summary>
	bool StateIconReset(ListType type)
	{
		if (listType == type)
		{
			return false;
		}
		loading.gameObject.SetActive(false);
		retryBtn.gameObject.SetActive(false);
		nullHint.gameObject.SetActive(false);
		return true;
	}

	/// <summary>
	/// Example: with Post active and positions 10 and 50, the post button slides to 50 and history
	/// to 10, then the stored values become 50 and 10.
	/// </summary>
	void ChangeBtnSprite(ListType listType)
	{
		if (this.listType == listType)
		{
			return;
		}
		this.listType = listType;
		var tmpSprite = postBtn.image.sprite;
		postBtn.image.sprite = historyBtn.image.sprite;
		historyBtn.image.sprite = tmpSprite;

		var rect1 = postBtn.image.rectTransform;
		var rect2 = historyBtn.image.rectTransform;

		rect1.DOAnchorPosY(historyBtnPosY, 0.15f).SetEase(Ease.Flash);
		rect2.DOAnchorPosY(postBtnPosY, 0.15f).SetEase(Ease.Flash);

		var tmpY = historyBtnPosY;
		historyBtnPosY = postBtnPosY;
		postBtnPosY = tmpY;
	}

	public void InitPage(ListType type)
	{
		InitButtonPositions();
		switch (type)
		{
			case ListType.Post:
				PostSelected();
				break;
			case ListType.PlayedHistory:
				HistorySelected();
				break;
		}
	}

	public void Refresh() {
		userInfoTopBar.SetProfiles();
	}
}

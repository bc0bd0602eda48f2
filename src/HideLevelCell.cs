/*
 * Level tile for hidden-mode levels that adds a question picture to LevelCell and navigates into
 * hidden levels by id. Its SetLevelInfo takes a NewModeLevelInfo and applies the same unlock rule
 * as the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideLevelCell : LevelCell {

	[SerializeField]
	private RawImage levelPic;

	private NewModeLevelInfo levleInfo;
	// map
	public void SetLevelInfo(int chapter, NewModeLevelInfo levelInfo)
	{
		this.levleInfo = levelInfo;
		levelPic.texture = MonoSingleton<StoryAssetsManager>.Instance.GetQuestionPicture(levelInfo.Id);
		// Sizes the image to the texture's own pixel size.
		levelPic.SetNativeSize();
		
		levelText.text = string.Format("{0}", levelInfo.Order);

		bool locked = true;
		int passedChapter = LevelManager.Instance.PassedChapter;
		int passedLevel = LevelManager.Instance.PassedLevel;
		if (chapter <= passedChapter) { // passed
			locked = false;
		} else if (chapter == passedChapter + 1) { // next chapter
			if (levelInfo.Order <= passedLevel) { // passed
				locked = false;
			} else if (levelInfo.Order == passedLevel + 1) { // current
				locked = false;
			}
		}
		cellButton.interactable = !locked;
		lockedMask.SetActive(locked);
	}

	public void OnClick () {
		SceneNavigator.GotoHiddenLevel(levleInfo.Id,true);
		Singleton<HideChapterManager>.Instance.SetHideChapter(-1,null);
		FirebaseAnalyticsUtil.recordUserBehavior("List_click");
	}
}

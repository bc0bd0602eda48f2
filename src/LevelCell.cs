/*
 * Level tile on a chapter's level list. It shows the level number, unlocks itself from the
 * player's progress and, on click, opens that level after clearing any hidden-chapter selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCell : MonoBehaviour {

	public Text levelText;
	public Button cellButton;
	public GameObject lockedMask;

	private int chapter;
	private LevelInfo levelInfo;

	// map
	public virtual void SetLevelInfo(int chapter, LevelInfo levelInfo)
	{
		this.chapter = chapter;
		this.levelInfo = levelInfo;
		
		levelText.text = string.Format("{0}", levelInfo.Order);

		bool locked = true;
		int passedChapter = LevelManager.Instance.PassedChapter;
		int passedLevel = LevelManager.Instance.PassedLevel;
		// With PassedChapter 2 and PassedLevel 3, every level of chapters 1 and 2 is open, chapter
		// 3 opens levels 1 to 4, and later chapters stay locked.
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

	// button

	public void OnClick () {
		SceneNavigator.GotoLevel(chapter, levelInfo.Order);
		Singleton<HideChapterManager>.Instance.SetHideChapter(-1,null);
		FirebaseAnalyticsUtil.recordUserBehavior("List_click");
	}
}

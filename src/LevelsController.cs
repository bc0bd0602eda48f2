/*
 * Builds the level list for the chapter chosen before the scene loaded. It first creates one row
 * container for every three cells, then instantiates a cell per level into row index/3. When the
 * chapter has a hidden-mode level, one more cell follows the last level. Awake captures the
 * chapter for Start to look up; Start also plays music and tags the header widgets.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelsController : BaseController
{
	public Transform contentTransform;
	public Transform cellContainer;
	public LevelCell cellPrefab;
	public HideLevelCell hideCellPrefab;
	public Text titleText;

	private System.Collections.Generic.List<LevelCell> cells;
	private int chapter;
	private ChapterInfo chapterInfo;
	[SerializeField]
	Button coinGroupBtn;
	[SerializeField]
	Button energyGroupBtn;

	private void Awake()
	{
		chapter = SceneNavigator.ChapterOrder;
	}

	private void Start()
	{
		if (!CPlayerPrefs.GetBool("is_quiet_music", false))
		{
			SoundManager.PlayHomeMusic();
		}
		LoadLevelCellLogic();
		var energyGroup = energyGroupBtn.GetComponent<EnergyGroup>();
		if (energyGroup != null) energyGroup.SetLogTag("List_head_live");
		var coinGroup = coinGroupBtn.GetComponent<CoinGroup>();
		if (coinGroup != null) coinGroup.SetLogTag("List_head_coin");
	}

	private void LoadLevelCellLogic()
	{
		cells = new System.Collections.Generic.List<LevelCell>();
		CommonLevelLogic();
	}

	private void LoadLevelCells()
	{
		for (int i = 0; i < chapterInfo.LevelList.Length; i++)
		{
			LevelCell levelItemCell = Instantiate<LevelCell>(cellPrefab, GetContainer(i));
			levelItemCell.SetLevelInfo(chapter, chapterInfo.LevelList[i]); 
			cells.Add(levelItemCell);
		}
		// The hidden cell's index comes right after the last level: 9 levels put it at index 9,
		// which is row 3, the fourth row.
		int pos = chapterInfo.LevelList.Length;
		if(chapterInfo.NewModeLevelInfo != null){
			HideLevelCell hideLevelItemCell = Instantiate<HideLevelCell>(hideCellPrefab, GetContainer(pos));
			hideLevelItemCell.SetLevelInfo(chapter, chapterInfo.NewModeLevelInfo);
		}
		
	}

	private void CommonLevelLogic()
	{
		chapterInfo = LevelManager.Instance.GetChapter(chapter);
		titleText.text = chapterInfo.Title;
		// The rows must exist before the cells, because GetContainer looks them up among the
		// existing children.
		LoadContainer( chapterInfo.LevelList.Length + (chapterInfo.NewModeLevelInfo != null ? 1 : 0));
		LoadLevelCells();
	}

	protected override bool HandleBackEvent()
	{
		OnBackClicked();
		return true;
	}

	public void OnBackClicked()
	{
		SoundManager.ClickSound();
		SceneNavigator.GotoChapterList(false);
		FirebaseAnalyticsUtil.recordUserBehavior("List_head_back");
	}

	void LoadContainer(int count)
	{
		// The division rounds up: 7 cells make 2 full rows plus 1 partial row, so 3 containers.
		int extRow =count%3>0 ? 1: 0;
		for (int i = 0; i <count/3+extRow; i ++)
		{
			Transform container = Instantiate<Transform> (cellContainer, contentTransform);
		}
		
	}

	Transform GetContainer(int index)
	{
		// Assumes contentTransform holds only the row containers, in creation order. Returns null
		// when index/3 is past the last row.
		int viewindex = index / 3;
		if (viewindex < contentTransform.transform.childCount)
		{
			return contentTransform.transform.GetChild(viewindex);
		}
		return null;
	}
}

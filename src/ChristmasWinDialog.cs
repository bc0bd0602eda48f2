/*
 * Christmas level win dialog. On show it moves and shrinks the panel on screens near a 3:4
 * width-to-height ratio. Its back button, next button and back event lead to the chapter list, and
 * next first tries a hidden level when the current chapter is hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChristmasWinDialogContext : DialogContext
{
    /// <summary>
    /// Chapter and Level are fixed at construction, while IsFirstPass keeps a public setter.
    /// </summary>
    public ChristmasWinDialogContext(int chapter, int level, bool isFirstPass)
    {
        Chapter = chapter;
        Level = level;
        IsFirstPass = isFirstPass;
    }

    public int Chapter { get; private set; }
    public int Level { get; private set; }
    public bool IsFirstPass { get; set; }
}
public class ChristmasWinDialog : Dialog<ChristmasWinDialogContext>
{
    // ------------------------------ Field ------------------------------
    [HideInInspector]
    public CanvasGroup rewardGroup;
    [HideInInspector]
    public Image btn1;
    [HideInInspector]
    public Image btn2;
    bool isRewarded;
    bool isClickVideoBtn;

    [HideInInspector]
    public RawImage character;
    [HideInInspector]
    public Image[] clues;
    [HideInInspector]
    public GameObject imagePrefab;
    [HideInInspector]
    public GameObject imageCollectedPrefab;
    [HideInInspector]
    public GameObject coinContainer;
    [HideInInspector]
    public GameObject spinContainer;
    [SerializeField]
    private GameObject flashShadow;
    [Header("Float Video ad")]
    [SerializeField]
    public GameObject[] floatVideoAdPositions;
    [SerializeField]
    private Button backBtn;
    public Text titleText;
    // ------------------------------ Method ------------------------------

    public override void Show()
    {
        base.Show();
        // Width divided by height must be within 0.1 of 0.75: 768x1024 gives 0.75 and matches,
        // while 1080x1920 gives 0.5625 and does not.
        if (Mathf.Abs((float)Screen.width / Screen.height - 0.75f) < 0.1f)//手机分辨率过宽
        {
            // Keeps the panel's x, sets its anchored y to 180, then scales it to 90%.
            panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(panel.GetComponent<RectTransform>().anchoredPosition.x, 180);
            panel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }
    }
    private void Start()
    {
        backBtn.onClick.AddListener(OnBackClick);
    }
    public void OnBackClick()
    {
        SoundManager.ClickSound();
        OnBack();
    }
    private void OnBack()
    {
        SceneNavigator.GotoChapterList(false);
        Singleton<HideChapterManager>.Instance.TrySetChapterOrder();
    }
    public void OnNextClick()
    {
        SoundManager.ClickSound();
        // Outside a hidden chapter the next button goes straight to the chapter list; inside one
        // it tries the hidden level first and falls back to the list.
        if (Singleton<HideChapterManager>.Instance.IsHideChapter())
        {
            if (!Singleton<HideChapterManager>.Instance.GotoHideLevel())
            {
                SceneNavigator.GotoChapterList(false);
            }
        }
        else
        {
            SceneNavigator.GotoChapterList(false);
        }
    }
    protected override bool HandleBackEvent()
    {
        OnBack();
        return true;
    }
}

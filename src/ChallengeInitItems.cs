/*
 * Fills a grid of overlapping cells with copies of one distractor sprite and a single answer
 * sprite, then judges the player's one tap against the answer. Sprites come from
 * ChallengeAssetManager in Awake, or from SetAnswer before Start. Start sizes the grid from the
 * distractor sprite and spawns the items. After a zero-delay tick, the layout is frozen and the
 * row offsets queued in _action are applied. A wrong tap, or any ChallengeFailEvent, reveals the
 * answer with a flash and then raises ChallengeTimeOutEvent.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using DG.Tweening;

public class ChallengeInitItems : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Longest side, in UI units, that GetOptionSize scales a sprite to before scaleValue is
    /// applied.
    /// </summary>
    private const float maxSize = 300;

    [SerializeField]
    private UnityEngine.UI.Image backGround;
    [SerializeField]
    private Transform content;
    [Space(30)]
    [SerializeField]
    public Image correctMarkPrefab;
    [SerializeField]
    public Image wrongMarkPrefab;
    [SerializeField]
    public RectTransform answer;
    [SerializeField]
    private float scaleValue = 1;
    /// <summary>
    /// Fraction of each cell's height that the next row covers; 0.3 leaves 70% of a cell visible
    /// per row.
    /// </summary>
    [SerializeField]
    private float coverSize = 0.3f;
    /// <summary>
    /// 作答图
    /// </summary>
    public Sprite option_answer;
    private GridLayoutGroup layout;
    private RectTransform rect;
    /// <summary>
    /// 干扰图
    /// </summary>
    private Sprite option_other;
    private Image answerImage;
    private float minScale = 0.25f;
    /// <summary>
    /// Position shifts for items below the first row, queued in LoadChallengeItem and run only
    /// after the grid layout is disabled, so the layout cannot overwrite them.
    /// </summary>
    private Action _action;
    /// <summary>
    /// Set on the first tap or on failure, so later taps are ignored.
    /// </summary>
    private bool isEnding = false;
    private Vector2 size;
    private void Awake()
    {
        LoadSprites();

        GameEvents.ChallengeFailEvent.AddListener(ShowResult);
    }

    void Start()
    {
        Init();
    }

    private void OnDestroy()
    {
        GameEvents.ChallengeFailEvent.RemoveListener(ShowResult);
    }

    private void Init()
    {
        layout = content.GetComponent<GridLayoutGroup>();
        rect = content.GetComponent<RectTransform>();
        size = GetOptionSize(option_other.bounds.size) * scaleValue;
        layout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        layout.cellSize = size;
        // Negative horizontal spacing makes neighbours overlap by 20% of a cell width.
        layout.spacing = Vector2.left * size.x * 0.2f;
        // Example: a 1080-wide area with 300-wide cells stepping 240 apart gives 1080 / 240 = 4.5,
        // which rounds up to 5, plus one extra column for 6.
        int constaint = FloatToInt(rect.sizeDelta.x / (size.x - Mathf.Abs(layout.spacing.x))) + 1;
        layout.constraintCount = constaint;
        // Rows step by the uncovered cell height. A 1600-high area with 300-high cells and
        // coverSize 0.3 gives 1600 / 210 ≈ 7.6, so 8 rows.
        int row = FloatToInt(rect.sizeDelta.y / (size.y * (1 - coverSize))); //行数

        int count = constaint * row; //item总数
        int key = GetKey(constaint, row, count);
        LoadChallengeItem(count, constaint, size, key);
        // Deferred by a zero-delay tick so the GridLayoutGroup has placed the cells before it is
        // turned off and the row offsets are added to their positions.
        Timer.Schedule(0, () =>
        {
            layout.enabled = false;

            if (_action != null)
            {
                _action();
            }

            if (answerImage != null)
            {
                // The answer marker follows the answer item, which is resized to its own sprite's
                // proportions; these may differ from the distractor cell.
                answer.transform.position = answerImage.transform.position;
                answerImage.rectTransform.sizeDelta = GetOptionSize(option_answer.bounds.size) * scaleValue;
            }
        }, this);
    }

    /// <summary>
    /// Rounds up when value * 10 is not a multiple of 10, so 4.5 becomes 5 and 4.0 stays 4.
    /// </summary>
    private int FloatToInt(float value)
    {
        float t = value * 10 % 10;
        if (t > 0)
        {
            return (int)(value) + 1;
        }
        else
        {
            return (int)value;
        }
    }

    /// <summary>
    /// 随机生成正确答案key
    /// </summary>
    /// <param name="column"></param>
    /// <param name="row"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    private int GetKey(int column, int row, int count)
    {
        while (true)
        {
            System.Random r = new System.Random();
            // The key is drawn between column and count - column, which keeps the answer out of
            // the first and last rows. The modulo test keeps it off the side edges, with a wider
            // right margin above 7 columns. The loop retries until a draw passes.
            int key = r.Next(column, count - column);
            int mod = key % column;
            if (mod > 1 && (column - (column <= 7 ? 1 : 2)) > mod)
            {
                return key;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isEnding)
        {
            return;
        }
        isEnding = true;

        // Converts the tap to world space so MatchAnswer can compare it with answer.position
        // within a 1.5-unit radius.
        Vector2 clickPoint = Camera.main.ScreenToWorldPoint(eventData.position);
        MatchResult result = MatchAnswer(clickPoint);
        if (result == MatchResult.Correct)
        {
            GameEvents.ClickMatchedEvent.Invoke(0);
        }
        else if (result == MatchResult.Wrong)
        {
            var wrongMark = Instantiate<Image>(wrongMarkPrefab, transform);
            wrongMark.transform.position = clickPoint;
            // Raising this also runs ShowResult through the listener added in Awake.
            GameEvents.ChallengeFailEvent.Invoke();
        }
    }
    /// <summary>
    /// 判定结果
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private MatchResult MatchAnswer(Vector2 position)
    {
        MatchResult result = MatchResult.Wrong;
        if (Vector2.Distance(position, answer.position) < 1.5f)
        {
            var correctMark = Instantiate<Image>(correctMarkPrefab, transform);
            correctMark.transform.position = answer.position;
            float scale = Mathf.Max(size.x, size.y * (1 - coverSize));
            // Example: 300 × 300 cells, coverSize 0.3 and a 100-wide mark give max(300, 210) / 100
            // + scaleValue = 3 + 1 = 4.
            correctMark.transform.localScale = Vector3.one * (scale / correctMark.rectTransform.sizeDelta.x + 1 * scaleValue);
            result = MatchResult.Correct;
        }
        return result;
    }

    /// <summary>
    /// 加载精灵
    /// </summary>
    private void LoadSprites()
    {
        Singleton<ChallengeAssetManager>.Instance.GetSprite(out Sprite bg, out option_answer, out option_other);
        backGround.sprite = bg;
        backGround.color = Singleton<ChallengeAssetManager>.Instance.GetBgColor();
    }

    /// <summary>
    /// 加载item
    /// </summary>
    /// <param name="count"></param>
    /// <param name="key"></param>
    private void LoadChallengeItem(int count, int column, Vector2 size, int key)
    {
        for (int i = 0; i < count; i++)
        {
            Image spriteImage = Singleton<ChallengeAssetManager>.Instance.SpawnItems(content);
            int r = UnityEngine.Random.Range(0, 2);
            // Randomly mirrors each item horizontally.
            spriteImage.transform.localScale = new Vector3(r == 0 ? -1 : 1, 1, 1);
            if (i >= column)
            {
                int curRow = i / column;
                // Odd rows shift left by half a cell width, and every row below the first moves up
                // by coverSize of a cell height per row, so rows stagger and overlap.
                int offect = i / column % 2 == 0 ? 0 : (int)(size.x / 2);
                _action += new Action(() =>
                {
                    spriteImage.rectTransform.anchoredPosition = new Vector2(spriteImage.rectTransform.anchoredPosition.x - offect,
                    spriteImage.rectTransform.anchoredPosition.y + size.y * coverSize * curRow);
                });
            }

            // The key is compared with i + 1, so the answer is the item at index key - 1.
            if (key == (i + 1))
            {
                spriteImage.sprite = option_answer;
                answerImage = spriteImage;
            }
            else
            {
                spriteImage.sprite = option_other;
            }
        }
    }

    public void SetAnswer(Sprite optionAnswer, Sprite optionOther)
    {
        // Overrides the sprites loaded in Awake; Init reads them in Start.
        option_answer = optionAnswer;
        option_other = optionOther;
    }

    public void SetDifficulty(float scale)
    {
        scaleValue = scale;
        // Clamped to at least 0.25. Init reads scaleValue in Start, so later calls do not resize
        // the grid.
        scaleValue = scaleValue < minScale ? minScale : scaleValue;
    }

    /// <summary>
    /// 显示挑战结果
    /// </summary>
    private void ShowResult()
    {
        isEnding = true;
        answerImage.color = Color.red;
        // Flashes red to white in three yoyo loops of 0.8 s after a 0.5 s delay, then raises the
        // timeout event.
        answerImage.DOColor(Color.white, 0.8f).SetLoops(3, LoopType.Yoyo).SetDelay(0.5f).OnComplete(()=> {
            GameEvents.ChallengeTimeOutEvent.Invoke();
        });
    }

    /// <summary>
    /// 获得放大后选项的尺寸
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    private Vector2 GetOptionSize(Vector2 size)
    {
        // Sides within 0.1 of each other count as square. Otherwise the longer side becomes
        // maxSize and the aspect is kept, so 4 × 2 gives 300 × 150.
        if (Mathf.Abs(size.x - size.y) < 0.1f)
        {
            size = new Vector2(maxSize, maxSize);
        }
        else if (size.x > size.y)
        {
            size = new Vector2(maxSize, maxSize / size.x * size.y);
        }
        else
        {
            size = new Vector2(size.x / size.y * maxSize, maxSize);
        }
        return size;
    }
}

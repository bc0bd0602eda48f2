/*
 * ChooseOptionContext carries the four texts for one card. ChooseOption is that card: Init, run
 * from Start, records its home positions and collapses the detail area. SelectAnimationEnter
 * brings the card to the front, moves it to the centre and then expands the area through Open.
 * SelectAnimationExit collapses it through Close and returns the card home. Texts and callbacks
 * come from the owner through SetOptionInfo, and the button listeners read the callback fields
 * when clicked.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 选项内容
/// </summary>
public class ChooseOptionContext
{
    public string title;
    public string questions;
    public string answerType;
    public string context;
}

public class ChooseOption : MonoBehaviour
{
    [SerializeField]
    private Button optionBtn;
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text questionsText;
    [SerializeField]
    private Text answerTypeText;
    [SerializeField]
    private Text contextText;
    [SerializeField]
    private RectTransform area;
    [SerializeField]
    private ScrollRect scrollRect;
    /// <summary>
    /// World position taken in Init; SelectAnimationExit moves the card back here.
    /// </summary>
    private Vector2 bornPos;
    private Vector2 bornAnchorPos;
    // 选中动画时间
    private float showContentDuration = 0.075f;
    private float moveDuration = 0.3f;
    private float scaleDuration = 0.2f;
    private Action<ChooseOption> onClick = null;
    private Action<ChooseOption> onClose = null;

    void Start()
    {
        Init();
    }

    /// <summary>
    /// The area starts at zero scale, shifted up by its own height; Open and Close snap it back to
    /// bornAnchorPos before animating.
    /// </summary>
    private void Init()
    {
        closeBtn.transform.localScale = Vector3.zero;
        bornPos = transform.position;
        bornAnchorPos = area.anchoredPosition;
        area.transform.localScale = Vector2.zero;
        area.anchoredPosition = new Vector2(area.anchoredPosition.x, area.sizeDelta.y);

        optionBtn.onClick.AddListener(() =>
        {
            if (onClick != null)
            {
                onClick(this);
            }
        });

        closeBtn.onClick.AddListener(() =>
        {
            if (onClose != null)
            {
                onClose(this);
            }
        });

    }



    #region 外部方法

    /// <summary>
    /// 设置内容
    /// </summary>
    /// <param name="chooseOptionContext"></param>
    /// <param name="onClick">点击事件</param>
    /// <param name="onClose">关闭事件</param>
    public void SetOptionInfo(ChooseOptionContext chooseOptionContext, Action<ChooseOption> onClick, Action<ChooseOption> onClose, float duration = 0.5f)
    {
        titleText.text = chooseOptionContext.title;
        questionsText.text = chooseOptionContext.questions;
        answerTypeText.text = chooseOptionContext.answerType;
        contextText.text = chooseOptionContext.context;

        // Overrides the area expand and collapse time; ChooseFeedBack passes 0.5.
        showContentDuration = duration;
        this.onClick = onClick;
        this.onClose = onClose;
        // Resets the result text scroll to the top.
        scrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// 选中效果
    /// </summary>
    public void SelectAnimationEnter()
    {
        // Being the last sibling makes the card draw above its siblings.
        transform.SetSiblingIndex(transform.parent.childCount - 1);
        optionBtn.enabled = false;
        // Scales to 1.2 over 0.2 s while moving to world point (0, 0.9) over 0.3 s, then settles
        // to scale 1 over 0.3 s. Only after that does Open reveal the content, and the card's
        // button stays disabled until Close finishes.
        DOTween.Sequence().Append(transform.DOScale(1.2f, scaleDuration))
        .Join(transform.DOMove(Vector2.up * 0.9f, moveDuration))
        .Append(transform.DOScale(Vector3.one, moveDuration))
        .AppendCallback(() =>
        {
            Open();
        });
    }


    /// <summary>
    /// 关闭效果
    /// </summary>
    public void SelectAnimationExit()
    {
        // Close starts at once; after 0.5 s the card scales up and moves back to bornPos, then
        // settles to scale 1.
        DOTween.Sequence().AppendCallback(() =>
        {
            Close();
        }).AppendInterval(0.5f).Append(transform.DOScale(1.2f, scaleDuration)).Join(transform.DOMove(bornPos, moveDuration)).Append(transform.DOScale(Vector3.one, moveDuration));
    }
    #endregion

    #region 内部处理


    // 打开效果
    private void Open()
    {
        area.anchoredPosition = bornAnchorPos;
        // Starts collapsed vertically only and grows to full height over showContentDuration,
        // after which the close button pops to 0.8 with an overshoot ease.
        area.transform.localScale = new Vector2(1, 0);
        DOTween.Sequence().Append(area.transform.DOScaleY(1, showContentDuration)).OnComplete(() =>
         {
             closeBtn.transform.DOScale(0.8f, 0.5f).SetEase(Ease.OutBack);
         });
    }

    // 关闭效果
    private void Close()
    {
        area.anchoredPosition = bornAnchorPos;
        area.transform.localScale = Vector2.one;
        // The area collapses while the close button shrinks over 0.5 s; on completion the card's
        // button is enabled again.
        DOTween.Sequence().Append(area.transform.DOScaleY(0, showContentDuration)).Join(closeBtn.transform.DOScale(0, 0.5f)).OnComplete(() =>
        {
            optionBtn.enabled = true;
            closeBtn.transform.DOScale(0, 0.5f).SetEase(Ease.OutBack);
        });
    }

    #endregion


}

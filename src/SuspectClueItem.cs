/*
 * A clue card with a picture, a description that fades in on demand and hides itself after three
 * seconds, and a match or mismatch mark that pops in. Clicks go to a callback set along with the
 * content, and the card's sprite can be read back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SuspectClueItem : MonoBehaviour
{
    [SerializeField]
    private Image clueImage;

    [SerializeField]
    private CanvasGroup descriptionGroup;

    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private Image matchImage;   //匹配图片

    [SerializeField]
    private Sprite matchMark;    //匹配

    [SerializeField]
    private Sprite mismatchMark; //错嫌疑人(不匹配)

    public Sprite Sprite    //图片
    {
        get
        {
            return clueImage.sprite;
        }
    }

    private bool isDescriptionShown;
    private System.Action clickAction;
    private Coroutine autoHideCoroutine;

    /// <summary>
    /// 设置线索内容
    /// </summary>
    public void SetClueContent(Sprite sprite, string description, System.Action clickAction)
    {
        clueImage.sprite = sprite;
        UnityUtil.AspectFitSize(clueImage, 140, 120);
        descriptionText.text = description;
        this.clickAction = clickAction;
    }

    /// <summary>
    /// 显示描述
    /// </summary>
    public void ShowDescription()
    {
        // A repeat call while shown only restarts the countdown, so the description stays up three
        // seconds after the latest call.
        if (isDescriptionShown)
        {
            ScheduleAutoHide();
            return;
        }

        isDescriptionShown = true;
        descriptionGroup.DOFade(1, 0.2f);
        ScheduleAutoHide();
    }

    /// <summary>
    /// 隐藏描述
    /// </summary>
    public void HideDescription()
    {
        // Any pending auto-hide coroutine keeps running; when it ends it finds the flag false and
        // does nothing.
        if (!isDescriptionShown) return;

        isDescriptionShown = false;
        descriptionGroup.DOFade(0, 0.1f);
    }

    /// <summary>
    /// 显示匹配或错匹配结果
    /// </summary>
    public void ShowMatchResult(bool isMatch)
    {
        matchImage.sprite = isMatch ? matchMark : mismatchMark;
        matchImage.SetNativeSize();
        // SetNativeSize sizes the image to whichever mark was chosen, and the mark then grows from
        // zero to full scale over 0.25 s.
        matchImage.transform.localScale = Vector3.one * 0;
        matchImage.transform.DOScale(1f, 0.25f).SetEase(Ease.OutExpo);
        matchImage.gameObject.SetActive(true);

    }

    /// <summary>
    /// 隐藏匹配或错匹配结果
    /// </summary>
    public void HideMatchResult()
    {
        matchImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// 调度自动隐藏  3秒后自动隐藏
    /// </summary>
    private void ScheduleAutoHide()
    {
        if (autoHideCoroutine != null)
        {
            StopCoroutine(autoHideCoroutine);
            autoHideCoroutine = null;
        }

        autoHideCoroutine = StartCoroutine(AutoHide());
    }

    /// <summary>
    /// 自动隐藏
    /// </summary>
    private System.Collections.IEnumerator AutoHide()
    {
        yield return new WaitForSeconds(3f);
        HideDescription();
    }

    /// <summary>
    /// 线索点击
    /// </summary>
    public void OnItemClicked()
    {
        clickAction?.Invoke();
    }
}

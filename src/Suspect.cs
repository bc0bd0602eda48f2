/*
 * A single suspect card that shows a picture and hands its two clicks, on the card itself and on
 * its select button, to callbacks set by the caller. The select button can be shrunk away.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 嫌疑人  单个
/// </summary>
public class Suspect : MonoBehaviour
{
    [SerializeField]
    private Image suspectImage;

    [SerializeField]
    private Button selectionButton;

    private System.Action checkSuspectAction;   // 点击嫌疑人
    private System.Action selectSuspectAction;  // 选择嫌疑人事件

    /// <summary>
    /// 设置嫌疑人图片  各种行为
    /// </summary>
    public void SetSuspect(Sprite sprite, System.Action checkSuspectAction, System.Action selectSuspectAction)
    {
        // A null sprite leaves the picture already on the card.
        if (sprite)
        {
            suspectImage.sprite = sprite;
        }

        this.checkSuspectAction = checkSuspectAction;
        this.selectSuspectAction = selectSuspectAction;
    }

    /// <summary>
    /// 隐藏选择按钮
    /// </summary>
    public void HideSelection()
    {
        // Scales the button to zero over 0.25 s with a back-in ease; nothing here brings it back.
        selectionButton.transform.DOScale(0, 0.25f).SetEase(Ease.InBack);
    }

    /// <summary>
    /// 显示嫌疑人详情
    /// </summary>
    public void OnSuspectClicked()
    {
        checkSuspectAction?.Invoke();
    }

    /// <summary>
    /// 选择嫌疑人
    /// </summary>
    public void OnSuspectSelectionClicked()
    {
        selectSuspectAction?.Invoke();
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// Mono弹窗基类
/// <summary>
/// Dialog.
/// </summary>
public class Dialog : MonoBehaviour {

    /// <summary>
    /// The background.
    /// </summary>
    [SerializeField]
    public Image background;

    [SerializeField]
    public GameObject panel;

    /// <summary>
    /// The dialog stack.
    /// </summary>
    private static Stack<Dialog> dialogs = new Stack<Dialog>();

    /// <summary>
    /// 滑动移动的高度
    /// </summary>
    private float moveHeight;

    [SerializeField]
    public bool IsWithAnim = true;

    /// <summary>
    /// Tries the close dialog.
    /// </summary>
    /// <returns><c>true</c>, if close dialog was tryed, <c>false</c> otherwise.</returns>
    public static bool TryCloseDialog() {
        while (dialogs.Count > 0 && dialogs.Peek() == null) {
            dialogs.Pop();
        }

        if (dialogs.Count == 0) {
            return false;
        }
        Dialog dlg = dialogs.Peek();
        if (null != dlg) {
            if (dlg.HandleBackEvent()) {
                return true;
            }
            // 否则 manager关闭dialog时只有播完动画后才执行pop操作，这会导致按Back的无法响应
            dialogs.Pop();
            dlg.Close();
        }
        return true;
    }

    /// <summary>
    /// Games the paused by dialog.
    /// </summary>
    /// <returns><c>true</c>, if paused by dialog was gamed, <c>false</c> otherwise.</returns>
    public static bool GamePausedByDialog() {
        while (dialogs.Count > 0 && dialogs.Peek() == null) {
            dialogs.Pop();
        }

        if (dialogs.Count == 0) {
            return false;
        }
        Dialog dlg = dialogs.Peek();
        if (null != dlg) {
            return dlg.ShouldPauseGame();
        }
        return false;
    }

    /// <summary>
    /// Determines whether this instance has dialog showing.
    /// </summary>
    /// <returns><c>true</c> if this instance has dialog showing; otherwise, <c>false</c>.</returns>
    public static bool HasDialogShowing() {
        if (dialogs == null || dialogs.Count == 0) {
            return false;
        }
        return dialogs.Count > 0;
    }

    /// <summary>
    /// Clears all dialogs.
    /// </summary>
    public static void ClearAllDialogs() {
        dialogs.Clear();
    }

    /// <summary>
    /// Whether should pause game.
    /// </summary>
    /// <returns><c>true</c>, if should pause game was shoulded, <c>false</c> otherwise.</returns>
    protected virtual bool ShouldPauseGame() {
        return false;
    }

    /// <summary>
    /// Show the dialog.
    /// </summary>
    public virtual void Show() {
        Show(null);
    }

    /// <summary>
    /// Show the dialog with specified onComplete.
    /// </summary>
    /// <param name="onComplete">On complete.</param>
    public virtual void Show(Action onComplete) {
        Show(onComplete, 0);
    }

    /// <summary>
    /// Show the dialog with specified onComplete and delay.
    /// </summary>
    /// <param name="onComplete">On complete.</param>
    /// <param name="delay">Delay.</param>
    public virtual void Show(Action onComplete, float delay) {
        Canvas canvas = GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;
        canvas.sortingLayerName = "Dialog";
        dialogs.Push(this);

        PlayStartAnim(onComplete, delay);
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public virtual void Close() {
        Close(null, true);
    }

    /// <summary>
    /// Close the specified onComplete and withSound.
    /// </summary>
    /// <param name="onComplete">On complete.</param>
    /// <param name="withSound">If set to <c>true</c> with sound.</param>
    public virtual void Close(Action onComplete, bool withSound = true) {
        if (withSound) {
            SoundManager.ClickSound();
        }
        // 关闭动画
        PlayCloseAnim(() => {
            dialogs = new Stack<Dialog>(dialogs.Where(dlg => dlg != this).Reverse());
            if (onComplete != null) {
                onComplete();
            }
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Handles the back event.
    /// </summary>
    /// <returns><c>true</c>, if back event was handled, <c>false</c> otherwise.</returns>
    protected virtual bool HandleBackEvent() {
        return false;
    }

    private void PlayStartAnim(Action onComplete, float delay) {
        UnityUtil.SetAlpha(background, 0);

        if (IsWithAnim) {
            float height = CalculateMoveHeight();
            RectTransform panelTransform = panel.GetComponent<RectTransform>();
            panelTransform.anchoredPosition -= new Vector2(0, height);
        }

        if (delay <= 0f) {
            SlideUpPanel(moveHeight, onComplete);
        } else {
            Timer.ScheduleRealtime(delay, () => {
                SlideUpPanel(moveHeight, onComplete);
            }, this);
        }
    }

    /// <summary>
    /// Plaies the close animation.
    /// </summary>
    /// <param name="onComplete">On complete.</param>
    private void PlayCloseAnim(Action onComplete) {
        float height = CalculateMoveHeight();
        SlideDownPanel(-height, onComplete);
    }

    /// <summary>
    /// 为面板上下移动准备数据
    /// </summary>
    /// <returns>The move height.</returns>
    private float CalculateMoveHeight() {
        if (moveHeight == 0) {
            RectTransform panelTransform = panel.GetComponent<RectTransform>();
            float panelHeight = panelTransform.rect.height;
            float screenHeight = ScreenSize.GetHeight(gameObject.GetComponent<CanvasScaler>());
            moveHeight = screenHeight/2 + panelHeight/2 + 100;
        }
        return moveHeight;
    }

    /// <summary>
    /// Slides the up panel.
    /// </summary>
    /// <param name="moveHeight">Move height.</param>
    /// <param name="onComplete">On complete.</param>
    private void SlideUpPanel(float moveHeight, Action onComplete) {
        RectTransform panelTransform = panel.GetComponent<RectTransform>();
        Sequence seq = DOTween.Sequence();
        seq.SetUpdate(true);
        seq.Append(background.DOFade(GetBackgroundAlpha(), 0.6f));
        if (IsWithAnim) {
            seq.Join(panelTransform.DOAnchorPosY(panelTransform.anchoredPosition.y + moveHeight, 0.5f).SetEase(Ease.OutBack));
        }
        if (onComplete != null) {
            seq.OnComplete(() => {
                onComplete();
            });
        }
    }

    /// <summary>
    /// Gets the background alpha.
    /// </summary>
    /// <returns>The background alpha.</returns>
    protected virtual float GetBackgroundAlpha() {
        return 0.86f;
    }

    /// <summary>
    /// Slides the down panel.
    /// </summary>
    /// <param name="moveHeight">Move height.</param>
    /// <param name="onComplete">On complete.</param>
    private void SlideDownPanel(float moveHeight, Action onComplete) {
        RectTransform panelTransform = panel.GetComponent<RectTransform>();
        Sequence seq = DOTween.Sequence();
        seq.SetUpdate(true);
        seq.Append(background.DOFade(0, 0.6f));
        if (IsWithAnim) {
            seq.Join(panelTransform.DOAnchorPosY(panelTransform.anchoredPosition.y + moveHeight, 0.36f).SetEase(Ease.InBack));
        }
        if (onComplete != null) {
            seq.OnComplete(() => {
                onComplete();
            });
        }
    }
}

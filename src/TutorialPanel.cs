/*
 * Shows a tutorial overlay with a shrinking highlight and a looping hand animation. The static
 * factory destroys any existing panel and creates a fresh one from Resources. Callers configure
 * mask and hand before the first frame, because Start reads those settings only once to start the
 * animations.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class TutorialPanel : MonoBehaviour
{

    [SerializeField]
    private Image mask, hand, halo, background;

    [SerializeField]
    private Button clickBtn;

    /// <summary>
    /// These flags record whether a caller supplied a position; without one, the prefab's own
    /// layout is used.
    /// </summary>
    private bool isSetMask;
    private bool isSetClickHand;
    private Vector3 maskPosition;
    private Vector3 maskScale;
    private Vector3 handClickPosition;
    private Vector3 handTarget;
    private bool handIsMove;

    public TutorialPanel()
    {

    }

    /// <summary>
    /// Only one panel is tracked; each new panel replaces it.
    /// </summary>
    private static TutorialPanel tutorialPanel;

    public bool OnClickHide { get; set; }

    public Action ClickCallBack { get; set; }

    public static TutorialPanel GetTutorPanel()
    {
        Hide();

        tutorialPanel = Instantiate(Resources.Load<TutorialPanel>("Prefabs/TutorialPanel"));

        return tutorialPanel;
    }

    /// <summary>
    /// The bool test uses Unity's object check, so a panel that is already destroyed counts as
    /// absent.
    /// </summary>
    public static void Hide() 
    {
        if (tutorialPanel) 
        {

            Destroy(tutorialPanel.gameObject);

        }
    }

    /// <summary>
    /// 设置遮罩透明度
    /// </summary>
    public void SetMaskAlpha(float alpha = 0f) 
    {
        background.SetAlpha(alpha);
    }

    /// <summary>
    /// 高亮位置显示
    /// </summary>
    public void SetMask(Vector3 position, Vector3 scale)
    {
        maskPosition = position;
        maskScale = scale;
        isSetMask = true;
    }

    /// <summary>
    /// 手部点击显示
    /// </summary>
    public void SetClickHand(Vector3 position)
    {
        handClickPosition = position;
        isSetClickHand = true;
    }

    /// <summary>
    /// Puts the canvas on the Dialog sorting layer at order 1, rendered through the main camera.
    /// </summary>
    private void Awake()
    {

        var canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.worldCamera = Camera.main;
            canvas.sortingLayerName = "Dialog";
            canvas.sortingOrder = 1;
        }
    }

    void Start()
    {

        PlayMaskAnime();

        if (handIsMove)
        {
            PlayHandClickAnime(handTarget);
            this.halo.gameObject.SetActive(false);
        }
        else
        {
            PlayHandClickAnime();
        }
    }

    /// <summary>
    /// The mask starts larger, at five times the given scale or three times the prefab scale, and
    /// shrinks to its target in 0.6 s. DOKill stops any earlier tween first.
    /// </summary>
    void PlayMaskAnime()
    {
        if (isSetMask)
        {
            mask.transform.position = maskPosition;
            mask.transform.localScale = maskScale * 5;
        }
        else
        {
            maskScale = mask.transform.localScale;
            mask.transform.localScale = maskScale * 3;
        }
        mask.transform.DOKill();
        mask.transform.DOScale(maskScale, 0.6f);
    }

    /// <summary>
    /// 指引移动点击
    /// </summary>
    void PlayHandClickAnime(Vector3 target)
    {
        hand.transform.position = handClickPosition + new Vector3(1, -0.5f, 0);

        target += new Vector3(1, -0.5f, 0);

        var seq = DOTween.Sequence();
        seq.AppendInterval(0.3f);
        seq.Append(hand.transform.DOMove(target, 1.5f));
        seq.Join(hand.transform.DOScale(Vector3.one, 0.4f));

        seq.Play().SetLoops(-1);
    }
    /// <summary>
    /// 指引点击
    /// </summary>
    void PlayHandClickAnime()
    {
        if (isSetClickHand) 
        {

            hand.transform.position = handClickPosition + new Vector3(.4f, -0.8f, 0);

        }

        // Each loop shrinks the hand to 0.9, then grows the halo from zero while fading it and
        // restoring the hand.
        halo.transform.localScale = Vector3.zero;

        var seq = DOTween.Sequence();
        seq.Append(hand.transform.DOScale(Vector3.one * 0.9f, 0.4f));
        seq.Append(halo.transform.DOScale(Vector3.one * 1, 0.4f));
        seq.Join(halo.DOFade(0, 0.4f));
        seq.Join(hand.transform.DOScale(Vector3.one, 0.4f));

        seq.Play().SetLoops(-1);
    }

    /// <summary>
    /// Any press closes the panel when OnClickHide is set; this path runs no callback.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && OnClickHide)
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Matches the panel button's size to btn, or keeps its size when btn is null. It replaces all
    /// earlier listeners, so only the latest callback runs.
    /// </summary>
    public void SetClickCallBack(Button btn, Action callBack)
    {
        if (btn)
        {

            clickBtn.image.rectTransform.sizeDelta = btn.image.rectTransform.sizeDelta;

        }

        clickBtn.onClick.RemoveAllListeners();
        clickBtn.onClick.AddListener(() => 
        {
            if (callBack != null) 
            {

                callBack();

            }
        });

    }

}

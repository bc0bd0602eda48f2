/*
 * Shows the online-mode failure effect as a single instance. Show destroys any earlier one, loads
 * the OnlineFail prefab and stores the caller's child "Panel". On Start the root drops in from
 * above the screen. When it lands the panel shakes and MoveEnd swaps the logo for the background,
 * slides each crack mask, plays the dust puff and pushes the stones outward.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OnlineFailAnimation : MonoBehaviour {
    public static OnlineFailAnimation onlineFail;

    [SerializeField]
    private GameObject logoStart;
    [SerializeField]
    private RectTransform root;
    [SerializeField]
    private Image dust;
    [SerializeField]
    private Image back;
    [SerializeField]
    private RectTransform[] cracks;
    [SerializeField]
    private Rigidbody2D[] stones;

    [HideInInspector]
    public Transform panel;

    public static void Show(Transform panel) {
        // The static reference keeps one effect alive at a time; the previous one is destroyed
        // before the new one is created.
        if (null != onlineFail) {
            Destroy(onlineFail.gameObject);
        }

        onlineFail = Instantiate(Resources.Load<OnlineFailAnimation>("Prefabs/OnlineFail"));
        // The stored panel is shaken when the drop lands.
        onlineFail.panel = panel.Find("Panel");

        // Start also calls StopOnlineMusic regardless of this setting.
        if (!CPlayerPrefs.GetBool("is_quiet_music", false)) {
            SoundManager.StopOnlineMusic();
        }
    }

    void Start() {
        SoundManager.OnlineFailSound();
        SoundManager.StopOnlineMusic();

        // The prefab's Canvas is bound to the main camera and drawn on the "Dialog" sorting layer.
        Canvas canvas = GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;
        canvas.sortingLayerName = "Dialog";

        // 设置图片
        back.gameObject.SetActive(false);
        // Background and dust stay hidden until the drop lands, when MoveEnd and ShowDustAnimation
        // enable them.
        dust.gameObject.SetActive(false);

        // 开出，调整位置
        root.anchoredPosition = new Vector2(0, Screen.height / 2f + root.sizeDelta.y);

        // 播放动画
        root.DOLocalMoveY(0, 0.3f).OnComplete(() => {
            // Shake for 0.3s with strength 20 on x and y, 20 vibrations, randomness 10 and no
            // snapping. MoveEnd starts at the same moment rather than after the shake.
            panel.DOShakePosition(0.3f, new Vector2(1f, 1f) * 20f, 20, 10f, false);
            MoveEnd();
        });
    }

    /// <summary>
    /// 移动动画结束，执行遮罩动画
    /// </summary>
    private void MoveEnd() {
        // 遮罩移动
        for (int i = 0; i < cracks.Length; i++) {
            // The index sets the direction: cracks 0 and 1 move down, and the rest move up.
            MaskEnd(cracks[i], i);
        }

        // 隐藏ONLINE logo
        logoStart.gameObject.SetActive(false);
        // 显示背景
        back.gameObject.SetActive(true);

        ShowDustAnimation();

        // 石头移动动画
        ShowStonesAnimation();
    }

    /// <summary>
    /// 移动遮罩
    /// </summary>
    private void MaskEnd(RectTransform mask, int index) {
        // Each crack's first child is the illustration it reveals. The mask moves by the
        // illustration's height while the illustration slides to local y 0.
        RectTransform illu = mask.transform.GetChild(0).GetComponent<RectTransform>();
        illu.gameObject.SetActive(true);

        // 移动遮罩，同时移动图片
        float duration = 0.5f;

        Sequence seq = DOTween.Sequence();
        if (index <= 1) {
            // With a mask at y 100 and an illustration height of 200, cracks 0 and 1 head to y
            // -100 and the others to y 300.
            seq.Append(mask.DOLocalMoveY(mask.anchoredPosition.y - illu.sizeDelta.y, duration));
            seq.Join(illu.DOLocalMoveY(0, duration));
        } else {
            seq.Append(mask.DOLocalMoveY(mask.anchoredPosition.y + illu.sizeDelta.y, duration));
            seq.Join(illu.DOLocalMoveY(0, duration));
        }
    }

    /// <summary>
    /// 飞石头动画
    /// </summary>
    private void ShowStonesAnimation() {
        for (int i = 0; i < stones.Length; i++) {
            // The force points from root to a spot 2.3 units above the stone, scaled to 500. A
            // stone 1 unit right of root gets direction (1, 2.3) normalized, so it flies up and to
            // the right.
            stones[i].AddForce(((stones[i].transform.position - Vector3.down * 2.3f - root.position).normalized) * 500);
        }
    }

    /// <summary>
    /// 烟尘动画
    /// </summary>
    private void ShowDustAnimation() {
        float duration = 2.5f;
        // 显示灰尘
        dust.gameObject.SetActive(true);
        Sequence seq = DOTween.Sequence();
        // The dust grows from half size to 1.1 with a strong OutBack overshoot (10) while fading
        // to transparent, both over 2.5s.
        dust.transform.localScale = Vector3.one * 0.5f;
        seq.Append(dust.transform.DOScale(Vector3.one * 1.1f, duration).SetEase(Ease.OutBack, 10))
            .Join(dust.DOFade(0f, duration));
    }
}

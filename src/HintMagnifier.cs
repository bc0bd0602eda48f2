/*
 * Spawns a magnifier under a parent at an anchored position and moves its image around an ellipse
 * every frame. Zoom loads the prefab, places the root and may swap the sprite. Start then fades
 * the image in. With autoHide it stays visible for six seconds, fades out and destroys itself.
 * Hide ends it sooner, with a shorter fade and the same destroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HintMagnifier : MonoBehaviour
{
    [SerializeField] private Image magnifier;
    [SerializeField] private Sprite sprite;
    [SerializeField] private float offsetX = 0;
    [SerializeField] [Header("Anim")] private float speed = 2;
    [SerializeField] private float moveCircleWidth = 30;
    [SerializeField] private float moveCircleHeight = 20;
    [SerializeField] private float offsetY = -30;
    [SerializeField] private bool autoHide = true;

    private float timeCounter;
    private Vector2 position;

    /// <summary>
    ///  播放借鉴动画
    /// </summary>
    /// <param name="parent">父节点</param>
    /// <param name="position">位置</param>
    /// <param name="isOnline">是否是联机 联机切换不一样的图</param>
    public static HintMagnifier Zoom(Transform parent, Vector2 position, bool isOnline = false)
    {
        var go = Resources.Load<GameObject>(string.Format("Prefabs/Hint/HintMagnifier"));
        go = Instantiate(go, parent);
        var magnifier = go.GetComponent<HintMagnifier>();
        magnifier.GetComponent<RectTransform>().anchoredPosition = position;

        magnifier.SetMagnifierSprite(isOnline);

        return magnifier;
    }

    public void SetMagnifierSprite(bool isOnline)
    {
        // Offline keeps the prefab's sprite and size. Online swaps in the serialized sprite and
        // resizes the image to match it.
        if (isOnline)
        {
            this.magnifier.sprite = sprite;
            this.magnifier.SetNativeSize();
        }
    }


    private void Start()
    {
        // Alpha starts at zero so that the fade-in below is visible from the first frame.
        var color = magnifier.color;
        color.a = 0;
        magnifier.color = color;

        var anim = DOTween.Sequence();
        // The wait before fading in is 1 second with autoHide and 0.1 second without. Without
        // autoHide the magnifier stays until Hide is called.
        anim.AppendInterval(autoHide ? 1f : .1f);
        anim.Append(magnifier.DOFade(1, .5f));
        if (autoHide)
        {
            anim.AppendInterval(6);
            anim.Append(magnifier.DOFade(0, .5f));
            anim.OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
    }

    private void Update()
    {
        // timeCounter is an angle in radians that grows by speed each second. With speed 2, one
        // loop takes about 3.14 seconds.
        timeCounter += speed * Time.deltaTime;
        PlayAnim(magnifier.GetComponent<RectTransform>(), timeCounter, moveCircleWidth, moveCircleHeight);
    }

    private void PlayAnim(RectTransform transform, float timeCounter, float circleWidth, float circleHeight)
    {
        // The image traces an ellipse with radii circleWidth and circleHeight, centred on
        // (offsetX, offsetY). At angle 0 with the defaults it sits at (30, -30).
        var x = Mathf.Cos(timeCounter) * circleWidth;
        var y = Mathf.Sin(timeCounter) * circleHeight;
        transform.anchoredPosition = new Vector2(x + offsetX, y + offsetY);
    }

    public void Hide()
    {
        magnifier.DOFade(0, .3f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}

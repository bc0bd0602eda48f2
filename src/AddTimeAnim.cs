/*
 * Shows a "+Ns" bonus-time label under the given parent. The label slides down 300 units over one
 * second and then fades its group out over another second. After that it destroys itself and runs
 * the caller's callback. ShowInit is a separate call that lets the caller place and scale the
 * returned instance.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AddTimeAnim : MonoBehaviour
{
    [SerializeField] private Image clock;
    [SerializeField] private Text addTimeText;

    public static AddTimeAnim Show(Transform parent, float extraTime, Action onComplete)
    {
        var prefab = Resources.Load<GameObject>("Prefabs/AddTime");
        prefab = Instantiate(prefab, parent);
        var component = prefab.GetComponent<AddTimeAnim>();
        component.Play(extraTime, onComplete);
        return component;
    }

    private void Play(float extraTime, Action onComplete)
    {
        // Formats the float directly; 5 shows as "+5s" and 2.5 as "+2.5s".
        addTimeText.text = string.Format("+{0}s", extraTime);

        gameObject.SetGroupAlpha(1);

        var rect = GetComponent<RectTransform>();

        var posY = rect.anchoredPosition.y;

        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, posY);
        // The fade is appended, so it starts only after the one-second slide has finished; the
        // whole run takes two seconds.
        DOTween.Sequence().Append(rect.DOAnchorPosY(posY - 300f, 1f))
            .Append(gameObject.DoGroupFade(0f, 1f))
            .OnComplete(() =>
            {
                // Destroy takes effect at the end of the frame, so the callback below still runs.
                Destroy(gameObject);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }

    public void ShowInit(Vector3 pos, float scale)
    {
        transform.position = pos;
        transform.localScale = Vector3.one * scale;
    }
}

/*
 * Ends a tap effect by scheduling removal of its animator and a half-second fade of its back
 * image.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TouchCorrect : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Image back;

    public TouchCorrect()
    {

    }

    /// <summary>
    /// 动画结束
    /// </summary>
    public void AniamtionEnd()
    {
        Timer.Schedule(animator.GetCurrentAnimatorStateInfo(0).length, () =>
        {
            Destroy(animator);
            back.DOFade(0, 0.5f);
        }, this);
    }
}

/*
 * Grows from zero height to full height in 0.25 s. After a 3 s delay it shrinks back over 0.25 s
 * and destroys itself.
 */
using DG.Tweening;
using UnityEngine;

public class HintTipAnim : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        transform.localScale = new Vector3(1, 0, 1);

        transform.DOScale(Vector3.one, 0.25f);
        transform.DOScale(new Vector3(1, 0, 1), 0.25f)
            .SetDelay(3f)
            .OnComplete(() =>
            {
                // Unity's overloaded null check skips Destroy if the object is already gone.
                if (gameObject)
                {
                    Destroy(gameObject);
                }
            });
    }
}

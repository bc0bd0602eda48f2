/*
 * Shakes the clue for one second when it reaches its end status. Intermediate clicks do nothing,
 * and the Animator is not used.
 */
using DG.Tweening;
using UnityEngine;

public class DecorationClue : BaseClue
{
    public override void ClickAnim(bool isEnd)
    {
        // A non-null _seq means a shake is running, so a new one is not started; OnComplete clears
        // it so a later end click can shake again.
        if (isEnd && null == _seq)
        {
            _seq = DOTween.Sequence();
            _seq.Append(transform.DOShakePosition(1f, new Vector3(0.1f, 0.1f), 10, 90, false, true));
            _seq.OnComplete(() =>
            {
                _seq.Kill();
                _seq = null;
            });
            _seq.Play();
        }
    }
}

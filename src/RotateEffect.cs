/*
 * Adds -360 * dir degrees about local Z every duration seconds, linearly and forever; incremental
 * looping keeps adding from where the last turn ended.
 */
using DG.Tweening;
using UnityEngine;

public class RotateEffect : MonoBehaviour {

    [SerializeField]
    private int dir = 1;
    [SerializeField]
    private int duration = 12;

    void Start() {
        transform.DORotate(new Vector3(0, 0, -360 * dir), duration, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }
}

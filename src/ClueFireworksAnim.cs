/*
 * Moves a firework effect along a randomly curved path to a target. When it arrives, it plays the
 * star-collect sound and runs a callback. Both Show overloads instantiate the prefab at the start
 * point and call PlayAnim. The Transform overload can first add a SortingGroup so the effect draws
 * above dialogs. PlayAnim builds the path from the object's current position, which Show has just
 * set.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class ClueFireworksAnim : MonoBehaviour
{
    public static void Show(Vector3 from, Vector3 to, Action onComplete, float? duration = null)
    {
        var prefab = Resources.Load<GameObject>("Prefabs/Effects/ClueFireworks");
        prefab = Instantiate(prefab);
        prefab.transform.position = from;
        var component = prefab.GetComponent<ClueFireworksAnim>();
        component.PlayAnim(from, to, onComplete, duration);
    }
    
    public static void Show(Transform from, Transform to, bool highSorting, Action onComplete)
    {
        var prefab = Resources.Load<GameObject>("Prefabs/Effects/ClueFireworks");
        prefab = Instantiate(prefab);
        prefab.transform.position = from.position;
        if (highSorting)
        {
            // Puts the effect on the "Dialog" sorting layer at order 100 so it renders above
            // dialog content.
            var sg = prefab.AddComponent<SortingGroup>();
            sg.sortingLayerName = "Dialog";
            sg.sortingOrder = 100;
        }
        var component = prefab.GetComponent<ClueFireworksAnim>();
        component.PlayAnim(from.position, to.position, onComplete, null);
    }

    public void PlayAnim(Vector2 from, Vector2 to, Action onComplete, float? duration = null)
    {
        // Hidden at first; the callback inserted at 0.4 s shows it, so the first part of the
        // flight is invisible.
        gameObject.SetActive(false);

        // Random 0 or 1 selects the left or right Bezier curve, so repeated effects bend in
        // different directions.
        ParticleMoveType moveType = UnityEngine.Random.Range(0, 2) == 1 ? ParticleMoveType.BezierLeft : ParticleMoveType.BezierRight;
        Vector3[] path = GetMovePath.GetDiamondMovePath(transform.position, to, moveType).ToArray();
        var seq = DOTween.Sequence();

        // Flight takes duration seconds, 1 s by default, easing out.
        seq.Append(transform.DOPath(path, duration ?? 1f).SetEase(Ease.OutCubic));
        seq.InsertCallback(0.4f, () => { gameObject.SetActive(true); });
        // Adds a 0.15 s pause after arrival before the sound and callback.
        seq.AppendInterval(0.15f);
        seq.OnComplete(() =>
        {
            Destroy(gameObject);
            SoundManager.OnlineCollectStarSound();
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }
}

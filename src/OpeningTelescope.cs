/*
 * Instantiates a telescope prefab at the scene root and animates its telescope transform toward
 * the target's local position. It then scales the transform to a size derived from the main
 * orthographic camera's view and destroys the object when done.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class OpeningTelescope : MonoBehaviour
{
    public Transform telescope;
    public Transform target;

    public static void Show(GameObject prefab, Action onComplete)
    {
        var telescopeObject = Instantiate(prefab);
        if (telescopeObject)
        {
            var opening = telescopeObject.GetComponent<OpeningTelescope>();
            opening.PlayAnim(onComplete);
        }
    }

    public void PlayAnim(Action onComplete)
    {
        float newDimension;
        var cameraHeight = Camera.main.orthographicSize * 2.0f; 
        // The view height is twice orthographicSize, and the view width follows from the screen
        // aspect ratio.
        var imageWidth = cameraHeight / Screen.height * Screen.width;

        // Uses the longer side of the view divided by 6. For example, portrait with
        // orthographicSize 5 gives a height of 10 and a scale of about 1.67.
        if (Screen.height > Screen.width)
        {
            newDimension = cameraHeight / 12 * 2; 
        }
        else
        {
            newDimension = imageWidth / 12 * 2; 
        }
        
        DOTween.Sequence()
            .AppendInterval(.5f)
            .Append(telescope.DOLocalMove(target.localPosition, 1.2f).SetEase(Ease.OutBack))
            .AppendInterval(.35f)
            .Append(telescope.DOScale(newDimension, .65f).SetEase(Ease.InCirc))
            .AppendInterval(.5f)
            .OnComplete(() =>
            {
                // The object is destroyed only when a callback is given; Opening passes an empty
                // lambda, so it is non-null.
                if (onComplete != null)
                {
                    Destroy(gameObject);
                    onComplete();
                }
            });
    }
}

/*
 * Abstract MonoBehaviour base whose Show activates its GameObject, while Hide does nothing unless
 * a subclass overrides it.
 */
using UnityEngine;

public abstract class Storyboard : MonoBehaviour
{
    public virtual void Show(System.Action onComplete = null)
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide(System.Action onComplete = null)
    {
    }
}

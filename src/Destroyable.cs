/*
 * Runs an optional completion callback, then destroys its own GameObject; subclasses can override
 * Destroy. SortingLayout moves a child named "Man" to sibling index 6, which changes its place in
 * the draw order.
 */
using System;
using UnityEngine;

public class Destroyable : MonoBehaviour
{
    private Action _action;

    public void SetOnComplete(Action action)
    {
        _action = action;
    }

    protected virtual void Destroy()
    {
        if (_action != null)
        {
            _action();
        }
        Destroy(gameObject);
    }

    public void SortingLayout()
    {
        // Transform.Find returns null when no child has this name, so the call throws unless "Man"
        // exists.
        GameObject man = transform.Find("Man").gameObject;
        man.transform.SetSiblingIndex(6);
    }
}

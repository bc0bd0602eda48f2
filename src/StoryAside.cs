/*
 * Storyboard variant that plays its StoryDialog on Show and closes it on Hide.
 */
using System;
using UnityEngine;

public class StoryAside : Storyboard
{
    public StoryDialog storyDialog;

    public override void Show(Action onComplete = null)
    {
        base.Show(onComplete);
        bool isSomethingPlaying;
        int dialogIndex;
        storyDialog.Play(out isSomethingPlaying, out dialogIndex);
        // When Play reports nothing to play, the callback fires at once; otherwise it is not
        // called here.
        if (!isSomethingPlaying)
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    public override void Hide(Action onComplete = null)
    {
        base.Hide(onComplete);
        // The object is destroyed and the callback called only after the dialog finishes closing.
        storyDialog.Close(() =>
        {
            Destroy(gameObject);
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }
}

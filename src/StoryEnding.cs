/*
 * Runs the optional Completion callback after the base Destroy logic.
 */
using System;
using UnityEngine;

public class StoryEnding : Destroyable
{
    public Action Completion { get; set; }

    protected override void Destroy()
    {
        base.Destroy();
        if (Completion != null)
        {
            Completion();
        }
    }
}
